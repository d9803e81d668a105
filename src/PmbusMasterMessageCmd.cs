/*
 * Represents one PMBus command for a slave: an address, a command byte and a list of data bytes.
 * Constructors build it from the four fixed-width SMB write messages, splitting the value into
 * bytes lowest first, or from an explicit byte sequence, which is copied into a new list. Clone
 * uses that last constructor. Every address set passes through VerifySMBAddress, and the address
 * is stored and returned as a Clone() result.
 */
using System;
using System.Collections.Generic;

namespace brabevex.I2cApi.DotNet
{
    public sealed class PmbusMasterMessageCmd : ICloneable
    {
        I2cAddress m_i2c_address = new I2cAddress();
        readonly List<byte> m_data = new List<byte>();
        byte _command;

        public PmbusMasterMessageCmd(SmbMasterMessageWrite64 msg)
        {
            // Replaces the list from the field initializer; a readonly field may still be assigned
            // inside a constructor.
            m_data = new List<byte>();
            Address = msg.Address;
            _command = msg.Command;

            // Bytes are added least significant first: Data 0x0102030405060708 gives 08 07 06 05
            // 04 03 02 01.
            Data.Add((byte)(msg.Data));
            Data.Add((byte)(msg.Data >> 8));
            Data.Add((byte)(msg.Data >> 16));
            Data.Add((byte)(msg.Data >> 24));
            Data.Add((byte)(msg.Data >> 32));
            Data.Add((byte)(msg.Data >> 40));
            Data.Add((byte)(msg.Data >> 48));
            Data.Add((byte)(msg.Data >> 56));
        }

        public PmbusMasterMessageCmd(SmbMasterMessageWrite32 msg)
        {
            m_data = new List<byte>();
            Address = msg.Address;
            _command = msg.Command;

            Data.Add((byte)msg.Data);
            Data.Add((byte)(msg.Data >> 8));
            Data.Add((byte)(msg.Data >> 16));
            Data.Add((byte)(msg.Data >> 24));
        }

        public PmbusMasterMessageCmd(SmbMasterMessageWriteWord msg)
        {
            m_data = new List<byte>();
            Address = msg.Address;
            _command = msg.Command;

            Data.Add((byte)msg.Data);
            Data.Add((byte)(msg.Data >> 8));
        }

        public PmbusMasterMessageCmd(SmbMasterMessageWriteByte msg)
        {
            m_data = new List<byte>();
            Address = msg.Address;
            _command = msg.Command;

            Data.Add(msg.Data);
        }

        public PmbusMasterMessageCmd(I2cAddress i2c_address, byte cmd, IEnumerable<byte> data)
        {
            // Copies the elements into a new list, so a clone does not share its byte list with
            // its source.
            m_data = new List<byte>(data);
            Address = i2c_address;
            _command = cmd;
        }


        #region ICloneable Members

        public object Clone()
        {
            byte cmd = _command;
            return new PmbusMasterMessageCmd(Address, cmd, Data);
        }

        #endregion

        /// <summary>
        /// Keeps the address from the field initializer and an empty data list.
        /// </summary>
        public PmbusMasterMessageCmd()
        {
            _command = 0;
        }

        public I2cAddress Address
        {
            get { return (m_i2c_address.Clone()) as I2cAddress; }
            set
            {
                value.VerifySMBAddress();
                m_i2c_address = value.Clone() as I2cAddress;
            }
        }

        public byte Command
        {
            get
            {
                return _command;
            }
            set
            {
                _command = value;
            }
        }

        /// <summary>
        /// Returns the live list, so callers add or change bytes directly; there is no setter.
        /// </summary>
        public List<byte> Data
        {
            get { return m_data; }
        }
    }
}
