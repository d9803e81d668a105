/*
 * A PMBus byte read message whose public constructor starts Data at zero; the parameterless
 * constructor uses an empty address, command 0 and extension 0xff. Clone rebuilds the message
 * through the constructor and then copies Data, because the constructor resets it to zero.
 */
namespace brabevex.I2cApi.DotNet
{
	public sealed class PmbusMasterMessageReadByte : PmbusMasterMessageExtCmdByte
	{
        public PmbusMasterMessageReadByte(I2cAddress i2c_address, byte cmd, byte cmd_ext, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool with_pec)
            : base(i2c_address, cmd, cmd_ext, 0, with_pec)
        {
        }
        public PmbusMasterMessageReadByte()
            : base(new I2cAddress(), 0, 0xff, 0, false)
        {
        }
        public override object Clone()
        {
            PmbusMasterMessageReadByte retVal = new PmbusMasterMessageReadByte(Address, Command, CommandExtension, WithPec);

            retVal.Data = Data;
        
            return retVal;
        }
	}
}
