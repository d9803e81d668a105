/*
 * Adds one data byte to the PMBus message base and serves as the shared parent of the byte-sized
 * read and write messages. The constructor passes the address, command, extension and PEC flag up
 * to the base.
 */
namespace brabevex.I2cApi.DotNet
{
    public abstract partial class PmbusMasterMessageExtCmdByte : PmbusMasterMessage
    {
        public byte Data
        {
            get
            {
                return m_data;
            }
            set
            {
                m_data = value;
            }
        }

        protected PmbusMasterMessageExtCmdByte(I2cAddress i2c_address, byte cmd, byte cmd_ext, byte data, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool with_pec)
            : base(i2c_address, cmd, cmd_ext, with_pec)
        {
            // constructor body
            #region constructor body
            m_data = data;
            #endregion
		}
    }
}
