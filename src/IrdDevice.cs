using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Xml.Serialization;

namespace brabevex.I2cApi.DotNet
{
    /// <summary>
    /// Describes a device on the I2C.
    /// </summary>
    public sealed partial class IrdDevice : ICloneable, IEquatable<IrdDevice>
    {
        /// <summary>
        /// Defines all possible busy signals.
        /// </summary>
        public enum BusySignal
        {
            NONE,   // not busy signaling
            NACK    // busy is signaled by NACK
        }

        /// <summary>
        /// defines the byte ordering of values with more than 1 byte length.
        /// </summary>
        public enum ByteOrdering
        {
            BIG_ENDIAN,        // big endian
            LITTLE_ENDIAN     // little endian
        }

        /// <summary>
        /// which bus type is the device attached to
        /// </summary>
        public enum BusType
        {
            I2C, // device is only attached to I2C bus
            SMB  // device is at least attached to SMB bus
        }

        /// <summary>
        /// describes the UDID of a device (only if SMBus supports this)
        /// </summary>
        public sealed class Udid : ICloneable, IEquatable<Udid>
        {
            /// <summary>
            /// clone implementation for this class - create a real clone
            /// </summary>
            /// <returns>a clone</returns>
            public object Clone()
            {
                // Both fields are value types, so copying them yields an independent clone.
                Udid new_udid = new Udid();
                new_udid.VendorId = VendorId;
                new_udid.DeviceId = DeviceId;

                return new_udid;
            }

            /// <summary>
            /// an object is only equal to this one if it is of the same class and each data field contains the same value.
            /// </summary>
            /// <param name="obj">the object to compare with</param>
            /// <returns>true if objects are equal, false else</returns>
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
            public override bool Equals(object obj)
            {
                return Equals(obj as Udid);
            }

            /// <summary>
            /// an object is only equal to this one if it is of the same class and each data field contains the same value.
            /// </summary>
            /// <param name="udid">the object to compare with</param>
            /// <returns>true if objects are equal, false else</returns>
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
            public bool Equals(Udid udid)
            {
                // quick exit test
                if (udid == null)
                    return false;

                if (VendorId != udid.VendorId)
                    return false;
                if (DeviceId != udid.DeviceId)
                    return false;

                return true;
            }

            /// <summary>
            /// get a hash code for this object
            /// </summary>
            /// <returns>this object's hash code</returns>
            public override int GetHashCode()
            {
                // XOR of the two ids; equal vendor and device id produce 0, and swapping the ids
                // gives the same hash.
                return VendorId.GetHashCode() ^ DeviceId.GetHashCode();
            }

            /// <summary>
            /// vendor id
            /// </summary>
            public ushort VendorId
            {
                get { return m_vendor_id; }
                set { m_vendor_id = value; }
            }

            /// <summary>
            /// device id
            /// </summary>
            public ushort DeviceId
            {
                get { return m_device_id; }
                set { m_device_id = value; }
            }

            private ushort
                m_vendor_id,
                m_device_id;
        }

        /// <summary>
        /// defines a single register of a device
        /// </summary>
        public sealed class Register : ICloneable, IEquatable<Register>
        {
            /// <summary>
            /// defines all possible register formats
            /// </summary>
            public enum Format
            {
                QUICK_CMD,      // quick command
                EMPTY,          // register without read or write access (software might send empty support message for this)
                SEND_RECV_BYTE, // send byte register
                BYTE,           // 1 byte register
                WORD,           // 2 byte register
                DWORD,          // 4 byte register
                SMB_PC,         // 1 byte SMBus PC
                SMB_BLOCK,      // SMBus block
                SMB_BLOCK_PC,   // SMBus block PC
                BLOCK           // block
            }

            /// <summary>
            /// constructor - mainly initializes internal variables
            /// </summary>
            public Register()
            {
                m_sID = "";
                m_subaddress_read_available = false;
                m_subaddress_write_available = false;
                m_format_of_register = Format.BYTE;
                m_name = "";
                m_por_available = false;
            }

            /// <summary>
            /// clone implementation for this class - create a real clone
            /// </summary>
            /// <returns>a clone</returns>
            public object Clone()
            {
                Register cloned_register = new Register();

                // Clone throws NullReferenceException if Id or Name has been set to null, even
                // though GetHashCode tolerates null strings.
                cloned_register.m_sID = m_sID.Clone() as string;
                cloned_register.m_subaddress_read = m_subaddress_read;
                cloned_register.m_subaddress_read_available = m_subaddress_read_available;
                cloned_register.m_subaddress_write = m_subaddress_write;
                cloned_register.m_subaddress_write_available = m_subaddress_write_available;
                cloned_register.m_format_of_register = m_format_of_register;
                cloned_register.m_name = m_name.Clone() as string;
                cloned_register.m_por = m_por;
                cloned_register.m_por_available = m_por_available;

                return cloned_register;
            }

            /// <summary>
            /// an object is only equal to this one if it is of the same class and each data field contains the same value.
            /// </summary>
            /// <param name="obj">the object to compare with</param>
            /// <returns>true if objects are equal, false else</returns>
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
            public override bool Equals(object obj)
            {
                return Equals(obj as Register);
            }

            /// <summary>
            /// an object is only equal to this one if it is of the same class and each data field contains the same value.
            /// </summary>
            /// <param name="obj">the object to compare with</param>
            /// <returns>true if objects are equal, false else</returns>
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
            public bool Equals(Register obj)
            {
                // quick exit test
                if (Object.ReferenceEquals(obj, null))
                {
                    return false;
                }

                // Strings are compared by value with the string operator, so null and an empty
                // string are unequal.
                if (m_sID != obj.m_sID)
                    return false;
                if (m_subaddress_read != obj.m_subaddress_read)
                    return false;
                if (m_subaddress_read_available != obj.m_subaddress_read_available)
                    return false;
                if (m_subaddress_write != obj.m_subaddress_write)
                    return false;
                if (m_subaddress_write_available != obj.m_subaddress_write_available)
                    return false;
                if (m_format_of_register != obj.m_format_of_register)
                    return false;
                if (m_name != obj.m_name)
                    return false;
                // The reset value and its availability flag are compared separately, so a stored
                // Por still matters when PorAvailable is false.
                if (m_por != obj.m_por)
                    return false;
                if (m_por_available != obj.m_por_available)
                    return false;

                return true;
            }

            /// <summary>
            /// get a hash code for this object
            /// </summary>
            /// <returns>this object's hash code</returns>
            public override int GetHashCode()
            {
                int hash_code = 0;

                hash_code ^= m_subaddress_read.GetHashCode();
                hash_code ^= m_subaddress_read_available.GetHashCode();
                hash_code ^= m_subaddress_write.GetHashCode();
                hash_code ^= m_subaddress_write_available.GetHashCode();
                hash_code ^= m_format_of_register.GetHashCode();
                hash_code ^= m_por.GetHashCode();
                hash_code ^= m_por_available.GetHashCode();

                // Null strings are skipped so hashing works even though Clone would fail for them.
                if (!Object.ReferenceEquals(m_sID, null))
                {
                    hash_code ^= m_sID.GetHashCode();
                }
                if (!Object.ReferenceEquals(m_name, null))
                {
                    hash_code ^= m_name.GetHashCode();
                }

                return hash_code;
            }

            /// <summary>
            /// register ID
            /// </summary>
            public string Id
            {
                get { return m_sID; }
                set { m_sID = value; }
            }

            /// <summary>
            /// subaddress used in read operations
            /// </summary>
            public uint SubAddrRead
            {
                get { return m_subaddress_read; }
                set { m_subaddress_read = value; }
            }

            /// <summary>
            /// indicates whether read subaddress is available or not
            /// </summary>
            public bool SubAddrReadAvailable
            {
                get { return m_subaddress_read_available; }
                set { m_subaddress_read_available = value; }
            }

            /// <summary>
            /// subaddress to be used for write
            /// </summary>
            public uint SubAddrWrite
            {
                get { return m_subaddress_write; }
                set { m_subaddress_write = value; }
            }

            /// <summary>
            /// indicates whether write subaddress is available or not
            /// </summary>
            public bool SubAddrWriteAvailable
            {
                get { return m_subaddress_write_available; }
                set { m_subaddress_write_available = value; }
            }

            /// <summary>
            /// the format of the register
            /// </summary>
            public Format FormatOfRegister
            {
                get { return m_format_of_register; }
                set { m_format_of_register = value; }
            }

            /// <summary>
            /// human readable name of the register
            /// </summary>
            public string Name
            {
                get { return m_name; }
                set { m_name = value; }
            }

            /// <summary>
            /// PowOn-Reset value
            /// </summary>
            public uint Por
            {
                get { return m_por; }
                set { m_por = value; }
            }

            /// <summary>
            /// indicates whether PoR is available or not
            /// </summary>
            public bool PorAvailable
            {
                get { return m_por_available; }
                set { m_por_available = value; }
            }

            private string m_sID;
            private uint m_subaddress_read;
            private bool m_subaddress_read_available;
            private uint m_subaddress_write;
            private bool m_subaddress_write_available;
            private Format m_format_of_register;
            private string m_name;
            private uint m_por;
            private bool m_por_available;
        }
        /// <summary>
        /// base class for the different types
        /// </summary>
        public abstract class Type : ICloneable, IEquatable<Type>
        {
            /// <summary>
            /// constructor - mainly initializes internal variables
            /// </summary>
            protected Type()
            {
                m_sID = "";
            }

            /// <summary>
            /// clone implementation for this class - create a real clone
            /// </summary>
            /// <returns>a clone</returns>
            public abstract object Clone();

            /// <summary>
            /// an object is only equal to this one if it is of the same class and each data field contains the same value.
            /// </summary>
            /// <param name="obj">the object to compare with</param>
            /// <returns>true if objects are equal, false else</returns>
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
            public override bool Equals(object obj)
            {
                return Equals(obj as Type);
            }

            /// <summary>
            /// an object is only equal to this one if it is of the same class and each data field contains the same value.
            /// </summary>
            /// <param name="obj">the object to compare with</param>
            /// <returns>true if objects are equal, false else</returns>
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
            public abstract bool Equals(Type obj);

            /// <summary>
            /// type ID (other values refer to this ID)
            /// </summary>
            public string Id
            {
                get { return m_sID; }
                set { m_sID = value; }
            }

            private string m_sID;
        }

        /// <summary>
        /// type that represent an integer
        /// </summary>
        public sealed class TypeInt : Type, IEquatable<TypeInt>
        {
            /// <summary>
            /// base class for value names
            /// </summary>
            public abstract class ValueName : ICloneable, IEquatable<ValueName>
            {
                /// <summary>
                /// constructor
                /// </summary>
                public ValueName()
                {
                }

                /// <summary>
                /// clone implementation for this class - create a real clone
                /// </summary>
                /// <returns>a clone</returns>
                public abstract object Clone();

                /// <summary>
                /// an object is only equal to this one if it is of the same class and each data field contains the same value.
                /// </summary>
                /// <param name="obj">the object to compare with</param>
                /// <returns>true if objects are equal, false else</returns>
                [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
                public override bool Equals(object obj)
                {
                    return Equals(obj as ValueName);
                }

                /// <summary>
                /// an object is only equal to this one if it is of the same class and each data field contains the same value.
                /// </summary>
                /// <param name="obj">the object to compare with</param>
                /// <returns>true if objects are equal, false else</returns>
                [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
                public abstract bool Equals(ValueName obj);
            }

            /// <summary>
            /// contains a set of uint fields and defines an own type "value name"
            /// </summary>
            public sealed class ValueNameUInt32 : ValueName, IEquatable<ValueNameUInt32>
            {
                /// <summary>
                /// clone implementation for this class - create a real clone
                /// </summary>
                /// <returns>a clone</returns>
                public override object Clone()
                {
                    ValueNameUInt32 cloned_type = new ValueNameUInt32();

                    cloned_type.Start = Start;
                    cloned_type.Stop = Stop;
                    // Clone throws if Name is null.
                    cloned_type.Name = Name.Clone() as string;

                    return cloned_type;
                }

                /// <summary>
                /// an object is only equal to this one if it is of the same class and each data field contains the same value.
                /// </summary>
                /// <param name="obj">the object to compare with</param>
                /// <returns>true if objects are equal, false else</returns>
                [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
                public override bool Equals(ValueName obj)
                {
                    return Equals(obj as ValueNameUInt32);
                }

                /// <summary>
                /// an object is only equal to this one if it is of the same class and each data field contains the same value.
                /// </summary>
                /// <param name="obj">the object to compare with</param>
                /// <returns>true if objects are equal, false else</returns>
                [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
                public bool Equals(ValueNameUInt32 obj)
                {
                    // quick exit test
                    if (Object.ReferenceEquals(obj, null))
                    {
                        return false;
                    }

                    if (m_start != obj.m_start)
                        return false;
                    if (m_stop != obj.m_stop)
                        return false;
                    if (m_name != obj.m_name)
                        return false;

                    return true;
                }

                /// <summary>
                /// get a hash code for this object
                /// </summary>
                /// <returns>this object's hash code</returns>
                public override int GetHashCode()
                {
                    int hash_code = 0;

                    hash_code ^= m_start.GetHashCode();
                    hash_code ^= m_stop.GetHashCode();

                    if (!Object.ReferenceEquals(m_name, null))
                    {
                        hash_code ^= m_name.GetHashCode();
                    }

                    return hash_code;
                }

                /// <summary>
                /// indicates whether the specified value is in range of the definition
                /// </summary>
                /// <param name="value">the value to check for</param>
                /// <returns>true if the value is in range, false else</returns>
                [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
                public bool Contains(uint value)
                {
                    // Both bounds are inclusive; with Start greater than Stop no value is
                    // contained.
                    if (value >= m_start && value <= m_stop)
                    {
                        return true;
                    }

                    return false;
                }

                /// <summary>
                /// Indicates whether the specified range is overlapping with this range.
                /// </summary>
                /// <param name="range">the range to test for</param>
                /// <returns>true if this range is overlapping with the specicied one, false else</returns>
                [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
                public bool IsOverlapping(ValueNameUInt32 range)
                {
                    // Inclusive ranges overlap unless one lies wholly before the other; for
                    // example 0..10 and 10..20 overlap at 10. A null range argument throws.
                    if (range.m_start > m_stop)
                    {
                        return false;
                    }

                    if (range.m_stop < m_start)
                    {
                        return false;
                    }

                    return true;
                }
                
                /// start value for range
                public uint Start
                {
                    get { return m_start; }
                    set { m_start = value; }
                }

                /// stop value for range
                public uint Stop
                {
                    get { return m_stop; }
                    set { m_stop = value; }
                }

                /// name used for range
                public string Name
                {
                    get { return m_name; }
                    set { m_name = value; }
                }

                private uint m_start;
                private uint m_stop;
                private string m_name;
            }

            /// <summary>
            /// contains a set of int fields and defines an own type "value name"
            /// </summary>
            public sealed class ValueNameInt32 : ValueName, ICloneable, IEquatable<ValueNameInt32>
            {
                /// <summary>
                /// clone implementation for this class - create a real clone
                /// </summary>
                /// <returns>a clone</returns>
                public override object Clone()
                {
                    ValueNameInt32 cloned_type = new ValueNameInt32();

                    cloned_type.Start = Start;
                    cloned_type.Stop = Stop;
                    cloned_type.Name = Name.Clone() as string;

                    return cloned_type;
                }

                /// <summary>
                /// an object is only equal to this one if it is of the same class and each data field contains the same value.
                /// </summary>
                /// <param name="obj">the object to compare with</param>
                /// <returns>true if objects are equal, false else</returns>
                [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
                public override bool Equals(ValueName obj)
                {
                    return Equals(obj as ValueNameInt32);
                }

                /// <summary>
                /// an object is only equal to this one if it is of the same class and each data field contains the same value.
                /// </summary>
                /// <param name="obj">the object to compare with</param>
                /// <returns>true if objects are equal, false else</returns>
                [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
                public bool Equals(ValueNameInt32 obj)
                {
                    // quick exit test
                    if (Object.ReferenceEquals(obj, null))
                    {
                        return false;
                    }

                    if (m_start != obj.m_start)
                        return false;
                    if (m_stop != obj.m_stop)
                        return false;
                    if (m_name != obj.m_name)
                        return false;

                    return true;
                }

                /// <summary>
                /// get a hash code for this object
                /// </summary>
                /// <returns>this object's hash code</returns>
                public override int GetHashCode()
                {
                    int hash_code = 0;

                    hash_code ^= m_start.GetHashCode();
                    hash_code ^= m_stop.GetHashCode();

                    if (!Object.ReferenceEquals(m_name, null))
                    {
                        hash_code ^= m_name.GetHashCode();
                    }

                    return hash_code;
                }

                /// <summary>
                /// indicates whether the specified value is in range of the definition
                /// </summary>
                /// <param name="value">the value to check for</param>
                /// <returns>true if the value is in range, false else</returns>
                [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
                public bool Contains(int value)
                {
                    if (value >= m_start && value <= m_stop)
                    {
                        return true;
                    }

                    return false;
                }

                /// <summary>
                /// Indicates whether the specified range is overlapping with this range.
                /// </summary>
                /// <param name="range">the range to test for</param>
                /// <returns>true if this range is overlapping with the specicied one, false else</returns>
                [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
                public bool IsOverlapping(ValueNameInt32 range)
                {
                    if (range.m_start > m_stop)
                    {
                        return false;
                    }

                    if (range.m_stop < m_start)
                    {
                        return false;
                    }

                    return true;
                }

                /// start value for range
                public int Start
                {
                    get { return m_start; }
                    set { m_start = value; }
                }

                /// stop value for range
                public int Stop
                {
                    get { return m_stop; }
                    set { m_stop = value; }
                }

                /// name used for range
                public string Name
                {
                    get { return m_name; }
                    set { m_name = value; }
                }

                private int m_start;
                private int m_stop;
                private string m_name;
            }

            /// <summary>
            /// constructor - mainly initializes internal variables
            /// </summary>
            public TypeInt()
            {
                // The default describes one unsigned byte with range 0..255; the signed range
                // defaults to 0..0 and Divider defaults to 0.
                m_width = 1;
                m_start_range_u = 0;
                m_stop_range_u = 255;
                m_signed_value = false;
                m_value_names = new List<ValueName>();
                m_formula = "";
            }

            /// <summary>
            /// clone implementation for this class - create a real clone
            /// </summary>
            /// <returns>a clone</returns>
            public sealed override object Clone()
            {
                TypeInt cloned_type = new TypeInt();

                cloned_type.Id = Id.Clone() as string;
                cloned_type.m_width = m_width;
                cloned_type.m_start_range_u = m_start_range_u;
                cloned_type.m_stop_range_u = m_stop_range_u;
                cloned_type.m_start_range_s = m_start_range_s;
                cloned_type.m_stop_range_s = m_stop_range_s;
                cloned_type.m_signed_value = m_signed_value;
                cloned_type.m_divider = m_divider;
                // Clone throws if Id or Formula has been set to null.
                cloned_type.m_formula = m_formula.Clone() as string;

                foreach (ValueName this_value_name in m_value_names)
                {
                    // Each value name is cloned with its own Clone, so the lists share no
                    // elements.
                    cloned_type.m_value_names.Add(this_value_name.Clone() as ValueName);
                }

                return cloned_type;
            }

            /// <summary>
            /// an object is only equal to this one if it is of the same class and each data field contains the same value.
            /// </summary>
            /// <param name="obj">the object to compare with</param>
            /// <returns>true if objects are equal, false else</returns>
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
            public sealed override bool Equals(Type obj)
            {
                return Equals(obj as TypeInt);
            }

            /// <summary>
            /// an object is only equal to this one if it is of the same class and each data field contains the same value.
            /// </summary>
            /// <param name="obj">the object to compare with</param>
            /// <returns>true if objects are equal, false else</returns>
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
            public bool Equals(TypeInt obj)
            {
                // quick exit test
                if (Object.ReferenceEquals(obj, null))
                {
                    return false;
                }

                if (Id != obj.Id)
                    return false;
                if (m_width != obj.m_width)
                    return false;
                if (m_start_range_u != obj.m_start_range_u)
                    return false;
                if (m_stop_range_u != obj.m_stop_range_u)
                    return false;
                if (m_start_range_s != obj.m_start_range_s)
                    return false;
                if (m_stop_range_s != obj.m_stop_range_s)
                    return false;
                if (m_signed_value != obj.m_signed_value)
                    return false;
                if (m_divider != obj.m_divider)
                    return false;
                if (m_formula != obj.m_formula)
                    return false;
                // Value names are compared element by element in list order.
                if (!IsEqual(m_value_names, obj.m_value_names))
                    return false;

                return true;
            }

            /// <summary>
            /// get a hash code for this object
            /// </summary>
            /// <returns>this object's hash code</returns>
            public sealed override int GetHashCode()
            {
                int hash_code = 0;

                hash_code ^= m_width.GetHashCode();
                hash_code ^= m_start_range_u.GetHashCode();
                hash_code ^= m_stop_range_u.GetHashCode();
                hash_code ^= m_start_range_s.GetHashCode();
                hash_code ^= m_stop_range_s.GetHashCode();
                hash_code ^= m_signed_value.GetHashCode();
                hash_code ^= m_divider.GetHashCode();

                if (!Object.ReferenceEquals(m_formula, null))
                {
                    hash_code ^= m_formula.GetHashCode();
                }
                if (!Object.ReferenceEquals(m_value_names, null))
                {
                    // The list contributes its reference hash rather than its contents, so equal
                    // types holding different list instances normally hash differently.
                    hash_code ^= m_value_names.GetHashCode();
                }

                return hash_code;
            }

            /// <summary>
            /// resolves value names
            /// </summary>
            /// <param name="val">value to get name for</param>
            /// <returns>the name, or an empty string if none defined</returns>
            public string GetValueName(int val)
            {
                foreach (ValueName this_value_name in m_value_names)
                {
                    // Every entry is cast to the signed kind. An entry of the other kind becomes
                    // null and throws on the Contains call, so this overload needs a list of
                    // ValueNameInt32 only. The first matching range in list order wins.
                    ValueNameInt32 this_valuename = this_value_name as ValueNameInt32;
                    if (this_valuename.Contains(val))
                    {
                        return this_valuename.Name;
                    }
                }

                // An empty string means no range covered the value.
                return "";
            }

            /// <summary>
            /// resolves value names
            /// </summary>
            /// <param name="val">value to get name for</param>
            /// <returns>the name, or an empty string if none defined</returns>
            public string GetValueName(uint val)
            {
                foreach (ValueName this_value_name in m_value_names)
                {
                    // Every entry is cast to the unsigned kind; an entry of the other kind becomes
                    // null and throws on the Contains call. The first matching range in list order
                    // wins.
                    ValueNameUInt32 this_valuename = this_value_name as ValueNameUInt32;
                    if (this_valuename.Contains(val))
                    {
                        return this_valuename.Name;
                    }
                }

                return "";
            }

            /// <summary>
            /// width of value
            /// </summary>
            public byte Width
            {
                get { return m_width; }
                set { m_width = value; }
            }

            /// <summary>
            /// defines the start value if a value is unsigned
            /// </summary>
            public uint StartRangeU
            {
                get { return m_start_range_u; }
                set { m_start_range_u = value; }
            }

            /// <summary>
            /// defines the stop value if a value is unsigned
            /// </summary>
            public uint StopRangeU
            {
                get { return m_stop_range_u; }
                set { m_stop_range_u = value; }
            }

            /// <summary>
            /// defines the start value if a value is signed
            /// </summary>
            public int StartRangeS
            {
                get { return m_start_range_s; }
                set { m_start_range_s = value; }
            }

            /// <summary>
            /// defines the stop value if a value is signed
            /// </summary>
            public int StopRangeS
            {
                get { return m_stop_range_s; }
                set { m_stop_range_s = value; }
            }

            /// <summary>
            /// tells whether a value is signed or not
            /// </summary>
            public bool SignedValue
            {
                get { return m_signed_value; }
                set { m_signed_value = value; }
            }

            /// <summary>
            /// the divider - values are divided by this value after retrieval from device
            /// </summary>
            public double Divider
            {
                get { return m_divider; }
                set { m_divider = value; }
            }

            /// <summary>
            /// value formula
            /// </summary>
            public string Formula
            {
                get { return m_formula; }
                set { m_formula = value; }
            }

            /// <summary>
            /// list of value names
            /// </summary>
            public List<ValueName> ValueNames
            {
                get { return m_value_names; }
                set { m_value_names = value; }
            }

            private byte m_width;
            private uint m_start_range_u;
            private uint m_stop_range_u;
            private int m_start_range_s;
            private int m_stop_range_s;
            private bool m_signed_value;
            private double m_divider;
            private string m_formula;
            private List<ValueName> m_value_names;
        }

        /// <summary>
        /// represents ASCII code
        /// </summary>
        public sealed class TypeAscii : Type, IEquatable<TypeAscii>
        {
            /// <summary>
            /// description for ASCII code
            /// </summary>
            public sealed class Range : ICloneable, IEquatable<Range>
            {
                /// <summary>
                /// clone implementation for this class - create a real clone
                /// </summary>
                /// <returns>a clone</returns>
                public object Clone()
                {
                    Range cloned_type = new Range();

                    cloned_type.Start = Start;
                    cloned_type.Stop = Stop;

                    return cloned_type;
                }

                /// <summary>
                /// an object is only equal to this one if it is of the same class and each data field contains the same value.
                /// </summary>
                /// <param name="obj">the object to compare with</param>
                /// <returns>true if objects are equal, false else</returns>
                [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
                public override bool Equals(object obj)
                {
                    return Equals(obj as Range);
                }

                /// <summary>
                /// an object is only equal to this one if it is of the same class and each data field contains the same value.
                /// </summary>
                /// <param name="obj">the object to compare with</param>
                /// <returns>true if objects are equal, false else</returns>
                [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
                public bool Equals(Range obj)
                {
                    // quick exit test
                    if (Object.ReferenceEquals(obj, null))
                    {
                        return false;
                    }

                    if (m_start != obj.m_start)
                        return false;
                    if (m_stop != obj.m_stop)
                        return false;

                    return true;
                }

                /// <summary>
                /// get a hash code for this object
                /// </summary>
                /// <returns>this object's hash code</returns>
                public override int GetHashCode()
                {
                    int hash_code = 0;

                    hash_code ^= m_start.GetHashCode();
                    hash_code ^= m_stop.GetHashCode();

                    return hash_code;
                }

                /// <summary>
                /// indicates whether the specified value is in range of the definition
                /// </summary>
                /// <param name="value">the value to check for</param>
                /// <returns>true if the value is in range, false else</returns>
                [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
                public bool Contains(uint value)
                {
                    if (value >= m_start && value <= m_stop)
                    {
                        return true;
                    }

                    return false;
                }

                /// <summary>
                /// Indicates whether the specified range is overlapping with this range.
                /// </summary>
                /// <param name="range">the range to test for</param>
                /// <returns>true if this range is overlapping with the specicied one, false else</returns>
                [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
                public bool IsOverlapping(Range range)
                {
                    if (range.m_start > m_stop)
                    {
                        return false;
                    }

                    if (range.m_stop < m_start)
                    {
                        return false;
                    }

                    return true;
                }
                
                /// start value of range
                public uint Start
                {
                    get { return m_start; }
                    set { m_start = value; }
                }

                /// stop value of range
                public uint Stop
                {
                    get { return m_stop; }
                    set { m_stop = value; }
                }

                private uint m_start;
                private uint m_stop;
            }

            /// <summary>
            /// a list of allowable ascii ranges
            /// </summary>
            public List<Range> Ranges;

            /// <summary>
            /// constructor
            /// </summary>
            public TypeAscii()
            {
                // initialize ranges list
                Ranges = new List<Range>();
            }

            /// <summary>
            /// clone implementation for this class - create a real clone
            /// </summary>
            /// <returns>a clone</returns>
            public sealed override object Clone()
            {
                TypeAscii cloned_type = new TypeAscii();

                // Clone throws if Id is null.
                cloned_type.Id = Id.Clone() as string;

                // copy the ranges
                foreach (Range this_range in Ranges)
                {
                    cloned_type.Ranges.Add(this_range.Clone() as Range);
                }

                return cloned_type;
            }

            /// <summary>
            /// an object is only equal to this one if it is of the same class and each data field contains the same value.
            /// </summary>
            /// <param name="obj">the object to compare with</param>
            /// <returns>true if objects are equal, false else</returns>
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
            public sealed override bool Equals(Type obj)
            {
                return Equals(obj as TypeAscii);
            }

            /// <summary>
            /// an object is only equal to this one if it is of the same class and each data field contains the same value.
            /// </summary>
            /// <param name="obj">the object to compare with</param>
            /// <returns>true if objects are equal, false else</returns>
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
            public bool Equals(TypeAscii obj)
            {
                // quick exit test
                if (Object.ReferenceEquals(obj, null))
                {
                    return false;
                }

                if (Id != obj.Id)
                    return false;
                if (!IsEqual(Ranges, obj.Ranges))
                    return false;

                return true;
            }

            /// <summary>
            /// get a hash code for this object
            /// </summary>
            /// <returns>this object's hash code</returns>
            public sealed override int GetHashCode()
            {
                int hash_code = 0;

                if (!Object.ReferenceEquals(Ranges, null))
                {
                    // The list contributes its reference hash rather than its contents.
                    hash_code ^= Ranges.GetHashCode();
                }

                return hash_code;
            }

            /// <summary>
            /// indicates whether the specified value is allowed by the ranges set or not
            /// </summary>
            /// <param name="value">the character to check for</param>
            /// <returns>true if allowed, false else</returns>
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
            public bool IsValid([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U2)] char value)
            {
                foreach (Range this_range in Ranges)
                {
                    // The char is widened to its UTF-16 code unit. An empty range list rejects
                    // every character.
                    if (this_range.Contains((uint)value))
                    {
                        return true;
                    }
                }

                return false;
            }
        }

        /// <summary>
        /// represents a string
        /// </summary>
        public sealed class TypeString : Type, IEquatable<TypeString>
        {
            /// <summary>
            /// constructor
            /// </summary>
            public TypeString()
            {
                // The default string type allows a maximum length of 1 and an empty AllowedAscii.
                m_max_length = 1;
                m_allowed_ascii = "";
            }

            /// <summary>
            /// clone implementation for this class - create a real clone
            /// </summary>
            /// <returns>a clone</returns>
            public sealed override object Clone()
            {
                TypeString cloned_type = new TypeString();

                cloned_type.Id = Id.Clone() as string;
                cloned_type.m_max_length = m_max_length;
                cloned_type.m_allowed_ascii = m_allowed_ascii.Clone() as string;

                return cloned_type;
            }

            /// <summary>
            /// an object is only equal to this one if it is of the same class and each data field contains the same value.
            /// </summary>
            /// <param name="obj">the object to compare with</param>
            /// <returns>true if objects are equal, false else</returns>
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
            public sealed override bool Equals(Type obj)
            {
                return Equals(obj as TypeString);
            }

            /// <summary>
            /// an object is only equal to this one if it is of the same class and each data field contains the same value.
            /// </summary>
            /// <param name="obj">the object to compare with</param>
            /// <returns>true if objects are equal, false else</returns>
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
            public bool Equals(TypeString obj)
            {
                // quick exit test
                if (Object.ReferenceEquals(obj, null))
                {
                    return false;
                }

                if (Id != obj.Id)
                    return false;
                if (m_max_length != obj.m_max_length)
                    return false;
                if (m_allowed_ascii != obj.m_allowed_ascii)
                    return false;

                return true;
            }

            /// <summary>
            /// get a hash code for this object
            /// </summary>
            /// <returns>this object's hash code</returns>
            public sealed override int GetHashCode()
            {
                int hash_code = 0;

                hash_code ^= m_max_length.GetHashCode();

                if (!Object.ReferenceEquals(m_allowed_ascii, null))
                {
                    hash_code ^= m_allowed_ascii.GetHashCode();
                }

                return hash_code;
            }

            /// <summary>
            /// maximum length of string
            /// </summary>
            public uint MaxLength
            {
                get { return m_max_length; }
                set { m_max_length = value; }
            }

            /// <summary>
            /// all allowed Ascii characters
            /// </summary>
            public string AllowedAscii
            {
                get { return m_allowed_ascii; }
                set { m_allowed_ascii = value; }
            }

            private uint m_max_length;
            private string m_allowed_ascii;
        }

        /// <summary>
        /// represents an array
        /// </summary>
        public sealed class TypeArray : Type, IEquatable<TypeArray>
        {
            /// <summary>
            /// constructor
            /// </summary>
            public TypeArray()
            {
                // The default array length is 1.
                m_length = 1;
            }

            /// <summary>
            /// clone implementation for this class - create a real clone
            /// </summary>
            /// <returns>a clone</returns>
            public sealed override object Clone()
            {
                TypeArray cloned_type = new TypeArray();

                cloned_type.Id = Id.Clone() as string;
                cloned_type.m_length = m_length;

                return cloned_type;
            }

            /// <summary>
            /// an object is only equal to this one if it is of the same class and each data field contains the same value.
            /// </summary>
            /// <param name="obj">the object to compare with</param>
            /// <returns>true if objects are equal, false else</returns>
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
            public sealed override bool Equals(Type obj)
            {
                return Equals(obj as TypeArray);
            }

            /// <summary>
            /// an object is only equal to this one if it is of the same class and each data field contains the same value.
            /// </summary>
            /// <param name="obj">the object to compare with</param>
            /// <returns>true if objects are equal, false else</returns>
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
            public bool Equals(TypeArray obj)
            {
                // quick exit test
                if (Object.ReferenceEquals(obj, null))
                {
                    return false;
                }

                if (Id != obj.Id)
                    return false;
                if (m_length != obj.m_length)
                    return false;

                return true;
            }

            /// <summary>
            /// get a hash code for this object
            /// </summary>
            /// <returns>this object's hash code</returns>
            public sealed override int GetHashCode()
            {
                int hash_code = 0;

                hash_code ^= m_length.GetHashCode();

                return hash_code;
            }

            /// <summary>
            /// number of elements
            /// </summary>
            public uint Length
            {
                get { return m_length; }
                set { m_length = value; }
            }

            private uint m_length;
        }

        /// <summary>
        /// describes a value.
        /// </summary>
        public sealed class Value : ICloneable, IEquatable<Value>
        {
            /// <summary>
            /// describes a value's source
            /// </summary>
            public sealed class Source : ICloneable, IEquatable<Source>
            {
                /// <summary>
                /// constructor - mainly initializes internal variables
                /// </summary>
                public Source()
                {
                    m_register_id = "";
                    m_start_byte = 0;
                    m_stop_byte = 0;
                    m_start_bit = 0;
                    // The default source covers bits 0..7 of byte 0, i.e. a whole single byte.
                    m_stop_bit = 7;
                }

                /// <summary>
                /// clone implementation for this class - create a real clone
                /// </summary>
                /// <returns>a clone</returns>
                public object Clone()
                {
                    Source cloned_type = new Source();

                    // Clone throws if Reg is null.
                    cloned_type.m_register_id = m_register_id.Clone() as string;
                    cloned_type.m_start_byte = m_start_byte;
                    cloned_type.m_stop_byte = m_stop_byte;
                    cloned_type.m_start_bit = m_start_bit;
                    cloned_type.m_stop_bit = m_stop_bit;

                    return cloned_type;
                }

                /// <summary>
                /// an object is only equal to this one if it is of the same class and each data field contains the same value.
                /// </summary>
                /// <param name="obj">the object to compare with</param>
                /// <returns>true if objects are equal, false else</returns>
                [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
                public override bool Equals(object obj)
                {
                    return Equals(obj as Source);
                }

                /// <summary>
                /// an object is only equal to this one if it is of the same class and each data field contains the same value.
                /// </summary>
                /// <param name="obj">the object to compare with</param>
                /// <returns>true if objects are equal, false else</returns>
                [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
                public bool Equals(Source obj)
                {
                    // quick exit test
                    if (Object.ReferenceEquals(obj, null))
                    {
                        return false;
                    }

                    if (m_register_id != obj.m_register_id)
                        return false;
                    if (m_start_byte != obj.m_start_byte)
                        return false;
                    if (m_stop_byte != obj.m_stop_byte)
                        return false;
                    if (m_start_bit != obj.m_start_bit)
                        return false;
                    if (m_stop_bit != obj.m_stop_bit)
                        return false;

                    return true;
                }

                /// <summary>
                /// get a hash code for this object
                /// </summary>
                /// <returns>this object's hash code</returns>
                public override int GetHashCode()
                {
                    int hash_code = 0;

                    hash_code ^= m_start_byte.GetHashCode();
                    hash_code ^= m_stop_byte.GetHashCode();
                    hash_code ^= m_start_bit.GetHashCode();
                    hash_code ^= m_stop_bit.GetHashCode();

                    if (!Object.ReferenceEquals(m_register_id, null))
                    {
                        hash_code ^= m_register_id.GetHashCode();
                    }

                    return hash_code;
                }

                /// <summary>
                /// the register that defines the read source
                /// </summary>
                public string Reg
                {
                    get { return m_register_id; }
                    set { m_register_id = value; }
                }

                /// <summary>
                /// first byte of read register that is used for defining a value
                /// </summary>
                public uint StartByte
                {
                    get { return m_start_byte; }
                    set { m_start_byte = value; }
                }

                /// <summary>
                /// last byte of read register that is used for defining a value
                /// </summary>
                public uint StopByte
                {
                    get { return m_stop_byte; }
                    set { m_stop_byte = value; }
                }

                /// <summary>
                /// first bit of start byte, used for defining a value
                /// </summary>
                public uint StartBit
                {
                    get { return m_start_bit; }
                    set { m_start_bit = value; }
                }

                /// <summary>
                /// last bit of stop byte, used for defining a value
                /// </summary>
                public uint StopBit
                {
                    get { return m_stop_bit; }
                    set { m_stop_bit = value; }
                }

                private string m_register_id;
                private uint m_start_byte;
                private uint m_stop_byte;
                private uint m_start_bit;
                private uint m_stop_bit;
            }

            /// <summary>
            /// Defines the direction of a value.
            /// </summary>
            public enum Direction
            {
                READ_WRITE,	// value describes a read/write value
                READ_ONLY,	// value describes a read only value
                WRITE_ONLY	// value describes a write-only value
            }

            /// <summary>
            /// constructor - mainly initializes internal variables
            /// </summary>
            public Value()
            {
                m_value_id = "";
                m_name = "";
                m_value_direction = Direction.READ_WRITE;
                m_source_values = new List<Source>();
                m_value_type_id = "";
                m_value_bit_offset = 0;
                // The default element width is 8, which together with the default source makes one
                // unsigned byte.
                m_element_width = 8;
                m_bcd = false;
                m_signed_value = false;
                m_unit = "";
            }

            /// <summary>
            /// clone implementation for this class - create a real clone
            /// </summary>
            /// <returns>a clone</returns>
            public object Clone()
            {
                Value cloned_type = new Value();

                cloned_type.m_value_id = m_value_id.Clone() as string;
                cloned_type.m_name = m_name.Clone() as string;
                cloned_type.m_value_direction = m_value_direction;
                // Each source is cloned, so a clone shares no source objects with the original.
                foreach (Source this_source in m_source_values)
                {
                    cloned_type.m_source_values.Add(this_source.Clone() as Source);
                }

                cloned_type.m_value_type_id = m_value_type_id.Clone() as string;
                cloned_type.m_value_bit_offset = m_value_bit_offset;
                cloned_type.m_element_width = m_element_width;
                cloned_type.m_bcd = m_bcd;
                cloned_type.m_signed_value = m_signed_value;
                cloned_type.m_unit = m_unit.Clone() as string;

                return cloned_type;
            }

            /// <summary>
            /// an object is only equal to this one if it is of the same class and each data field contains the same value.
            /// </summary>
            /// <param name="obj">the object to compare with</param>
            /// <returns>true if objects are equal, false else</returns>
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
            public sealed override bool Equals(object obj)
            {
                return Equals(obj as Value);
            }

            /// <summary>
            /// an object is only equal to this one if it is of the same class and each data field contains the same value.
            /// </summary>
            /// <param name="obj">the object to compare with</param>
            /// <returns>true if objects are equal, false else</returns>
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
            public bool Equals(Value obj)
            {
                // quick exit test
                if (Object.ReferenceEquals(obj, null))
                {
                    return false;
                }

                if (m_value_id != obj.m_value_id)
                    return false;
                if (m_name != obj.m_name)
                    return false;
                if (m_value_direction != obj.m_value_direction)
                    return false;
                if (m_value_type_id != obj.m_value_type_id)
                    return false;
                if (m_value_bit_offset != obj.m_value_bit_offset)
                    return false;
                if (m_element_width != obj.m_element_width)
                    return false;
                if (m_bcd != obj.m_bcd)
                    return false;
                if (m_signed_value != obj.m_signed_value)
                    return false;
                if (m_unit != obj.m_unit)
                    return false;
                // Sources are compared in order, so the same sources in a different order make
                // values unequal.
                if (!IsEqual(m_source_values, obj.m_source_values))
                    return false;

                return true;
            }

            /// <summary>
            /// get a hash code for this object
            /// </summary>
            /// <returns>this object's hash code</returns>
            public sealed override int GetHashCode()
            {
                int hash_code = 0;

                hash_code ^= m_value_direction.GetHashCode();
                hash_code ^= m_value_bit_offset.GetHashCode();
                hash_code ^= m_element_width.GetHashCode();
                hash_code ^= m_bcd.GetHashCode();
                hash_code ^= m_signed_value.GetHashCode();

                if (!Object.ReferenceEquals(m_value_id, null))
                {
                    hash_code ^= m_value_id.GetHashCode();
                }
                if (!Object.ReferenceEquals(m_name, null))
                {
                    hash_code ^= m_name.GetHashCode();
                }
                if (!Object.ReferenceEquals(m_source_values, null))
                {
                    // The source list contributes its reference hash, so equal values in different
                    // list instances usually hash differently; Update's duplicate check uses
                    // Equals and is not affected.
                    hash_code ^= m_source_values.GetHashCode();
                }
                if (!Object.ReferenceEquals(m_value_type_id, null))
                {
                    hash_code ^= m_value_type_id.GetHashCode();
                }
                if (!Object.ReferenceEquals(m_unit, null))
                {
                    hash_code ^= m_unit.GetHashCode();
                }

                return hash_code;
            }

            /// <summary>
            /// value ID
            /// </summary>
            public string Id
            {
                get { return m_value_id; }
                set { m_value_id = value; }
            }

            /// <summary>
            /// value name
            /// </summary>
            public string Name
            {
                get { return m_name; }
                set { m_name = value; }
            }

            /// <summary>
            /// value direction
            /// </summary>
            public Direction DirectionOfValue
            {
                get { return m_value_direction; }
                set { m_value_direction = value; }
            }

            /// <summary>
            /// value sources
            /// </summary>
            public List<Source> Sources
            {
                get { return m_source_values; }
                set { m_source_values = value; }
            }

            /// <summary>
            /// data type
            /// </summary>
            public string TypeName
            {
                get { return m_value_type_id; }
                set { m_value_type_id = value; }
            }

            /// <summary>
            /// value offset - shifted bits
            /// </summary>
            public int Offset
            {
                get { return m_value_bit_offset; }
                set { m_value_bit_offset = value; }
            }

            /// <summary>
            /// element width - define the width of one element
            /// </summary>
            public byte ElementWidth
            {
                get { return m_element_width; }
                set { m_element_width = value; }
            }

            /// <summary>
            /// if set value is handled in binary coded decimals
            /// </summary>
            public bool Bcd
            {
                get { return m_bcd; }
                set { m_bcd = value; }
            }

            /// <summary>
            /// if set the value handled as signed integer
            /// </summary>
            public bool SignedValue
            {
                get { return m_signed_value; }
                set { m_signed_value = value; }
            }

            /// <summary>
            /// unit of value
            /// </summary>
            public string Unit
            {
                get { return m_unit; }
                set { m_unit = value; }
            }

            private string m_value_id;
            private string m_name;
            private Direction m_value_direction;
            private List<Source> m_source_values;
            private string m_value_type_id;
            private int m_value_bit_offset;
            private byte m_element_width;
            private bool m_bcd;
            private bool m_signed_value;
            private string m_unit;
        }

        /// <summary>
        /// constructor - mainly initializes internal variables
        /// </summary>
        public IrdDevice()
        {
            m_comment = "";
            // ArrayList elements are untyped; equality compares them with each element's own
            // Equals.
            m_vendor_specific_information = new ArrayList();
            m_manufacturer = "";
            m_name = "";
            m_description = "";
            // A null UDID is allowed and counts as equal to another null UDID.
            m_smbus_udid = null;
            m_device_type = "";
            // Subaddress width defaults to 1, with big endian ordering.
            m_subaddress_width = 1;
            m_subaddress_byteordering = ByteOrdering.BIG_ENDIAN;
            m_auto_increment = false;
            m_i2c_bus_type = BusType.I2C;
            m_pec_support = false;
            m_busy_signaling = BusySignal.NONE;
            m_registers = new Dictionary<string, Register>();
            m_types = new Dictionary<string, Type>();
            m_values = new List<Value>();
            // The register index is filled only by Update; until then GetValuesByRegister returns
            // empty lists.
            m_values_by_register = new Dictionary<string, List<Value>>();
        }

        /// <summary>
        /// an object is only equal to this one if it is of the same class and each data field contains the same value.
        /// </summary>
        /// <param name="obj">the object to compare with</param>
        /// <returns>true if objects are equal, false else</returns>
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        public sealed override bool Equals(object obj)
        {
            return Equals(obj as IrdDevice);
        }

        /// <summary>
        /// an object is only equal to this one if it is of the same class and each data field contains the same value.
        /// </summary>
        /// <param name="obj">the object to compare with</param>
        /// <returns>true if objects are equal, false else</returns>
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        public bool Equals(IrdDevice obj)
        {
            // quick exit test
            if (Object.ReferenceEquals(obj, null))
            {
                return false;
            }
            // Same-reference shortcut; it also skips the element-wise comparisons of the
            // collections below.
            if (Object.ReferenceEquals(this, obj))
            {
                return true;
            }

            if (m_comment != obj.m_comment)
                return false;
            if (m_manufacturer != obj.m_manufacturer)
                return false;
            if (m_name != obj.m_name)
                return false;
            if (m_description != obj.m_description)
                return false;
            if (m_device_type != obj.m_device_type)
                return false;
            if (m_subaddress_width != obj.m_subaddress_width)
                return false;
            if (m_subaddress_byteordering != obj.m_subaddress_byteordering)
                return false;
            if (m_auto_increment != obj.m_auto_increment)
                return false;
            if (m_i2c_bus_type != obj.m_i2c_bus_type)
                return false;
            if (m_pec_support != obj.m_pec_support)
                return false;
            if (m_busy_signaling != obj.m_busy_signaling)
                return false;
            // The casts select the object overload of IsEqual, so a null UDID on both sides counts
            // as equal.
            if (!IsEqual((object)m_smbus_udid, (object)obj.m_smbus_udid))
                return false;
            if (!IsEqual(m_vendor_specific_information, obj.m_vendor_specific_information))
                return false;
            // Both dictionaries are passed as lists of pairs in enumeration order, so two devices
            // with the same registers inserted in a different order may compare unequal.
            if (!IsEqual<string, Register>(m_registers, obj.m_registers))
                return false;
            if (!IsEqual<string, Type>(m_types, obj.m_types))
                return false;
            // m_values_by_register is not compared because it is derived from Values by Update.
            if (!IsEqual(m_values, obj.m_values))
                return false;

            return true;
        }

        /// <summary>
        /// get a hash code for this object
        /// </summary>
        /// <returns>this object's hash code</returns>
        public sealed override int GetHashCode()
        {
            int hash_code = 0;

            // The collections contribute their reference hash, not a hash of their contents, so
            // equal devices holding distinct collection instances usually hash differently.
            hash_code ^= m_subaddress_width.GetHashCode();
            hash_code ^= m_subaddress_byteordering.GetHashCode();
            hash_code ^= m_auto_increment.GetHashCode();
            hash_code ^= m_i2c_bus_type.GetHashCode();
            hash_code ^= m_pec_support.GetHashCode();
            hash_code ^= m_busy_signaling.GetHashCode();

            if (!Object.ReferenceEquals(m_comment, null))
            {
                hash_code ^= m_comment.GetHashCode();
            }
            if (!Object.ReferenceEquals(m_vendor_specific_information, null))
            {
                hash_code ^= m_vendor_specific_information.GetHashCode();
            }
            if (!Object.ReferenceEquals(m_manufacturer, null))
            {
                hash_code ^= m_manufacturer.GetHashCode();
            }
            if (!Object.ReferenceEquals(m_name, null))
            {
                hash_code ^= m_name.GetHashCode();
            }
            if (!Object.ReferenceEquals(m_description, null))
            {
                hash_code ^= m_description.GetHashCode();
            }
            if (!Object.ReferenceEquals(m_device_type, null))
            {
                hash_code ^= m_device_type.GetHashCode();
            }
            if (!Object.ReferenceEquals(m_registers, null))
            {
                hash_code ^= m_registers.GetHashCode();
            }
            if (!Object.ReferenceEquals(m_types, null))
            {
                hash_code ^= m_types.GetHashCode();
            }
            if (!Object.ReferenceEquals(m_values, null))
            {
                hash_code ^= m_values.GetHashCode();
            }

            return hash_code;
        }

        /// <summary>
        /// clone implementation for this class - create a real clone
        /// </summary>
        /// <returns>the cloned object</returns>
        public object Clone()
        {
            IrdDevice cloned_device = (IrdDevice)MemberwiseClone();
            cloned_device.m_vendor_specific_information = new ArrayList(m_vendor_specific_information);
            cloned_device.m_smbus_udid = m_smbus_udid == null ? null : m_smbus_udid.Clone() as Udid;
            cloned_device.m_registers = new Dictionary<string, Register>();
            foreach (KeyValuePair<string, Register> this_register in m_registers)
                cloned_device.m_registers.Add(this_register.Key, this_register.Value.Clone() as Register);
            cloned_device.m_types = new Dictionary<string, Type>();
            foreach (KeyValuePair<string, Type> this_type in m_types)
                cloned_device.m_types.Add(this_type.Key, this_type.Value.Clone() as Type);
            cloned_device.m_values = m_values.ConvertAll(this_value => this_value.Clone() as Value);
            cloned_device.m_values_by_register = new Dictionary<string, List<Value>>();
            cloned_device.Update();
            return cloned_device;
        }

        /// <summary>
        /// This function must be called by the client whenever new data were added and prior its usage.
        /// </summary>
        public void Update()
        {
            // The index is rebuilt from scratch on every call, so it reflects only the current
            // Values list; it is never refreshed automatically, and lookups made after Values or a
            // value's Sources change but before this call see stale data.
            m_values_by_register.Clear();

            foreach (Value this_value in m_values)
            {
                foreach (Value.Source this_source in this_value.Sources)
                {
                    List<Value> value_list;
                    // A source whose Reg is null makes the dictionary lookup throw, so every
                    // source must name a register before Update is called.
                    if (m_values_by_register.ContainsKey(this_source.Reg) == true)
                    {
                        value_list = m_values_by_register[this_source.Reg];
                    }
                    else
                    {
                        value_list = new List<Value>();
                        m_values_by_register.Add(this_source.Reg, value_list);
                    }

                    // A value with several sources naming the same register is listed only once
                    // for that register. Contains relies on Value.Equals, so two distinct but
                    // field-equal values are also collapsed into one entry.
                    if (!value_list.Contains(this_value))
                    {
                        value_list.Add(this_value);
                    }
                }
            }
        }

        /// <summary>
        /// Retrieves register by subaddress (write).
        /// </summary>
        /// <param name="reg">the subaddress to search for</param>
        /// <returns>the register that was addressed with the subaddress or null</returns>
        public Register GetRegisterBySubAddrWrite(uint reg)
        {
            // The first register in dictionary enumeration order wins if several share the same
            // write subaddress; that order is not guaranteed, so duplicates give an unspecified
            // result.
            foreach (KeyValuePair<string, Register> this_pair in m_registers)
            {
                if ((this_pair.Value.SubAddrWriteAvailable == true) && (this_pair.Value.SubAddrWrite == reg))
                {
                    return this_pair.Value;
                }
            }

            return null;
        }

        /// <summary>
        /// Retrieves register by subaddress (read).
        /// </summary>
        /// <param name="reg">the subaddress to search for</param>
        /// <returns>the register that was addressed with the subaddress or null</returns>
        public Register GetRegisterBySubAddrRead(uint reg)
        {
            // The first register in dictionary enumeration order wins if several share the same
            // read subaddress; registers whose read subaddress is marked unavailable are ignored
            // even if the number matches.
            foreach (KeyValuePair<string, Register> this_pair in m_registers)
            {
                if ((this_pair.Value.SubAddrReadAvailable == true) && (this_pair.Value.SubAddrRead == reg))
                {
                    return this_pair.Value;
                }
            }

            return null;
        }

        /// <summary>
        /// Retrieves the quick command register.
        /// </summary>
        /// <returns>the quick command register (there is only one in each device) or null if not defined.</returns>
        public Register GetQuickCommandRegister()
        {
            Register this_register;

            // The lookup only succeeds when the device defines exactly one register; with more
            // registers null is returned even if one of them has the QUICK_CMD format.
            if (m_registers.Count == 1)
            {
                Dictionary<string, Register>.Enumerator enumerator = m_registers.GetEnumerator();
                enumerator.MoveNext();
                KeyValuePair<string, Register> this_pair = enumerator.Current;
                {
                    this_register = this_pair.Value;
                }

                // check format
                if (this_register.FormatOfRegister == Register.Format.QUICK_CMD)
                {
                    return this_register;
                }
            }

            return null;
        }

        /// <summary>
        /// Retrieves the send-receive-byte register.
        /// </summary>
        /// <returns>the send-receive-byte command register (there is only one in each device) or null if not defined.</returns>
        public Register GetSendReceiveByteRegister()
        {
            Register this_register;

            // As with the quick command lookup, a send-receive-byte register is only found when it
            // is the sole register of the device.
            if (m_registers.Count == 1)
            {
                Dictionary<string, Register>.Enumerator enumerator = m_registers.GetEnumerator();
                enumerator.MoveNext();
                KeyValuePair<string, Register> this_pair = enumerator.Current;
                {
                    this_register = this_pair.Value;
                }

                // check format
                if (this_register.FormatOfRegister == Register.Format.SEND_RECV_BYTE)
                {
                    return this_register;
                }
            }

            return null;
        }

        /// <summary>
        /// Retrieves all value information assoziated with register.
        /// </summary>
        /// <param name="reg">specified register</param>
        /// <returns>the list of value information assoziated with the register or an empty list if none found.</returns>
        public List<Value> GetValuesByRegister(string reg)
        {
            // The returned list is the live index entry, so a caller that modifies it changes what
            // later calls return until the next Update.
            if (m_values_by_register.ContainsKey(reg) == true)
            {
                return m_values_by_register[reg];
            }

            // A fresh empty list is returned when the register has no values, so modifying it has
            // no effect on the index.
            return new List<Value>();
        }

        /// <summary>
        /// Compares two lists for equality.
        /// </summary>
        /// <param name="obj1">first list</param>
        /// <param name="obj2">second list</param>
        /// <returns>true if lists are equal, false else</returns>
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        private static bool IsEqual<T>(List<T> obj1, List<T> obj2)
        {
            // Identical references, including both null, are equal without looking at the
            // elements.
            if (Object.ReferenceEquals(obj1, obj2) == true)
                return true;

            if (obj1 != null)
            {
                // Only obj1 is checked for null here; a null obj2 with a non-null obj1 throws
                // NullReferenceException. Elements are compared in order, so the same items in a
                // different order are unequal.
                if (obj1.Count != obj2.Count)
                    return false;

                for (int index = 0; index < obj1.Count; ++index)
                {
                    T this_element1 = obj1[index];
                    // A null element in obj1 throws here, because Equals is called on the element.
                    if (!this_element1.Equals(obj2[index]))
                        return false;
                }
            }
            else
            {
                if (obj2 != null)
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Compares two dictionaries for equality: the same keys with equal values.
        /// </summary>
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        private static bool IsEqual<TKey, TValue>(Dictionary<TKey, TValue> obj1, Dictionary<TKey, TValue> obj2)
        {
            if (Object.ReferenceEquals(obj1, obj2) == true)
                return true;
            if (obj1 == null || obj2 == null || obj1.Count != obj2.Count)
                return false;

            foreach (KeyValuePair<TKey, TValue> this_pair in obj1)
            {
                TValue value2;
                if (!obj2.TryGetValue(this_pair.Key, out value2) || !IsEqual((object)this_pair.Value, (object)value2))
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Compares two ArrayLists for equality.
        /// </summary>
        /// <param name="obj1">first ArryList</param>
        /// <param name="obj2">second ArrayList</param>
        /// <returns>true if ArrayLists are equal, false else</returns>
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        private static bool IsEqual(ArrayList obj1, ArrayList obj2)
        {
            if (Object.ReferenceEquals(obj1, obj2) == true)
                return true;

            if (obj1 != null)
            {
                // Only obj1 is checked for null here; a null obj2 with a non-null obj1 throws.
                // Elements are compared in order with object.Equals.
                if (obj1.Count != obj2.Count)
                    return false;

                for (int index = 0; index < obj1.Count; ++index)
                {
                    object this_element1 = obj1[index];
                    // A null element in obj1 throws here, because Equals is called on it directly.
                    if (!this_element1.Equals(obj2[index]))
                        return false;
                }
            }
            else
            {
                if (obj2 != null)
                    return false;
            }

            return true;
        }

        /// <summary>
        /// tests whether two things are the same or not
        /// </summary>
        /// <param name="obj1">first thing</param>
        /// <param name="obj2">second thing</param>
        /// <returns>true if things are equal, false else</returns>
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        private static bool IsEqual(object obj1, object obj2)
        {
            // Delegates to the virtual Equals of obj1, so the class of obj1 decides what counts as
            // equal.
            if (obj1 != null)
                return obj1.Equals(obj2);

            return obj2 == null;
        }

        /// comment for bus/device
        public string Comment
        {
            get { return m_comment; }
            set { m_comment = value; }
        }

        /// this ArrayList contains all i2c addresses used on the bus to address this device
        public ArrayList I2cAddresses
        {
            // The addresses are kept in the field named for vendor specific information; equality
            // compares them in order.
            get { return m_vendor_specific_information; }
            set { m_vendor_specific_information = value; }
        }

        /// device manufacturer name
        public string Manufacturer
        {
            get { return m_manufacturer; }
            set { m_manufacturer = value; }
        }

        /// device name
        public string Name
        {
            get { return m_name; }
            set { m_name = value; }
        }

        /// device description
        public string Description
        {
            get { return m_description; }
            set { m_description = value; }
        }

        /// device type
        public string DeviceType
        {
            get { return m_device_type; }
            set { m_device_type = value; }
        }

        /// subaddress width
        public uint SubAddrWidth
        {
            get { return m_subaddress_width; }
            set { m_subaddress_width = value; }
        }

        /// Defines the byte order of subaddresses with more than one byte.
        public ByteOrdering SubAddrByteOrdering
        {
            get { return m_subaddress_byteordering; }
            set { m_subaddress_byteordering = value; }
        }

        /// if set device is capable to do auto incremental access
        public bool AutoIncrement
        {
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
            get { return m_auto_increment; }
            [param: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
            set { m_auto_increment = value; }
        }

        /// which bus type is the device attached to.
        public BusType I2cBusType
        {
            get { return m_i2c_bus_type; }
            set { m_i2c_bus_type = value; }
        }

        /// Indicates whether the device supports PEC calculation on SMBus or not.
        public bool PecSupport
        {
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
            get { return m_pec_support; }
            [param: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
            set { m_pec_support = value; }
        }

        /// Defines how the device signals busy when an error occurs.
        public BusySignal BusySignalisation
        {
            get { return m_busy_signaling; }
            set { m_busy_signaling = value; }
        }

        /// The device's UDID (if SMBus supports this feature)
        public Udid SmBusUdid
        {
            get { return m_smbus_udid; }
            set { m_smbus_udid = value; }
        }

        /// A list of available registers the device supports.
        public Dictionary<string, Register> Registers
        {
            get { return m_registers; }
            set { m_registers = value; }
        }

        /// A list of defined types used for representation of values.
        public Dictionary<string, Type> Types
        {
            get { return m_types; }
            set { m_types = value; }
        }

        /// A list of Values
        public List<Value> Values
        {
            get { return m_values; }
            set { m_values = value; }
        }

        private string m_comment;
        private ArrayList m_vendor_specific_information;
        private string m_manufacturer;
        private string m_name;
        private string m_description;
        private string m_device_type;
        private uint m_subaddress_width;
        private ByteOrdering m_subaddress_byteordering;
        private bool m_auto_increment;
        private BusType m_i2c_bus_type;
        private bool m_pec_support;
        private BusySignal m_busy_signaling;
        private Udid m_smbus_udid;
        private Dictionary<string, Register> m_registers;
        private Dictionary<string, Type> m_types;
        private List<Value> m_values;
        private Dictionary<string, List<Value>> m_values_by_register;
    }
}
