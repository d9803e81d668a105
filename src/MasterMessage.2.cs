using System;

namespace brabevex.I2cApi.DotNet
{
    /// <summary>
    /// Abstract base class for a master message.
    /// </summary>
    public abstract partial class MasterMessage : System.ICloneable
    {
        /// <summary>
        /// Sets the bus address of the slave device.
        /// </summary>
        public I2cAddress Address
        {
            // The address is stored as a copy, so later changes to the caller's I2cAddress do not
            // affect this message. The getter, however, returns the stored instance itself.
            set { m_i2c_address = (I2cAddress)value.Clone(); }
            get { return m_i2c_address; }
        }        

        /// <summary>
        /// Gets the data array.
        /// </summary>        
        public ArrayListByte Data
        {
            // This returns the live list; adding to it changes the message's payload directly.
            get { return m_data; }
        }

        /// <summary>
        /// Class constructor.
        /// </summary>
        protected MasterMessage(I2cAddress i2c_address, ArrayListByte data)
        {
            // Both the address and the data are copied, so the message owns its own payload,
            // independent of the list the caller passed in.
            m_i2c_address = (I2cAddress)i2c_address.Clone();
            m_data = (ArrayListByte)data.Clone();                        
        }

        protected MasterMessage(I2cAddress i2c_address)
        {
            m_i2c_address = (I2cAddress)i2c_address.Clone();
            m_data = new ArrayListByte();            
        }

        /// <summary>
        /// Class constructor.
        /// </summary>
        protected MasterMessage() 
        {
            m_i2c_address = new I2cAddress();
            m_data = new ArrayListByte();
        }
    }

    /// <summary>
    /// Master transmit message.
    /// </summary>
    public sealed partial class MasterMessageTx : MasterMessage
    {
        public MasterMessageTx(I2cAddress addr, ArrayListByte data)
            : base(addr, data) 
        {
            // No bytes count as transferred until a transmit call updates this value.
            m_bytes_transferred = 0;
        }

        /// <summary>
        /// Class constructor.
        /// </summary>
        public MasterMessageTx()
        {
            m_bytes_transferred = 0;
        }

        /// <summary>
        /// Clone method:
        /// </summary>
        public sealed override System.Object Clone()
        {
            // The constructor copies the address and the data again, so the clone shares no list
            // or address with the original.
            MasterMessageTx clone = new MasterMessageTx(this.Address, this.Data);
            clone.BytesTransferred = this.BytesTransferred;
            return clone;
        }

        /// <summary>
        /// Gets or sets the number of bytes transferred after a call to
        /// I2cMasterTx().
        /// </summary>
        public uint BytesTransferred
        {
            get { return m_bytes_transferred; }
            set { m_bytes_transferred = value; }
        }
    }

    /// <summary>
    /// Master receive message.
    /// </summary>
    public sealed partial class MasterMessageRx : MasterMessage
    {
        /// <summary>
        /// Class constructor.
        /// </summary>
        public MasterMessageRx(I2cAddress addr, uint number_bytes)
            : base(addr) 
        {
            // Only the requested length is stored here. The received bytes are collected in Data,
            // which starts empty.
            m_number_bytes = (uint)number_bytes;
        }

        /// <summary>
        /// Class constructor.
        /// </summary>
        public MasterMessageRx()
        {
            m_number_bytes = 0;
        }

        /// <summary>
        /// Clone method:
        /// </summary>
        public sealed override System.Object Clone()
        {
            // The received bytes are added one by one into the fresh list created by the
            // constructor, so the clone owns a separate copy.
            MasterMessageRx clone = new MasterMessageRx(this.Address, this.NumberOfBytes);
            for (int i = 0; i < this.Data.Count; i++)
            {
                clone.Data.Add(this.Data[i]);
            }
            return clone;
        }

        /// <summary>
        /// Retrieves the number of bytes already received (only valid after
        /// a I2cMasterRx() call.
        /// </summary>
        public uint BytesTransferred
        {
            // This reports the count of bytes actually received, which can be less than
            // NumberOfBytes.
            get { return (uint)Data.Count; }
        }

        /// <summary>
        /// Sets or retrieves the number of bytes to receive  
        /// </summary>
        public uint NumberOfBytes
        {
            set { m_number_bytes = (uint)value; }
            get { return m_number_bytes; }
        }
    }
}
