using System;
using System.Runtime.InteropServices;

namespace brabevex.I2cApi.DotNet
{
    /// <summary>
    /// Abstract base class for all SMBus Master Messages.
    /// </summary>
    public abstract partial class SmbMasterMessage : System.ICloneable
    {
        /// <summary>
        /// Gets or sets the bus address for a SMBus message.
        /// </summary>
        public I2cAddress Address        
        {
            // The getter hands out a copy, so a caller cannot change the address without going
            // through the setter and its SMBus check.
            get { return (I2cAddress)m_i2c_address.Clone(); }
            set
            {
                // The check runs before the value is stored. If it throws, the previous address
                // stays in place.
                value.VerifySMBAddress();
                m_i2c_address = (I2cAddress)value.Clone();
            }
        }

        /// <summary>
        /// Class Constructor.
        /// </summary>
        protected SmbMasterMessage(I2cAddress i2c_address)
        {
            // This goes through the property so that the constructor applies the same SMBus
            // address check as later assignments do.
            this.Address = i2c_address;
        }
    }
    
    /// <summary>
    /// This message is used for sending a Quick Command to a SMBus Slave.
    /// </summary>
    public sealed partial class SmbMasterMessageQuickCommand : SmbMasterMessage
    {
        /// <summary>
        /// Class Constructor.
        /// </summary>        
        public SmbMasterMessageQuickCommand(
            I2cAddress i2c_address,            
            [MarshalAs(UnmanagedType.U1)] bool tx_direction) 
            : base(i2c_address) 
        { 
            m_tx_direction = tx_direction; 
        }

        /// <summary>
        /// Class Constructor.
        /// </summary>
        public SmbMasterMessageQuickCommand() : base(new I2cAddress()) 
        {
            // The default constructor sets the direction bit to transmit.
            m_tx_direction = true;
        }

        /// <summary>
        /// Clone method.
        /// </summary>
        public sealed override System.Object Clone()
        {
            // Clone builds on the default instance and then copies through the properties, which
            // runs the address check again on a copy.
            SmbMasterMessageQuickCommand clone = new SmbMasterMessageQuickCommand();
            clone.Address = this.Address;
            clone.TxDirection = this.TxDirection;
            return clone;
        }

        /// <summary>
        /// Transmit direction bit.
        /// </summary>
        public bool TxDirection
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get { return m_tx_direction; }
            [param:MarshalAsAttribute(UnmanagedType.U1)]
            set { m_tx_direction = value; }
        }
    }
    
    /// <summary>
    /// This class encapsulates an SMBus "Send Byte" transaction.
    /// </summary>
    public sealed partial class SmbMasterMessageSendByte : SmbMasterMessage
    {
        /// <summary>
        /// Class Constructor.
        /// </summary>
        public SmbMasterMessageSendByte(
            I2cAddress i2c_address,
            byte data,            
            [MarshalAs(UnmanagedType.U1)] bool with_pec)
            : base(i2c_address) 
        {
            m_data = data;                
            m_with_pec = with_pec;
        }

        /// <summary>
        /// Class Constructor.
        /// </summary>
        public SmbMasterMessageSendByte() 
            : base(new I2cAddress()) 
        {
            // The default is a zero data byte with no PEC.
            m_data = 0;
            m_with_pec = false;
        }

        /// <summary>
        /// Clone method.
        /// </summary>
        public sealed override System.Object Clone()
        {
            SmbMasterMessageSendByte clone = new SmbMasterMessageSendByte();
            clone.Address = this.Address;
            clone.Data = this.Data;
            clone.WithPec = this.WithPec;
            return clone;
        }

        /// <summary>
        /// Data byte
        /// </summary>
        public byte Data
        {
            get { return m_data; }
            set { m_data = value; }
        }

        /// <summary>
        /// Indicates whether or not a Packet Error Code should be appended to the
        /// transferred data.
        /// </summary>
        public bool WithPec
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get { return m_with_pec; }
            [param:MarshalAsAttribute(UnmanagedType.U1)]
            set { m_with_pec = value; }
        }
    }

    /// <summary>
    /// This class encapsulates an SMBus "Receive Byte" transaction.
    /// </summary>
    public sealed partial class SmbMasterMessageReceiveByte : SmbMasterMessage
    {
        /// <summary>
        /// Class Constructor.
        /// </summary>
        public SmbMasterMessageReceiveByte(
            I2cAddress i2c_address,            
            [MarshalAs(UnmanagedType.U1)] bool with_pec)
            : base(i2c_address) 
        {
            m_with_pec = with_pec;
        }

        /// <summary>
        /// Class Constructor.
        /// </summary>
        public SmbMasterMessageReceiveByte()
            : base(new I2cAddress())
        {
            m_with_pec = false;
        }

        /// <summary>
        /// Clone method.
        /// </summary>
        public sealed override System.Object Clone()
        {
            SmbMasterMessageReceiveByte clone = new SmbMasterMessageReceiveByte();
            clone.Address = this.Address;
            // Data holds the byte received, so the clone also carries the result of any earlier
            // transfer.
            clone.Data = this.Data;
            clone.WithPec = this.WithPec;
            return clone;
        }

        /// <summary>
        /// Data byte
        /// </summary>
        public byte Data
        {
            get { return m_data; }
            set { m_data = value; }
        }

        /// <summary>
        /// Indicates whether or not a Packet Error Code should be appended to the
        /// transferred data.
        /// </summary>
        public bool WithPec
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get { return m_with_pec; }
            [param:MarshalAsAttribute(UnmanagedType.U1)]
            set { m_with_pec = value; }
        }
    }

    /// <summary>
    /// Base class for SMBus messages with a command field.
    /// </summary>
    public abstract partial class SmbMasterMessageCmd : SmbMasterMessage
    {
        protected SmbMasterMessageCmd(
            I2cAddress i2c_address,
            byte cmd,
            [MarshalAs(UnmanagedType.U1)] bool with_pec)
            : base(i2c_address) 
        {
            // The command byte and the PEC flag are shared by all the command-based messages
            // below.
            m_cmd = cmd;
            m_with_pec = with_pec;
        }

        /// <summary>
        /// Command field.
        /// </summary>
        public byte Command
        {
            get { return m_cmd; }
            set { m_cmd = value; }
        }

        /// <summary>
        /// Indicates whether or not a Packet Error Code should be appended to the
        /// transferred data.
        /// </summary>
        public bool WithPec
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get { return m_with_pec; }
            [param:MarshalAsAttribute(UnmanagedType.U1)]
            set { m_with_pec = value; }
        }
    }

    /// <summary>
    /// Base class for SMBus command messages with a data byte.
    /// </summary>
    public abstract partial class SmbMasterMessageCmdByte : SmbMasterMessageCmd
    {
        protected SmbMasterMessageCmdByte(
            I2cAddress i2c_address,
            byte cmd, 
            byte data,
            [MarshalAs(UnmanagedType.U1)] bool with_pec)
            : base(i2c_address, cmd, with_pec) 
        {
            // Read transactions pass zero here; the value is filled in after the transfer.
            m_data = data;
        }

        /// <summary>
        /// Data byte (only valid for after a ReadByte().
        /// </summary>
        public byte Data
        {
            get { return m_data; }
            set { m_data = value; }
        }
    }
    
    /// <summary>
    /// This class encapsulates an SMBus "Write Byte" transaction.
    /// </summary>
    public sealed class SmbMasterMessageWriteByte : SmbMasterMessageCmdByte
    {
        /// <summary>
        /// Class Constructor.
        /// </summary>
        public SmbMasterMessageWriteByte(
            I2cAddress i2c_address,
            byte cmd,
            byte data,            
            [MarshalAs(UnmanagedType.U1)] bool with_pec)
            : base(i2c_address, cmd, data, with_pec) { }

        /// <summary>
        /// Class Constructor.
        /// </summary>
        public SmbMasterMessageWriteByte() : base(new I2cAddress(), 0, 0, false) { }

        /// <summary>
        /// Clone method.
        /// </summary>
        public sealed override System.Object Clone()
        {
            SmbMasterMessageWriteByte clone = 
                new SmbMasterMessageWriteByte();
            clone.Address = this.Address;
            clone.Command = this.Command;
            clone.Data = this.Data;
            clone.WithPec = this.WithPec;
            return clone;
        }
    }
    
    /// <summary>
    /// This class encapsulates an SMBus "Read Byte" transaction.
    /// </summary>
    public sealed class SmbMasterMessageReadByte : SmbMasterMessageCmdByte
    {
        /// <summary>
        /// Class Constructor.
        /// </summary>
        public SmbMasterMessageReadByte(
            I2cAddress i2c_address,
            byte cmd,            
            [MarshalAs(UnmanagedType.U1)] bool with_pec)
            : base(i2c_address, cmd, 0, with_pec) { }

        /// <summary>
        /// Class Constructor.
        /// </summary>
        public SmbMasterMessageReadByte() : base(new I2cAddress(), 0, 0, false) { }

        /// <summary>
        /// Clone method.
        /// </summary>
        public sealed override System.Object Clone()
        {
            SmbMasterMessageReadByte clone = 
                new SmbMasterMessageReadByte();
            clone.Address = this.Address;
            clone.Command = this.Command;
            // The data byte that was read is copied as well, so a clone made after the transfer
            // keeps the result.
            clone.Data = this.Data;
            clone.WithPec = this.WithPec;
            return clone;
        }
    }

    /// <summary>
    /// Base class for SMBus command messages with a word.
    /// </summary>
    public abstract partial class SmbMasterMessageCmdWord : SmbMasterMessageCmd
    {
        /// <summary>
        /// Data word (only valid for after a ReadWord().
        /// </summary>
        public ushort Data
        {
            get { return m_data; }
            set { m_data = value; }
        }

        protected SmbMasterMessageCmdWord(
            I2cAddress i2c_address,
            byte cmd, 
            ushort data, 
            [MarshalAs(UnmanagedType.U1)] bool with_pec)
            : base(i2c_address, cmd, with_pec) 
        {
            m_data = data;
        }
    }

    /// <summary>
    /// This class encapsulates an SMBus "Write Word" transaction.
    /// </summary>
    public sealed class SmbMasterMessageWriteWord : SmbMasterMessageCmdWord
    {
        /// <summary>
        /// Class Constructor.
        /// </summary>
        public SmbMasterMessageWriteWord(
            I2cAddress i2c_address,
            byte cmd, 
            ushort data, 
            [MarshalAs(UnmanagedType.U1)] bool with_pec)
            : base(i2c_address, cmd, data, with_pec) { }

        /// <summary>
        /// Class Constructor.
        /// </summary>
        public SmbMasterMessageWriteWord() : 
            base (new I2cAddress(), 0, 0, false) { }

        /// <summary>
        /// Clone method.
        /// </summary>
        public sealed override System.Object Clone()
        {
            SmbMasterMessageWriteWord clone = new SmbMasterMessageWriteWord();
            clone.Address = this.Address;
            clone.Command = this.Command;
            clone.Data = this.Data;
            clone.WithPec = this.WithPec;
            return clone;
        }
    }

    /// <summary>
    /// This class encapsulates an SMBus "Read Word" transaction.
    /// </summary>
    public sealed class SmbMasterMessageReadWord : SmbMasterMessageCmdWord
    {
        /// <summary>
        /// Class Constructor.
        /// </summary>
        public SmbMasterMessageReadWord(
            I2cAddress i2c_address,
            byte cmd,            
            [MarshalAs(UnmanagedType.U1)] bool with_pec)
            : base(i2c_address, cmd, 0, with_pec) {}

        /// <summary>
        /// Class Constructor.
        /// </summary>
        public SmbMasterMessageReadWord() :
            base(new I2cAddress(), 0, 0, false) {}

        /// <summary>
        /// Clone method.
        /// </summary>
        public sealed override System.Object Clone()
        {
            SmbMasterMessageReadWord clone = new SmbMasterMessageReadWord();
            clone.Address = this.Address;
            clone.Command = this.Command;
            // The word that was read is copied so that the result survives in the clone.
            clone.Data = this.Data;
            clone.WithPec = this.WithPec;
            return clone;
        }
    }

    /// <summary>
    /// This class encapsulates an SMBus "Process Call" transaction.
    /// </summary>
    public sealed partial class SmbMasterMessageCmdProcessCall : SmbMasterMessageCmd
    {
        /// <summary>
        /// Class Constructor.
        /// </summary>
        public SmbMasterMessageCmdProcessCall(
            I2cAddress i2c_address,
            byte cmd, 
            ushort data_tx, 
            [MarshalAs(UnmanagedType.U1)] bool with_pec)
            : base(i2c_address, cmd, with_pec)
        {            
            // DataRx is not set here and keeps its field default until a transfer fills it.
            m_data_tx = data_tx;
        }

        /// <summary>
        /// Class Constructor.
        /// </summary>
        public SmbMasterMessageCmdProcessCall() : base(new I2cAddress(), 0, false)
        {
            m_data_tx = 0;
        }

        /// <summary>
        /// Clone method.
        /// </summary>
        public sealed override System.Object Clone()
        {
            SmbMasterMessageCmdProcessCall clone = new SmbMasterMessageCmdProcessCall();
            clone.Address = this.Address;
            clone.Command = this.Command;
            clone.DataTx = this.DataTx;
            // Both directions are copied, so a clone made after the transfer includes the reply
            // word.
            clone.DataRx = this.DataRx;
            clone.WithPec = this.WithPec;
            return clone;
        }

        /// <summary>
        /// Data word to transmit.
        /// </summary>
        public ushort DataTx
        {
            get { return m_data_tx; }
            set { m_data_tx = value; }
        }

        /// <summary>
        /// Data word received (only valid after transfer).
        /// </summary>
        public ushort DataRx
        {
            get { return m_data_rx; }
            set { m_data_rx = value; }
        }
    }

    /// <summary>
    /// Base class for SMBus command message with block transfer.
    /// </summary>    
    public abstract partial class SmbMasterMessageCmdBlock : SmbMasterMessageCmd
    {
        protected SmbMasterMessageCmdBlock(
            I2cAddress i2c_address,
            byte cmd,
            ArrayListByte data,
            [MarshalAs(UnmanagedType.U1)] bool with_pec)
            : base(i2c_address, cmd, with_pec)
        {
            // The payload is copied on construction; changes made later to the caller's list do
            // not reach the message.
            m_data = (ArrayListByte)data.Clone();
        }

        /// <summary>
        /// Gets the array of data bytes.
        /// </summary>
        public ArrayListByte Data 
        {
            get { return m_data; }
        }
    }

    /// <summary>
    /// This class encapsulates an SMBus "Block Write" transaction.
    /// </summary>
    public sealed class SmbMasterMessageBlockWrite : SmbMasterMessageCmdBlock
    {
        /// <summary>
        /// Class Constructor.
        /// </summary>
        public SmbMasterMessageBlockWrite(
            I2cAddress i2c_address,            
            byte cmd,
            ArrayListByte data,
            [MarshalAs(UnmanagedType.U1)] bool with_pec) 
            : base(i2c_address, cmd, data, with_pec) { }

        /// <summary>
        /// Class Constructor.
        /// </summary>
        public SmbMasterMessageBlockWrite() 
            : base(new I2cAddress(), 0, new ArrayListByte(), false) { }

        /// <summary>
        /// Clone method.
        /// </summary>
        public sealed override System.Object Clone()
        {
            // Passing Data back through the constructor yields a separate copy of the payload, and
            // the Address getter already returns a copy.
            return new SmbMasterMessageBlockWrite(Address, Command, Data, WithPec);            
        }
    }

    /// <summary>
    /// This class encapsulates an SMBus "Block Read" transaction.
    /// </summary>
    public sealed class SmbMasterMessageBlockRead : SmbMasterMessageCmdBlock
    {
        /// <summary>
        /// Class Constructor.
        /// </summary>
        public SmbMasterMessageBlockRead(
            I2cAddress i2c_address,            
            byte cmd,
            [MarshalAs(UnmanagedType.U1)] bool with_pec)
            : base(i2c_address, cmd, new ArrayListByte(), with_pec) { }

        /// <summary>
        /// Class Constructor.
        /// </summary>
        public SmbMasterMessageBlockRead()
            : base(new I2cAddress(), 0, new ArrayListByte(), false) { }

        /// <summary>
        /// Clone method.
        /// </summary>
        public sealed override System.Object Clone()
        {
            // The read constructor always starts with an empty list, so the bytes received earlier
            // are added one by one into the clone's own list.
            SmbMasterMessageBlockRead clone = new SmbMasterMessageBlockRead();
            clone.Address = this.Address;
            clone.Command = this.Command;        
            for (int i = 0; i < this.Data.Count; i++)
            {
                clone.Data.Add(this.Data[i]);
            }
            clone.WithPec = this.WithPec;
            return clone;
        }
    }

    public sealed partial class SmbMasterMessageBlockWriteRead : SmbMasterMessageCmd
    {
        /// <summary>
        /// Class Constructor.
        /// </summary>
        public SmbMasterMessageBlockWriteRead(
            I2cAddress i2c_address, 
            byte cmd, 
            ArrayListByte data_tx,
            [MarshalAs(UnmanagedType.U1)] bool with_pec)
            : base(i2c_address, cmd, with_pec) 
        {
            // As in the block base class, the payload is copied on construction; later changes to
            // the caller's list do not reach DataTx.
            m_data_tx = (ArrayListByte)data_tx.Clone();
            m_data_rx = new ArrayListByte();
        }

        /// <summary>
        /// Class Constructor.
        /// </summary>
        public SmbMasterMessageBlockWriteRead() 
            : base(new I2cAddress(), 0, false) 
        {
            m_data_tx = new ArrayListByte();
            m_data_rx = new ArrayListByte();
        }

        /// <summary>
        /// Clone method.
        /// </summary>
        public sealed override System.Object Clone()
        {
            SmbMasterMessageBlockWriteRead clone = 
                new SmbMasterMessageBlockWriteRead();
            clone.Address = this.Address;
            clone.Command = this.Command;        
            // Each list is filled element by element into the clone's own new lists, so the clone
            // does not share them with the original.
            for (int i = 0; i < this.DataTx.Count; i++)
            {
                clone.DataTx.Add(this.DataTx[i]);
            }
            for (int j = 0; j < this.DataRx.Count; j++)
            {
                clone.DataRx.Add(this.DataRx[j]);
            }
            clone.WithPec = this.WithPec;
            return clone;
        }

        /// <summary>
        /// Gets the datarray to transmit.
        /// </summary>
        public ArrayListByte DataTx
        {
            get { return m_data_tx; }
        }

        /// <summary>
        /// Gets the array of bytes received.
        /// </summary>
        public ArrayListByte DataRx
        {
            get { return m_data_rx; }
        }
    }
}
