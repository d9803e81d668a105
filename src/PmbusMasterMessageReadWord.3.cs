using System;
using System.Runtime.InteropServices;
using System.Security.Permissions;

namespace brabevex.I2cApi.DotNet {
/// <summary>SMBus Read Word command with command extended.</summary>
public sealed class  PmbusMasterMessageReadWord
: brabevex.I2cApi.DotNet.PmbusMasterMessageExtCmdWord
{
  /// <summary>Constructor.</summary>
  /// <param name="i2c_address">I2c slave address.</param>
  /// <param name="cmd">PMBUS command byte.</param>
  /// <param name="cmd_ext">PMBUS command extended byte.</param>
  /// <param name="with_pec">Perform PEC.</param>
  public PmbusMasterMessageReadWord(brabevex.I2cApi.DotNet.I2cAddress i2c_address, System.Byte cmd, System.Byte cmd_ext, [MarshalAs(UnmanagedType.U1)] System.Boolean with_pec)
    : base(i2c_address, cmd, cmd_ext, (System.Byte)(0), with_pec)
  {
  }
  // Default constructor.
  public PmbusMasterMessageReadWord()
    : base(new brabevex.I2cApi.DotNet.I2cAddress(), (System.Byte)(0), (System.Byte)(0xFF), (System.Byte)(0), false)
  {
  }
  
  /// <summary>Create a copy of this message.</summary>
  public sealed override System.Object Clone()
  {
    // The clone is rebuilt from address, command, extension and PEC flag.
    PmbusMasterMessageReadWord clone = new PmbusMasterMessageReadWord(this.Address, this.Command, this.CommandExtension, this.WithPec);
    // The constructor passes zero as the fourth base argument, so the read data has to be copied
    // separately for the clone to keep it.
    clone.Data = this.Data;
    return clone;
  }
};
}
