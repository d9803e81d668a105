using System;
using System.Runtime.InteropServices;
using System.Security.Permissions;

namespace brabevex.I2cApi.DotNet
{
    //================================================================================
    /// <summary>
    /// Base class for PMBUS protocol master message operations on extended commands
    /// </summary>
    /// <remarks>
    /// This class defines the basic items common among all PMBUS protocol
    /// master messages.  Specific actions (read byte, write word, etc.) are
    /// performed by derived classes.
    /// </remarks>
    /// <seealso cref="PmbusMasterMessageExtCmdByte"/>
    /// <seealso cref="PmbusMasterMessageWriteByte"/>
    /// <seealso cref="PmbusMasterMessageReadByte"/>
    /// <seealso cref="PmbusMasterMessageExtCmdWord"/>
    /// <seealso cref="PmbusMasterMessageWriteWord"/>
    /// <seealso cref="PmbusMasterMessageReadWord"/>
    //================================================================================
    public abstract class PmbusMasterMessage : ICloneable, IDisposable
    {
        /// <summary>
        /// PMBUS extended command byte
        /// </summary>
        public const byte PMBUS_COMMAND_EXT = 0xff;
        /// <summary>
        /// The extended command byte for manufacturer-specific commands, next to the standard
        /// extended command byte above.
        /// </summary>
        public const byte MFR_SPECIFIC_COMMAND_EXT = 0xfe;

        byte _cmd;
        byte _cmdExt;
        bool _withPec;
        I2cAddress m_i2c_address;

        #region ICloneable Members

        public abstract object Clone();

        #endregion

        /// <summary>
        /// Accesses the Address property
        /// </summary>
        /// <value>An I2cAddress object representing the slave address</value>
        /// <remarks>
        /// The specified address must meet standard or extended I2C addressing specifications.
        /// </remarks>
        /// <seealso cref="I2cAddress"/>
        public I2cAddress Address
        {
            // A copy is handed out so the stored address can only change through the checked
            // setter.
            get { return (m_i2c_address.Clone()) as I2cAddress; }
            set
            {
                // The check runs before the copy is stored, so a failed check leaves the previous
                // address unchanged.
                value.VerifySMBAddress();
                m_i2c_address = value.Clone() as I2cAddress;
            }
        }

        /// <summary>
        /// Accesses the Command property
        /// </summary>
        /// <value>Byte specifying the PMBUS command</value>
        /// <remarks>
        /// This property defines the PMBUS command to be sent to the thread's assigned slave
        /// device.
        /// </remarks>
        public byte Command
        {
            get { return _cmd; }
            set
            {
                _cmd = value;
            }
        }

        /// <summary>
        /// Accesses the CommandExtension property
        /// </summary>
        /// <value>Byte specifying the PMBUS command extension</value>
        /// <remarks>
        /// This property defines the PMBUS command extension to be sent to the thread's assigned slave
        /// device.
        /// </remarks>
        public byte CommandExtension
        {
            get { return _cmdExt; }
            set
            {
                _cmdExt = value;
            }
        }

        /// <summary>
        /// Accesses the WithPec property
        /// </summary>
        /// <value>Boolean property specifying whether the message is executed with a PEC byte appended</value>
        /// <remarks>
        /// This property specifies whether the message is executed with or without a PEC byte appended.
        /// <b>NOTE:</b> Packet Error Checking is only available on I2C devices that support SMBus.
        /// </remarks>
        public bool WithPec
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get { return _withPec; }
            [param: MarshalAs(UnmanagedType.U1)]
            set { _withPec = value; }
        }

        /// <summary>
        /// Initializes a new instance of the PmbusMasterMessage class
        /// </summary>
        /// <param name="i2c_address">Address of the I2C slave</param>
        /// <param name="cmd">PMBUS command</param>
        /// <param name="cmd_ext">PMBUS command extension</param>
        /// <param name="with_pec">Boolean specifying whether to use PEC with the transaction</param>
        protected PmbusMasterMessage(I2cAddress i2c_address, byte cmd, byte cmd_ext, [MarshalAs(UnmanagedType.U1)] bool with_pec)
        {
            // The address goes through the property so the constructor applies the same check and
            // copy as the setter.
            this.Address = i2c_address;

            _cmd = cmd;
            _cmdExt = cmd_ext;
            _withPec = with_pec;
        }

        /// <summary>
        /// There is nothing to release here; derived classes override this to free their own
        /// resources.
        /// </summary>
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
        }
        public void Dispose()
        {
            Dispose(true);
            // No finalizer needs to run once Dispose has run.
            GC.SuppressFinalize(this);
        }
    }

    /// <summary>
    /// Base class for reading/writing bytes with PMBUS
    /// </summary>
    public abstract class PmbusMasterMessageExtCmdByte : PmbusMasterMessage
    {
        byte _data;

        /// <summary>
        /// Accesses the Data property
        /// </summary>
        /// <value>Byte specifying the outgoing/incoming data for the message</value>
        /// <remarks>
        /// This property defines the outgoing data to send with the command (ignored for read operations) and
        /// stores the received data after a read operation completes.
        /// </remarks>
        public byte Data
        {
            get { return _data; }
            set { _data = value; }
        }

        /// <summary>
        /// Initializes a new instance of the PmbusMasterMessageExtCmdByte class
        /// </summary>
        /// <param name="i2c_address">Address of the I2C slave</param>
        /// <param name="cmd">PMBUS command</param>
        /// <param name="cmd_ext">PMBUS command extension</param>
        /// <param name="data">Byte specifying outgoing data</param>
        /// <param name="with_pec">Boolean specifying whether to use PEC with the transaction</param>
        protected PmbusMasterMessageExtCmdByte(I2cAddress i2c_address, byte cmd, byte cmd_ext, byte data, [MarshalAs(UnmanagedType.U1)] bool with_pec)
            : base(i2c_address, cmd, cmd_ext, with_pec)
        {
            // ok is only set once the data is stored, so the finally block calls base.Dispose only
            // if the assignment throws.
            bool ok = false;
            try
            {
                _data = data;
                ok = true;
            }
            finally
            {
                if (!ok)
                    base.Dispose(true);
            }
        }
    }

    /// <summary>
    /// Class for writing bytes with PMBUS
    /// </summary>
    public sealed class PmbusMasterMessageWriteByte : PmbusMasterMessageExtCmdByte
    {
        /// <summary>
        /// Initializes a new instance of the PmbusMasterMessageWriteByte class
        /// </summary>
        /// <param name="i2c_address">Address of the I2C slave</param>
        /// <param name="cmd">Byte specifying the PMBUS command</param>
        /// <param name="cmd_ext">Byte specifying the PMBUS command extension</param>
        /// <param name="data">Byte specifying the data to transmit</param>
        /// <param name="with_pec">Boolean specifying whether to use PEC with the transaction</param>
        public PmbusMasterMessageWriteByte(I2cAddress i2c_address, byte cmd, byte cmd_ext, byte data, [MarshalAs(UnmanagedType.U1)] bool with_pec)
            : base(i2c_address, cmd, cmd_ext, data, with_pec)
        {
        }
        /// <summary>
        /// Default form: command 0, data 0, no PEC, with the standard extended command byte as the
        /// extension.
        /// </summary>
        public PmbusMasterMessageWriteByte()
            : base(new I2cAddress(), 0, PMBUS_COMMAND_EXT, 0, false)
        {}

        #region Clone
        public sealed override object Clone()
        {
            return new PmbusMasterMessageWriteByte(this.Address, this.Command, this.CommandExtension, this.Data, this.WithPec);
        }
        #endregion
    }

    /// <summary>
    /// Class for reading bytes with PMBUS
    /// </summary>
    public sealed class PmbusMasterMessageReadByte : PmbusMasterMessageExtCmdByte
    {
        /// <summary>
        /// Initializes a new instance of the PmbusMasterMessageReadByte class
        /// </summary>
        /// <param name="i2c_address">Address of the I2C slave</param>
        /// <param name="cmd">PMBUS command</param>
        /// <param name="cmd_ext">PMBUS command extension</param>
        /// <param name="with_pec">Boolean specifying whether to use PEC with the transaction</param>
        public PmbusMasterMessageReadByte(I2cAddress i2c_address, byte cmd, byte cmd_ext, [MarshalAs(UnmanagedType.U1)] bool with_pec)
            : base(i2c_address, cmd, cmd_ext, 0, with_pec)
        {
        }
        /// <summary>
        /// Same defaults as the write form; Data stays 0 until a read fills it in.
        /// </summary>
        public PmbusMasterMessageReadByte()
            : base(new I2cAddress(), 0, PMBUS_COMMAND_EXT, 0, false)
        {}

        #region Clone
        public sealed override object Clone()
        {
            // The read constructor takes no data, so Data is copied afterwards to keep any value
            // already read.
            PmbusMasterMessageReadByte ret = new PmbusMasterMessageReadByte(this.Address, this.Command, this.CommandExtension, this.WithPec);
            ret.Data = this.Data;
            return ret;
        }
        #endregion
    }

    /// <summary>
    /// Base class for reading/writing words with PMBUS
    /// </summary>
    public abstract class PmbusMasterMessageExtCmdWord : PmbusMasterMessage
    {
        ushort _data;

        /// <summary>
        /// Accesses the Data property
        /// </summary>
        /// <value>Unsigned short specifying the outgoing/incoming data for the message</value>
        /// <remarks>
        /// This property defines the outgoing data to send with the  PMBUS command (ignored for read operations) and
        /// stores the received data after a read operation completes.
        /// </remarks>
        public ushort Data
        {
            get { return _data; }
            set { _data = value; }
        }

        /// <summary>
        /// Initializes a new instance of the PmbusMasterMessageExtCmdWord class
        /// </summary>
        /// <param name="i2c_address">Address of the I2C slave</param>
        /// <param name="cmd">PMBUS command</param>
        /// <param name="cmd_ext">PMBUS command extension</param>
        /// <param name="data">Unsigned short specifying outgoing data</param>
        /// <param name="with_pec">Boolean specifying whether to use PEC with the transaction</param>
        protected PmbusMasterMessageExtCmdWord(I2cAddress i2c_address, byte cmd, byte cmd_ext, ushort data, [MarshalAs(UnmanagedType.U1)] bool with_pec)
            : base(i2c_address, cmd, cmd_ext, with_pec)
        {
            // Same guard as the byte form: base.Dispose runs only if storing the data fails.
            bool ok = false;
            try
            {
                _data = data;
                ok = true;
            }
            finally
            {
                if (!ok)
                    base.Dispose(true);
            }
        }
    }

    /// <summary>
    /// Class for writing words with PMBUS
    /// </summary>
    public sealed class PmbusMasterMessageWriteWord : PmbusMasterMessageExtCmdWord
    {
        /// <summary>
        /// Initializes a new instance of the PmbusMasterMessageWriteWord class
        /// </summary>
        /// <param name="i2c_address">Address of I2C slave</param>
        /// <param name="cmd">PMBUS command</param>
        /// <param name="cmd_ext">PMBUS command extension</param>
        /// <param name="data">Unsigned short specifying the data to transmit</param>
        /// <param name="with_pec">Boolean specifying whether to use PEC with the transaction</param>
        public PmbusMasterMessageWriteWord(I2cAddress i2c_address, byte cmd, byte cmd_ext, ushort data, [MarshalAs(UnmanagedType.U1)] bool with_pec)
            : base(i2c_address, cmd, cmd_ext, data, with_pec)
        {}

        /// <summary>
        /// Default form: command 0, data 0, no PEC, with the standard extended command byte as the
        /// extension.
        /// </summary>
        public PmbusMasterMessageWriteWord()
            : base(new I2cAddress(), 0, PMBUS_COMMAND_EXT, 0, false)
        {}

        #region Clone
        public sealed override object Clone()
        {
            return new PmbusMasterMessageWriteWord(this.Address, this.Command, this.CommandExtension, this.Data, this.WithPec);
        }
        #endregion
    }

    /// <summary>
    /// Class for reading words with PMBUS
    /// </summary>
    public sealed class PmbusMasterMessageReadWord : PmbusMasterMessageExtCmdWord
    {
        /// <summary>
        /// Initializes a new instance of the PmbusMasterMessageReadWord class
        /// </summary>
        /// <param name="i2c_address">Address of the I2C slave</param>
        /// <param name="cmd">PMBUS command</param>
        /// <param name="cmd_ext">PMBUS command extension</param>
        /// <param name="with_pec">Boolean specifying whether to use PEC with the transaction</param>
        public PmbusMasterMessageReadWord(I2cAddress i2c_address, byte cmd, byte cmd_ext, [MarshalAs(UnmanagedType.U1)] bool with_pec)
            : base(i2c_address, cmd, cmd_ext, 0, with_pec)
        {}

        public PmbusMasterMessageReadWord()
            : base(new I2cAddress(), 0, PMBUS_COMMAND_EXT, 0, false)
        {}

        #region Clone
        public sealed override object Clone()
        {
            // As with the byte read, Data is copied after construction so a word already read
            // carries over to the clone.
            PmbusMasterMessageReadWord ret = new PmbusMasterMessageReadWord(this.Address, this.Command, this.CommandExtension, this.WithPec);
            ret.Data = this.Data;
            return ret;
        }
        #endregion
    }
}
