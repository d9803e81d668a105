/*
 * Models an SMBus block write-read message on top of SmbMasterMessageCmd. It holds a transmit byte
 * list and a receive byte list alongside the address, command and PEC flag handed to the base.
 * Both lists are created by the constructors and exposed only through get-only properties, so
 * callers fill and read them in place rather than replacing them. Clone starts from the
 * parameterless constructor and copies the properties and each byte across.
 */
namespace brabevex.I2cApi.DotNet
{
    public sealed partial class SmbMasterMessageBlockWriteRead :
        SmbMasterMessageCmd
    {
        /// <summary>
        /// Copies the caller's transmit list, so later changes to that list do not show in DataTx;
        /// the receive list always starts empty.
        /// </summary>
        public SmbMasterMessageBlockWriteRead(I2cAddress i2c_address, byte cmd, ArrayListByte data_tx, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool with_pec)
            : base(i2c_address, cmd, with_pec)
        {
            // constructor body
            #region constructor body
            this.m_data_tx = (ArrayListByte)data_tx.Clone();
            this.m_data_rx = new ArrayListByte();
            #endregion
        }
        public SmbMasterMessageBlockWriteRead()
            : base(new I2cAddress(), 0, false)
        {
            // constructor body
            #region constructor body
            this.m_data_tx = new ArrayListByte();
            // Both lists start empty here as well, so DataTx and DataRx are not null on a
            // default-built object.
            this.m_data_rx = new ArrayListByte();
            #endregion
		}
        public override object Clone()
        {
            SmbMasterMessageBlockWriteRead retVal = new SmbMasterMessageBlockWriteRead();

            retVal.Address = Address;
            retVal.Command = Command;

            // Adding byte by byte into the new object's own lists keeps the copy's lists separate
            // from this object's lists, including any received bytes.
            for (int i = 0; i < this.DataTx.Count; ++i)
                retVal.DataTx.Add(this.DataTx[i]);
            for (int i = 0; i < this.DataRx.Count; ++i)
                retVal.DataRx.Add(this.DataRx[i]);

            retVal.WithPec = WithPec;

            return retVal;
        }
        public ArrayListByte DataTx
        {
            get
            {
                return m_data_tx;
            }
        }
        public ArrayListByte DataRx
        {
            get
            {
                return m_data_rx;
            }
        }
	}
}
