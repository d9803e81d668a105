using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace brabevex.I2cApi.DotNet
{
    /// <summary>
    /// Generic base class of a message send to the I2C bus or received from the I2C bus.
    /// </summary>
    public abstract partial class IrdMasterMessage
    {
        #region Members

        /// <summary>
        /// Data buffer for each IrdDevice.Value.
        /// </summary>
        protected object[] m_data;

        /// <summary>
        /// Associated value group.
        /// </summary>
        private readonly IrdMaster.ValueGroup m_value_group;

        /// <summary>
        /// Associated I2C address.
        /// </summary>
        private readonly I2cAddress m_i2c_addr;

        /// <summary>
        /// Flag to check the range of each data field. The range is only checked at data assign, not at reading.
        /// </summary>
        private readonly bool m_check_range;

        #endregion

        #region Construction

        /// <summary>
        /// Default constructor.
        /// </summary>
        /// <param name="i2c_addr">I2C address assigned to this message.</param>
        /// <param name="value_group">ValueGroup assigned to this message.</param>
        /// <param name="check_range">Flag to check range of assigned data fields.</param>
        protected IrdMasterMessage(I2cAddress i2c_addr, IrdMaster.ValueGroup value_group, bool  check_range)
        {
            m_value_group = value_group;
            m_i2c_addr = i2c_addr;
            m_check_range = check_range;

            // There is one slot per value in the group, in the same order, and each index
            // addresses both arrays. A null slot means no data has been set.
            m_data = new object[m_value_group.Count];
            for (int  i = 0; i < m_value_group.Count; i++)
            {
                // This only makes explicit that new object arrays start out as null.
                m_data[i] = null;
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// Returns the assigned ValueGroup.
        /// </summary>
        public IrdMaster.ValueGroup ValueGroup
        {
            get
            {
                return m_value_group;
            }
        }

        /// <summary>
        /// Returns the assigned I2C address.
        /// </summary>
        public I2cAddress Address
        {
            get
            {
                return m_i2c_addr;
            }
        }

        /// <summary>
        /// Returns available number of data fields.
        /// </summary>
        public int DataCount
        {
            get
            {
                return m_data.Length;
            }
        }

        /// <summary>
        /// Returns the type of data field.
        /// </summary>
        /// <param name="index">Index of corresponding data field.</param>
        /// <returns>The type of data field.</returns>
        public IrdDevice.Type get_Type(int index)
        {
            // An index out of range fails in the value group's indexer, not here.
            return m_value_group[index].Type;
        }


        /// <summary>
        /// Set data to a ValueGroup with type Ascii using the index of the Id.
        /// </summary>
        /// <param name="id">Identifier of the ValueGroup.</param>
        /// <param name="data">Data to assign.</param>
        /// <exception cref="ExceptionIrdMaster">Thrown if the ValueGroup data is not of type unsigned char or character out of range.</exception>
        public void set_DataAsAscii(string id, char data)
        {
            set_DataAsAscii(FindValueIndexById(id), data);
        }

        /// <summary>
        /// Set data to a ValueGroup with type Ascii using the index of the ValueGroup.
        /// </summary>
        /// <param name="index">Index of the ValueGroup.</param>
        /// <param name="data">Data to assign.</param>
        /// <exception cref="ExceptionIrdMaster">Thrown if the index is invalid, the ValueGroup data is not of type unsigned char or character out of range.</exception>
        public void set_DataAsAscii(int index, char data)
        {
            // This constant only names the true value that m_check_range is compared against.
            const bool CHECK_RANGE = true;

            CheckDirection(index);

            IrdDevice.TypeAscii type = get_Type(index) as IrdDevice.TypeAscii;
            if (type == null)
            {
                throw new ExceptionIrdMaster("This value is not of type ASCII.");
            }

            // The range check is skipped entirely when range checking is off, which is the case
            // for received messages. The type check above still applies either way.
            if (m_check_range == CHECK_RANGE && !type.IsValid(data))
            {
                throw new ExceptionIrdMaster("This specified character is not valid.");
            }

            // Stored as a boxed char, as get_DataAsAscii reads it.
            m_data[index] = data;
        }

        /// <summary>
        /// Returns the data as char using the index of the Id.
        /// </summary>
        /// <param name="id">Identifier of the ValueGroup.</param>
        /// <exception cref="ExceptionIrdMaster">Thrown if the ValueGroup data is not of type unsigned char or no data is available.</exception>
        public char get_DataAsAscii(string id)
        {
            return get_DataAsAscii(FindValueIndexById(id));
        }

        /// <summary>
        /// Returns the data as char using the index of the ValueGroup.
        /// </summary>
        /// <param name="index">Index of the ValueGroup.</param>
        /// <exception cref="ExceptionIrdMaster">Thrown if the index is invalid or ValueGroup data is not of type ASCII or no data is available.</exception>
        public char get_DataAsAscii(int index)
        {
            CheckDirection(index);

            if (m_data[index] == null)
            {
                throw new ExceptionIrdMaster("No data available.");
            }

            if ((get_Type(index) as IrdDevice.TypeAscii) == null)
            {
                throw new ExceptionIrdMaster("This value is not of type ASCII.");
            }

            return (char)m_data[index];
        }

        /// <summary>
        /// Set data to a ValueGroup with type String using the index of the Id.
        /// </summary>
        /// <param name="id">Identifier of the ValueGroup.</param>
        /// <param name="data">Data to assign.</param>
        /// <exception cref="ExceptionIrdMaster">Thrown if the ValueGroup data is not of type unsigned char or character out of range.</exception>
        public void set_DataAsString(string id, string  data)
        {
            set_DataAsString(FindValueIndexById(id), data);
        }

        /// <summary>
        /// Set data to a ValueGroup with type String using the index of the ValueGroup.
        /// </summary>
        /// <param name="index">Index of the ValueGroup.</param>
        /// <param name="data">Data to assign.</param>
        /// <exception cref="ExceptionIrdMaster">Thrown if the index is invalid, the ValueGroup data is not of type unsigned char or character out of range.</exception>
        public void set_DataAsString(int index, string data)
        {
            const bool CHECK_RANGE = true;

            CheckDirection(index);

            IrdDevice.TypeString typeString = get_Type(index) as IrdDevice.TypeString;
            if (typeString == null)
            {
                throw new ExceptionIrdMaster("This value is not of type string.");
            }

            // The length check comes before the per-character check, so an overlong string is
            // rejected without scanning it. A null string throws NullReferenceException here when
            // range checking is on; when it is off, null is stored and later reads report no data.
            if (m_check_range == CHECK_RANGE)
            {
                if (data.Length > typeString.MaxLength)
                {
                    throw new ExceptionIrdMaster("This specified string is to long.");
                }

                // The allowed characters of a string field come from the value's TypeAscii, not
                // from the TypeString itself.
                IrdDevice.TypeAscii typeAscii = m_value_group[index].TypeAscii;
                for (int i = 0; i < data.Length; i++)
                {
                    char c = data[i];
                    if (!typeAscii.IsValid(c))
                    {
                        throw new ExceptionIrdMaster("This specified string contains an invalid character.");
                    }
                }
            }

            m_data[index] = data;
        }

        /// <summary>
        /// Returns the data as string using the index of the Id.
        /// </summary>
        /// <param name="id">Identifier of the ValueGroup.</param>
        /// <exception cref="ExceptionIrdMaster">Thrown if the ValueGroup data is not of type string or no data is available.</exception>
        public string get_DataAsString(string id)
        {
            return get_DataAsString(FindValueIndexById(id));
        }

        /// <summary>
        /// Returns the data as string using the index of the ValueGroup Index.
        /// </summary>
        /// <param name="index">Index of the ValueGroup.</param>
        /// <exception cref="ExceptionIrdMaster">Thrown if the index is invalid or ValueGroup data is not of type string or no data is available.</exception>
        public string get_DataAsString(int index)
        {
            CheckDirection(index);

            // The null check runs before the type check, so an unset field reports "No data
            // available." even when its type is wrong.
            if (m_data[index] == null)
            {
                throw new ExceptionIrdMaster("No data available.");
            }

            // Only the declared type is checked. If the slot holds an object of another kind, the
            // "as" cast returns null instead of throwing.
            if ((get_Type(index) as IrdDevice.TypeString) == null)
            {
                throw new ExceptionIrdMaster("This value is not of type string.");
            }

            return m_data[index] as string;
        }

        /// <summary>
        /// Set data to a ValueGroup with type Array using the index of the Id.
        /// </summary>
        /// <param name="id">Identifier of the ValueGroup.</param>
        /// <param name="data">Data to assign.</param>
        /// <exception cref="ExceptionIrdMaster">Thrown if the ValueGroup data is not of type array or the array is too long.</exception>
        public void set_DataAsArray(string id, List<byte> data)
        {
            set_DataAsArray(FindValueIndexById(id), data);
        }

        /// <summary>
        /// Set data to a ValueGroup with type Array using the index of the ValueGroup.
        /// </summary>
        /// <param name="index">Index of the ValueGroup.</param>
        /// <param name="data">Data to assign.</param>
        /// <exception cref="ExceptionIrdMaster">Thrown if the index is invalid, the ValueGroup data is not of type array or the array is too long.</exception>
        public void set_DataAsArray(int index, List<byte> data)
        {
            const bool CHECK_RANGE = true;

            CheckDirection(index);

            IrdDevice.TypeArray type = get_Type(index) as IrdDevice.TypeArray;
            if (type == null)
            {
                throw new ExceptionIrdMaster("This value is not of type array.");
            }

            // With range checking on, a null list throws NullReferenceException here. The list is
            // stored by reference, so changes the caller makes to it afterwards show up in the
            // message.
            if (m_check_range == CHECK_RANGE && data.Count > type.Length)
            {
                throw new ExceptionIrdMaster("This specified array is to long.");
            }

            m_data[index] = data;
        }

        /// <summary>
        /// Returns the data as byte array using the index of the Id.
        /// </summary>
        /// <param name="id">Identifier of the ValueGroup.</param>
        /// <exception cref="ExceptionIrdMaster">Thrown if the ValueGroup data is not of type array or no data is available.</exception>
        public List<byte> get_DataAsArray(string id)
        {
            return get_DataAsArray(FindValueIndexById(id));
        }

        /// <summary>
        /// Returns the data as byte array using the index of the ValueGroup Index.
        /// </summary>
        /// <param name="index">Index of the ValueGroup.</param>
        /// <exception cref="ExceptionIrdMaster">Thrown if the index is invalid or ValueGroup data is not of type array or no data is available.</exception>
        public List<byte> get_DataAsArray(int index)
        {
            CheckDirection(index);

            if (m_data[index] == null)
            {
                throw new ExceptionIrdMaster("No data available.");
            }

            if ((get_Type(index) as IrdDevice.TypeArray) == null)
            {
                throw new ExceptionIrdMaster("This value is not of type array.");
            }

            // A list set through the setter is returned by reference, so it is not a copy.
            return m_data[index] as List<byte>;
        }


        /// <summary>
        /// Set data to a ValueGroup with type integer using the index of the Id.
        /// </summary>
        /// <param name="id">Identifier of the ValueGroup.</param>
        /// <param name="data">Data to assign.</param>
        /// <exception cref="ExceptionIrdMaster">Thrown if the index is invalid, the ValueGroup data is not of type unsigned int or character out of range.</exception>
        public void set_DataAsUInt(string id, uint data)
        {
            set_DataAsUInt(FindValueIndexById(id), data);
        }

        /// <summary>
        /// Set data to a ValueGroup with type integer using the index of the ValueGroup.
        /// </summary>
        /// <param name="index">Index of the ValueGroup.</param>
        /// <param name="data">Data to assign.</param>
        /// <exception cref="ExceptionIrdMaster">Thrown if the index is invalid, the ValueGroup data is not of type unsigned int or character out of range.</exception>
        public void set_DataAsUInt(int index, uint data)
        {
            const bool CHECK_RANGE = true;

            CheckDirection(index);

            IrdDevice.TypeInt type = get_Type(index) as IrdDevice.TypeInt;
            if (type == null)
            {
                throw new ExceptionIrdMaster("This value is not of type integer.");
            }

            // CHECK_RANGE is true, so this compares SignedValue against true and rejects signed
            // fields. Those must be written through the int indexer instead.
            if (type.SignedValue == CHECK_RANGE)
            {
                throw new ExceptionIrdMaster("This value is a signed value.");
            }

            if (m_check_range == CHECK_RANGE)
            {
                // Both limits are inclusive.
                if (data < type.StartRangeU || data > type.StopRangeU)
                {
                    throw new ExceptionIrdMaster("This specified value is out of range.");
                }
            }

            m_data[index] = data;
        }

        /// <summary>
        /// Returns the data as unsigned integer using the identifier of the ValueGroup.
        /// </summary>
        /// <param name="id">Identifier of the ValueGroup.</param>
        /// <exception cref="ExceptionIrdMaster">Thrown if the index is invalid or ValueGroup data is not of type unsigned int or no data is available.</exception>
        public uint get_DataAsUInt(string id)
        {
            return get_DataAsUInt(FindValueIndexById(id));
        }

        /// <summary>
        /// Returns the data as unsigned integer using the index of the ValueGroup.
        /// </summary>
        /// <param name="index">Index of the ValueGroup.</param>
        /// <exception cref="ExceptionIrdMaster">Thrown if the index is invalid or ValueGroup data is not of type unsigned int or no data is available.</exception>
        public uint get_DataAsUInt(int index)
        {
            CheckDirection(index);

            if (m_data[index] == null)
            {
                throw new ExceptionIrdMaster("No data available.");
            }

            IrdDevice.TypeInt type = get_Type(index) as IrdDevice.TypeInt;
            if (type == null)
            {
                throw new ExceptionIrdMaster("This value is not of type integer.");
            }

            if (type.SignedValue)
            {
                throw new ExceptionIrdMaster("This value is a signed value.");
            }

            return (uint)m_data[index];
        }


        /// <summary>
        /// Sets or returns data of a ValueGroup with type signed integer using the identifier of the ValueGroup.
        /// </summary>
        /// <param name="id">Identifier of the ValueGroup.</param>
        /// <exception cref="ExceptionIrdMaster">Thrown if the index is invalid, the ValueGroup data is not of type signed int or value out of range.</exception>
        [IndexerName("DataAsInt")]
        public int this[string id]
        {
            set
            {
                this[FindValueIndexById(id)] = value;
            }

            get
            {
                return this[FindValueIndexById(id)];
            }
        }

        /// <summary>
        /// Sets or returns data of a ValueGroup with type signed integer using the index of the ValueGroup.
        /// </summary>
        /// <param name="index">Index of the ValueGroup.</param>
        /// <exception cref="ExceptionIrdMaster">Thrown if the index is invalid, the ValueGroup data is not of type signed int or value out of range.</exception>
        [IndexerName("DataAsInt")]
        public int this[int index]
        {
            set
            {
                const bool CHECK_RANGE = true;

                CheckDirection(index);

                IrdDevice.TypeInt type = get_Type(index) as IrdDevice.TypeInt;
                if (type == null)
                {
                    throw new ExceptionIrdMaster("This value is not of type integer.");
                }

                // The mirror of the unsigned setter. Unsigned fields are rejected here, so each
                // integer field has exactly one permitted setter.
                if (type.SignedValue != CHECK_RANGE)
                {
                    throw new ExceptionIrdMaster("This value is an unsigned value.");
                }

                if (m_check_range == CHECK_RANGE)
                {
                    // Both limits are inclusive and compared as int.
                    if (value < type.StartRangeS || value > type.StopRangeS)
                    {
                        throw new ExceptionIrdMaster("This specified value is out of range.");
                    }
                }

                // Stored as uint so that signed and unsigned integers share one boxed
                // representation and the getter can unbox either one. The conversion keeps the bit
                // pattern, so -1 is stored as 4294967295.
                m_data[index] = (uint)value;
            }

            get
            {
                // For outgoing messages, CheckDirection also runs on reads, so reading a read-only
                // value that is not a process call throws.
                CheckDirection(index);

                if (m_data[index] == null)
                {
                    throw new ExceptionIrdMaster("No data available.");
                }

                if ((get_Type(index) as IrdDevice.TypeInt) == null)
                {
                    throw new ExceptionIrdMaster("This value is not of type integer.");
                }

                // Signed values are stored as uint (see the setter), so the cast back to int is
                // unchecked to restore negative numbers, e.g. a stored 0xFFFFFFFF reads back as
                // -1. Unboxing only works because the object holds exactly a uint. A value of any
                // other boxed type, such as a char or a string, throws InvalidCastException here.
                return unchecked((int)(uint)m_data[index]);
            }
        }

        #endregion

        #region Private Methods
        /// <summary>
        /// Checking direction of single IrdMaster.Value. Need to be implemented in derived class for certain purposes.
        /// </summary>
        /// <param name="index">Index of corresponding data field.</param>
        /// <exception cref="ExceptionIrdMaster">Thrown if index is invalid or operation is not permitted.</exception>
        protected abstract void CheckDirection(int index);

        /// <summary>
        /// Find corresponding index of ValueGroup using its unique identifier.
        /// </summary>
        /// <param name="id">Identifier of corresponding ValueGroup.</param>
        /// <returns>Index of ValueGroup.</returns>
        /// <exception cref="ExceptionIrdMaster">Thrown if no ValueGroup is available using the unique identifier.</exception>
        private int FindValueIndexById(string id)
        {
            // The first matching Id wins, so with duplicate identifiers the later values can only
            // be reached by index. The comparison is ordinal and case-sensitive, and a null id
            // matches a value whose Id is null.
            for (int index = 0; index < m_value_group.Count; index++)
            {
                if (m_value_group[index].Id == id)
                {
                    return index;
                }
            }

            // An unknown id throws before any direction or type check runs.
            throw new ExceptionIrdMaster("There is no value using the specified identifier.");
        }

        #endregion
    }

    /// <summary>
    /// Implementation of a message send to the I2C bus.
    /// </summary>
    public sealed class IrdMasterMessageTx : IrdMasterMessage
    {
        /// <summary>
        /// Default constructor. Associates the message with corresponding ValueGroup and the corresponding I2C address.
        /// </summary>
        /// <param name="i2c_addr">I2C address for this message.</param>
        /// <param name="value_group">ValueGroup for this message.</param>
        public IrdMasterMessageTx(I2cAddress i2c_addr, IrdMaster.ValueGroup value_group)
            : base(i2c_addr, value_group, true)
        {
        }

        /// <summary>
        /// Set all data fields to its default value.
        /// </summary>
        public void SetDefaultData()
        {
            // This constant only names the true value that SignedValue is compared against.
            const bool ONLY_POSITIVE_VALUES = true;
            for (int i = 0; i < ValueGroup.Count; i++)
            {
                IrdMaster.Value value = ValueGroup[i];
                // Read-only values are skipped and stay null. A Por value takes precedence over
                // every type-derived default. Types not handled below also stay null, so reading
                // them later fails with "No data available."
                if (value.Direction != IrdDevice.Value.Direction.READ_ONLY)
                {
                    if (value.Por != null)
                    {
                        // The Por value is assigned without the type, direction or range checks
                        // that the setters apply.
                        m_data[i] = value.Por;
                    }
                    else
                    {
                        IrdDevice.TypeInt typeInt = value.Type as IrdDevice.TypeInt;
                        if (typeInt != null)
                        {
                            // ONLY_POSITIVE_VALUES is true, so this branch is taken for signed
                            // types. It picks the lower end of the signed range as the default.
                            if (typeInt.SignedValue == ONLY_POSITIVE_VALUES)
                            {
                                // Stored as uint, as the indexer setter stores signed values.
                                m_data[i] = unchecked((uint)typeInt.StartRangeS);
                            }
                            else
                            {
                                m_data[i] = typeInt.StartRangeU;
                            }
                        }
                        else if (value.Type is IrdDevice.TypeArray)
                        {
                            // An empty list always satisfies the length limit.
                            m_data[i] = new List<byte>();
                        }
                        else
                        {
                            IrdDevice.TypeAscii typeAscii = value.Type as IrdDevice.TypeAscii;
                            if (typeAscii != null)
                            {
                                // The ASCII default is the first character of the first allowed
                                // range, stored as a char like set_DataAsAscii does. It requires
                                // Ranges to contain at least one entry.
                                m_data[i] = (char)typeAscii.Ranges[0].Start;
                            }
                            else if (value.Type is IrdDevice.TypeString)
                            {
                                // Defaults to an empty string. It is not checked against MaxLength
                                // or the allowed characters, but an empty string cannot break
                                // either rule.
                                m_data[i] = "";
                            }
                        }
                    }
                }
            }
        }

        #region Private Methods

        /// <summary>
        /// Checks writing access on each value.
        /// </summary>
        /// <param name="index">Index of corresponding ValueGroup.</param>
        protected sealed override void CheckDirection(int index)
        {
            // A read-only value may still be written when it is a process call. Every setter and
            // getter on an outgoing message passes through this check, so the exception also
            // applies to reads.
            if (ValueGroup[index].Direction == IrdDevice.Value.Direction.READ_ONLY && !ValueGroup[index].IsProcessCall)
            {
                throw new ExceptionIrdMaster("This value is read-only.");
            }
        }
        #endregion
    }

    /// <summary>
    /// Implementation of a message received from the I2C bus.
    /// </summary>
    public sealed class IrdMasterMessageRx : IrdMasterMessage
    {
        /// <summary>
        /// Default constructor. Associates the message with corresponding ValueGroup and the corresponding I2C address.
        /// </summary>
        /// <param name="i2c_addr">I2C address for this message.</param>
        /// <param name="value_group">ValueGroup for this message.</param>
        public IrdMasterMessageRx(I2cAddress i2c_addr, IrdMaster.ValueGroup value_group)
            : base(i2c_addr, value_group, false)
        {
        }

        #region Private methods

        /// <summary>
        /// Checks reading access on each value.
        /// </summary>
        /// <param name="index">Index of corresponding ValueGroup.</param>
        protected sealed override void CheckDirection(int index)
        {
            // Incoming messages reject only write-only values, and they construct the base with
            // range checking off. Data filled into a received message is therefore never
            // range-checked.
            if (ValueGroup[index].Direction == IrdDevice.Value.Direction.WRITE_ONLY)
            {
                throw new ExceptionIrdMaster("This value is write-only.");
            }
        }
        #endregion
    }
}
