/*
 * A PMBus byte write message whose data byte is given at construction; the parameterless
 * constructor uses an empty address, command 0, extension 0xff and data 0. Clone passes each
 * current value, including Data, to the constructor.
 */
namespace brabevex.I2cApi.DotNet
{
    public sealed class PmbusMasterMessageWriteByte :
        PmbusMasterMessageExtCmdByte
    {
        public PmbusMasterMessageWriteByte(I2cAddress i2c_address, byte cmd, byte cmd_ext, byte data, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool with_pec)
            : base(i2c_address, cmd, cmd_ext, data, with_pec)
        {
        }
        public PmbusMasterMessageWriteByte()
            : base(new I2cAddress(), 0, 0xff, 0, false)
        {
		}
        public override object Clone()
        {
            return new PmbusMasterMessageWriteByte(Address, Command, CommandExtension, Data, WithPec);
        }
    }
}
