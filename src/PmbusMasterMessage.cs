/*
 * Holds what every PMBus master message shares: a target address, a command byte, a command
 * extension byte and a PEC flag. The address is checked as an SMBus address and kept as a private
 * copy, and the getter hands out another copy, so callers cannot change the stored address in
 * place. Subclasses call the protected constructor and implement Clone.
 */
using System;

namespace brabevex.I2cApi.DotNet
{
    public abstract partial class PmbusMasterMessage : System.ICloneable
    {
        public I2cAddress Address
        {
            get
            {
                return (I2cAddress)m_i2c_address.Clone();
            }
            set
            {
                // The check runs before anything is stored, so if it throws, the previous address
                // stays in place.
                value.VerifySMBAddress();
                m_i2c_address = (I2cAddress)value.Clone();
            }
        }
        public byte Command
        {
            get
            {
                return m_cmd;
            }
            set
            {
                m_cmd = value;
            }
        }
        public byte CommandExtension
        {
            get
            {
                return m_cmd_ext;
            }
            set
            {
                m_cmd_ext = value;
            }
        }
        public bool WithPec
        {
            // MarshalAs U1 marshals the bool to unmanaged code as a single byte.
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
            get
            {
                return m_with_pec;
            }
            [param: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
            set
            {
                m_with_pec = value;
            }
        }
        protected PmbusMasterMessage(I2cAddress i2c_address, byte cmd, byte cmd_ext, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool with_pec)
        {
            m_cmd = cmd;
            m_cmd_ext = cmd_ext;
            m_with_pec = with_pec;
            // The address is set through the property, so the constructor applies the same check
            // and copy as the setter.
            Address = i2c_address;
        }
        public abstract object Clone();
    }
}
