namespace brabevex.I2cApi.DotNet
{
	using System;
	using System.Collections.Generic;
	using System.Diagnostics.CodeAnalysis;
	using System.Runtime;
	using System.Runtime.InteropServices;
	using System.Runtime.Serialization;
	using System.Security.Permissions;

	/// <summary>
	/// Instances are mutable. SetAddress, ++ and -- change the object itself, and so every
	/// reference to it, so callers that keep an address store a Clone.
	/// </summary>
	[Serializable]
	public sealed class I2cAddress : ICloneable, IEquatable<I2cAddress>, IComparable<I2cAddress>, ISerializable
	{
		#region static
		/// <summary>
		/// General Call I2C address
		/// </summary>
		public static readonly I2cAddress GENERAL_CALL = new I2cAddress(0x00, false);
		/// <summary>
		/// SMBus Host I2C address
		/// </summary>
		public static readonly I2cAddress SMBUS_HOST = new I2cAddress(0x08, false);
		/// <summary>
		/// SMBus Device Response I2C address
		/// </summary>
		public static readonly I2cAddress SMBUS_ALERT_RESPONSE = new I2cAddress(0x0C, false);
		/// <summary>
		/// SMBus Device Default I2C address
		/// </summary>
		public static readonly I2cAddress SMBUS_DEVICE_DEFAULT = new I2cAddress(0x61, false);

		/// <summary>
		/// PMBus Zone Read I2C address
		/// </summary>
		public static readonly I2cAddress PMBUS_ZONE_READ = new I2cAddress(0x50, false);
		/// <summary>
		/// PMBus Zone Write I2C address
		/// </summary>
		public static readonly I2cAddress PMBUS_ZONE_WRITE = new I2cAddress(0x6E, false);

		/// <summary>
		/// all possible 7 bit I2C addresses
		/// </summary>
		public static readonly I2cAddress[] ADDRESSES_7BIT;
		/// <summary>
		/// all possible 10 bit I2C addresses
		/// </summary>
		public static readonly I2cAddress[] ADDRESSES_10BIT;
		/// <summary>
		/// all possible 7 & 10 bit I2C addresses
		/// </summary>
		public static readonly I2cAddress[] ADDRESSES_ALL;
		#endregion

		#region members
		/// <summary>
		/// Set through SetAddress, this always passes IsValidI2cAddress for m_ten_bit_address. ++
		/// and -- also step only between valid values.
		/// </summary>
		private ushort m_address;
		private bool m_ten_bit_address;
		#endregion

		#region constructor/destructor
		// static constructor
		[SuppressMessage("Microsoft.Performance", "CA1810:InitializeReferenceTypeStaticFieldsInline")]
		static I2cAddress()
		{
			// The 7-bit loop ends when ++ wraps 0x7F over to 10-bit 0x000, and the 10-bit loop
			// ends when 0x3FF wraps back to 7-bit. This yields 120 seven-bit, 1024 ten-bit and
			// 1144 total addresses, in ascending CompareTo order.
			List<I2cAddress> list7bit = new List<I2cAddress>();
			I2cAddress addr7 = new I2cAddress(0x00, false);
			while(!addr7.IsTenBitAddress)
			{
				// ++ mutates addr7 itself, so each entry must be a copy or the list would hold one
				// object many times.
				list7bit.Add(addr7.Clone() as I2cAddress);
				++addr7;
			}
			ADDRESSES_7BIT = list7bit.ToArray();

			List<I2cAddress> list10bit = new List<I2cAddress>();
			I2cAddress addr10 = new I2cAddress(0x00, true);
			while(addr10.IsTenBitAddress == true)
			{
				list10bit.Add(addr10.Clone() as I2cAddress);
				++addr10;
			}
			ADDRESSES_10BIT = list10bit.ToArray();

			List<I2cAddress> all = new List<I2cAddress>(ADDRESSES_7BIT);
			all.AddRange(ADDRESSES_10BIT);
			ADDRESSES_ALL = all.ToArray();
		}

		#region ISerializable

		private I2cAddress(SerializationInfo info, StreamingContext context)
		{
			// Goes through SetAddress, so a stream with an out-of-range or reserved value throws
			// ExceptionI2cAddress instead of producing an invalid instance.
			SetAddress(info.GetUInt16("address"), info.GetBoolean("ten_bit_address"));
		}
		#endregion

		/// <summary>
		/// Initializes a new instance of the I2cAddress class to the specified value.
		/// </summary>
		/// <param name="address">address value, 7 bit: 0x000<=value<=0x07F, 10 bit: 0x000<=value<=0x3FF</param>
		/// <param name="ten_bit_address">true = 10-bit I2C address, false = 7 bit I2C address</param>
		public I2cAddress(ushort address, [MarshalAs(UnmanagedType.U1)] bool ten_bit_address)
		{
			// Throws ExceptionI2cAddress for the reserved 7-bit values 0x04–0x07 and 0x78–0x7B. It
			// also throws for values above 0x7F (7-bit) or 0x3FF (10-bit).
			SetAddress(address, ten_bit_address);
		}//I2cAddress(ushort address, bool ten_bit_address)

		/// <summary>
		/// Initializes a new instance of the I2cAddress class to the most common value.
		/// I2C address is set to PMBUS_ZONE_READ.
		/// </summary>
		public I2cAddress()
		{
			// Same value as PMBUS_ZONE_READ but a separate instance, so changing it leaves the
			// static field untouched.
			SetAddress(0x50, false);
		}//I2cAddress()
		#endregion

		#region commands
		/// <summary>
		/// Returns a copy of this instance
		/// </summary>
		/// <returns>copy of this class instance</returns>
		public Object Clone()
		{
			return new I2cAddress(m_address, m_ten_bit_address);
		}

		#region ISerializable Members
		/// <summary>
		/// Populates a SerializationInfo with the data needed to serialize the target object.
		/// </summary>
		/// <param name="info">The SerializationInfo to populate with data.</param>
		/// <param name="context">The destination for this serialization.</param>
		/// <exception cref="System.ArgumentNullException">he info parameter is a null reference.</exception>
		[SecurityPermission(SecurityAction.LinkDemand, Flags=SecurityPermissionFlag.SerializationFormatter)]
		public void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			// These key names must match the ones read in the deserialization constructor.
			info.AddValue("address", m_address);
			info.AddValue("ten_bit_address", m_ten_bit_address);
		}
		#endregion

		#region IEquatable Members
		/// <summary>
		/// Indicates whether this instance and a specified object are equal
		/// </summary>
		/// <param name="addr">object to compare</param>
		/// <returns>true if obj and this instance are the same type and represent the same value; otherwise false</returns>
		[return: MarshalAs(UnmanagedType.U1)]
		public bool Equals(I2cAddress addr)
		{
			return (this == addr);
		}//Equals

		/// <summary>
		/// Indicates whether this instance and a specified object are equal
		/// </summary>
		/// <param name="obj">object to compare</param>
		/// <returns>true if obj and this instance are the same type and represent the same value; otherwise false</returns>
		[SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
		[return: MarshalAs(UnmanagedType.U1)]
		public sealed override bool Equals(System.Object obj)
		{
			const bool EQUALS = true;
			I2cAddress addr = obj as I2cAddress;
			// A null, or an object of another type, is never equal.
			if(object.ReferenceEquals(addr, null) == EQUALS)
			{
				return false;
			}//if
			return (this == addr);
		}//Equals
		#endregion

		#region IComparable<I2cAddress> Members
		/// <summary>
		/// Compares this instance to a I2cAddress
		/// 
		/// 1. compares addresses and returns:
		///    this == addr  ->  0
		///    this >  addr  ->  1
		///    this <  addr  -> -1
		///    
		/// 2. compares 7 bit and 10 bit addresses and returns:
		///    this == addr  ->  0
		///    this >  addr  ->  1
		///    this <  addr  -> -1
		/// </summary>
		/// <param name="addr">object to compare</param>
		/// <returns>relationship between a instance and value</returns>
		public int CompareTo(I2cAddress addr)
		{
			const bool TRUE = true;
			// Every 7-bit address orders before every 10-bit one regardless of value, e.g. 7-bit
			// 0x7F < 10-bit 0x000. The relational operators use the same order.
			if(m_ten_bit_address == TRUE)
			{
				if(addr.m_ten_bit_address == false)
				{
					return 1;
				}//if
			}
			else
			{
				if(addr.m_ten_bit_address == TRUE)
				{
					return -1;
				}//if
			}//if
			ushort this_addr = m_address;
			ushort addr_addr = addr.m_address;
			if(this_addr == addr_addr)
			{
				return 0;
			}//if
			int result = 1;//this_addr > addr_addr
			// Equal values have already returned 0, so <= here means strictly less.
			if(this_addr <= addr_addr)
			{ result = -result; }//if
			return result;
		}//CompareTo
		#endregion

		/// <summary>
		/// Returns the hash code for this instance
		/// 
		/// returns the 7 bit base address value cast to an int
		/// </summary>
		/// <returns>returns the hash code for this instance</returns>
		public sealed override int GetHashCode()
		{
			// 7-bit addresses hash to 0x00–0x7F and 10-bit ones to 0x80–0x47F, e.g. 10-bit 0x005
			// hashes to 133. Two addresses share a hash only when they are equal.
			if(m_ten_bit_address == false)
			{
				return m_address;
			}//if
			const int OFFSET = 1 << 7;
			return m_address + OFFSET;
		}//GetHashCode

		/// <summary>
		/// Sets the address of the current instance
		/// </summary>
		/// <param name="address">address value</param>
		/// <param name="ten_bit_address">true=10 bit address, false=7 bit address</param>
		public void SetAddress(ushort address, [MarshalAs(UnmanagedType.U1)] bool ten_bit_address)
		{
			if(IsValidI2cAddress(address, ten_bit_address) == false)
			{
				throw new ExceptionI2cAddress(address, ten_bit_address);
			}//if
			m_address = address;
			m_ten_bit_address = ten_bit_address;
		}//SetAddress

		/// <summary>
		/// Gets the address
		/// </summary>
		public ushort Address
		{
			get { return m_address; }
		}

		/// <summary>
		/// Gets the property indicating if this instance of I2cAddress is a 10-bit I2C address
		/// </summary>
		public bool IsTenBitAddress
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get { return m_ten_bit_address; }
		}

		/// <summary>
		/// Throws an exception if this instance is not a valid SMBus address
		/// </summary>
		public void VerifySMBAddress()
		{
			const bool TRUE = true;
			// Reserved 7-bit values cannot occur here because SetAddress rejects them, so only the
			// 10-bit flag needs checking.
			if(IsTenBitAddress == TRUE)
			{
				throw new ExceptionSmbI2cAddress(); 
			}//if
		}//VerifySMBAddress

		/// <summary>
		/// Provides a string representing this instance
		/// </summary>
		/// <returns>a string representing this instance</returns>
		public sealed override string ToString()
		{
			if(m_ten_bit_address == false)
			{
				// Gives e.g. "0x50 (7 bit)" and "0x050 (10 bit)".
				return string.Format("0x{0:X2} (7 bit)", m_address);
			}
			return string.Format("0x{0:X3} (10 bit)", m_address);
		}//ToString
		#endregion

		#region static commands
		#region I2cAddressValid
		/// <summary>
		/// Determines if a address is a valid I2C address
		/// </summary>
		/// <param name="address">address value to evaluate</param>
		/// <param name="ten_bit_address">true=10 bit address, false=7 bit address</param>
		/// <returns>true if address is valid I2C address; otherwise false</returns>
		[return: MarshalAs(UnmanagedType.U1)]
		public static bool IsValidI2cAddress(ushort address, [MarshalAs(UnmanagedType.U1)] bool ten_bit_address)
		{
			if(ten_bit_address == false)
			{
				// These are the same excluded ranges that ++ and -- jump over. 0x00–0x03 and
				// 0x7C–0x7F are accepted.
				if((address >= 0x04) && (address <= 0x07))
				{
					return false;
				}//if
				if((address >= 0x78) && (address <= 0x7B))
				{
					return false;
				}//if

				if(address <= 0x7F)
				{
					return true;
				}//if
				return false;
			}//if
			else
			{
				// Every 10-bit value up to 0x3FF is accepted; none are excluded.
				if(address <= 0x3FF)
				{
					return true;
				}//if
				return false;
			}//if
		}//I2cAddressValid

		/// <summary>
		/// Determines if a address is a valid SMBus I2C address
		/// </summary>
		/// <param name="address">address value to evaluate</param>
		/// <param name="ten_bit_address">true=10 bit address, false=7 bit address</param>
		/// <returns>true if address is valid I2C address; otherwise false</returns>
		[return: MarshalAs(UnmanagedType.U1)]
		public static bool IsValidSmbAddress(ushort address, [MarshalAs(UnmanagedType.U1)] bool ten_bit_address)
		{
			// Same 7-bit rule as IsValidI2cAddress, but every 10-bit address is rejected.
			if(ten_bit_address == false)
			{
				if((address >= 0x04) && (address <= 0x07))
				{
					return false;
				}//if
				if((address >= 0x78) && (address <= 0x7B))
				{
					return false;
				}//if

				if(address <= 0x7F)
				{
					return true;
				}//if
				return false;
			}//if
			// ten bit addresses are not accepted
			return false;
		}//I2cAddressValidSMB
		#endregion
		#endregion

		#region operators
		#region >
		/// <summary>
		/// Operator overload
		/// </summary>
		/// <param name="addr1">address 1</param>
		/// <param name="addr2">address 2</param>
		/// <returns>RESULT</returns>
		[return: MarshalAs(UnmanagedType.U1)]
		public static bool operator >(I2cAddress addr1, I2cAddress addr2)
		{
			const bool TRUE = true;
			// Mixed widths are decided by width alone. Only equal widths compare by value, and the
			// other three operators follow the same rule.
			if(addr1.m_ten_bit_address == false && addr2.m_ten_bit_address == TRUE)
			{
				return false;
			}//if
			if(addr1.m_ten_bit_address == TRUE && addr2.m_ten_bit_address == false)
			{
				return true;
			}//if

			if(addr1.m_address > addr2.m_address)
			{
				return true;
			}//if
			return false;
		}//operator >
		#endregion

		#region >=
		/// <summary>
		/// Operator overload
		/// </summary>
		/// <param name="addr1">address 1</param>
		/// <param name="addr2">address 2</param>
		/// <returns>RESULT</returns>
		[return: MarshalAs(UnmanagedType.U1)]
		public static bool operator >=(I2cAddress addr1, I2cAddress addr2)
		{
			const bool TRUE = true;
			if(addr1.m_ten_bit_address == false && addr2.m_ten_bit_address == TRUE)
			{
				return false;
			}//if
			if(addr1.m_ten_bit_address == TRUE && addr2.m_ten_bit_address == false)
			{
				return true;
			}//if

			if(addr1.m_address >= addr2.m_address)
			{
				return true;
			}//if
			return false;
		}//operator >=
		#endregion

		#region <
		/// <summary>
		/// Operator overload
		/// </summary>
		/// <param name="addr1">address 1</param>
		/// <param name="addr2">address 2</param>
		/// <returns>RESULT</returns>
		[return: MarshalAs(UnmanagedType.U1)]
		public static bool operator <(I2cAddress addr1, I2cAddress addr2)
		{
			const bool TRUE = true;
			if(addr1.m_ten_bit_address == false && addr2.m_ten_bit_address == TRUE)
			{
				return true;
			}//if
			if(addr1.m_ten_bit_address == TRUE && addr2.m_ten_bit_address == false)
			{
				return false;
			}//if

			if(addr1.m_address < addr2.m_address)
			{
				return true;
			}//if
			return false;
		}//operator <
		#endregion

		#region <=
		/// <summary>
		/// Operator overload
		/// </summary>
		/// <param name="addr1">address 1</param>
		/// <param name="addr2">address 2</param>
		/// <returns>RESULT</returns>
		[return: MarshalAs(UnmanagedType.U1)]
		public static bool operator <=(I2cAddress addr1, I2cAddress addr2)
		{
			const bool TRUE = true;
			if(addr1.m_ten_bit_address == false && addr2.m_ten_bit_address == TRUE)
			{
				return true;
			}//if
			if(addr1.m_ten_bit_address == TRUE && addr2.m_ten_bit_address == false)
			{
				return false;
			}//if

			if(addr1.m_address <= addr2.m_address)
			{
				return true;
			}//if
			return false;
		}//operator <=
		#endregion

		#region ==
		/// <summary>
		/// Operator overload
		/// </summary>
		/// <param name="addr1">address 1</param>
		/// <param name="addr2">address 2</param>
		/// <returns>RESULT</returns>
		[SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
		[return: MarshalAs(UnmanagedType.U1)]
		public static bool operator ==(I2cAddress addr1, I2cAddress addr2)
		{
			// Two nulls are equal, and one null is unequal to anything. Null operands never throw
			// here.
			if(object.ReferenceEquals(addr1, null) == true && object.ReferenceEquals(addr2, null) == true)
			{
				return true;
			}//if
			if(object.ReferenceEquals(addr1, null) == false && object.ReferenceEquals(addr2, null) == false)
			{
				return (addr1.m_address == addr2.m_address) && (addr1.m_ten_bit_address == addr2.m_ten_bit_address);
			}//if
			return false;
		}//operator ==
		#endregion

		#region !=
		/// <summary>
		/// Operator overload
		/// </summary>
		/// <param name="addr1">address 1</param>
		/// <param name="addr2">address 2</param>
		/// <returns>RESULT</returns>
		[SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
		[return: MarshalAs(UnmanagedType.U1)]
		public static bool operator !=(I2cAddress addr1, I2cAddress addr2)
		{
			if(object.ReferenceEquals(addr1, null) == true && object.ReferenceEquals(addr2, null) == true)
			{
				return false;
			}//if
			if(object.ReferenceEquals(addr1, null) == false && object.ReferenceEquals(addr2, null) == false)
			{
				// Must stay the exact negation of operator ==.
				if(addr1.m_ten_bit_address != addr2.m_ten_bit_address)
				{
					return true;
				}//if
				return (addr1.m_address != addr2.m_address);
			}//if
			return true;
		}//operator !=
		#endregion

		#region ++ increment
		/// <summary>
		/// Operator overload
		/// </summary>
		/// <param name="addr">address</param>
		/// <returns>RESULT</returns>
		public static I2cAddress operator ++(I2cAddress addr)
		{
			// Mutates and returns the same object. The sequence runs 0x00–0x03, 0x08–0x77,
			// 0x7C–0x7F, then 10-bit 0x000–0x3FF, then back to 7-bit 0x00.
			if(addr.m_ten_bit_address == false)
			{
				switch(addr.m_address)
				{
					case 0x7F:
						addr.m_address = 0x000;
						addr.m_ten_bit_address = true;
						break;
					case 0x03:
						addr.m_address = 0x08;
						break;
					case 0x77:
						addr.m_address = 0x7C;
						break;
					default:
						addr.m_address++;
						break;
				}//switch
			}//if
			else
			{
				switch(addr.m_address)
				{
					case 0x3FF:
						addr.m_address = 0x000;
						addr.m_ten_bit_address = false;
						break;
					default:
						addr.m_address++;
						break;
				}//switch
			}//if
			return addr;
		}//operator ++
		#endregion

		#region -- decrement
		/// <summary>
		/// Operator overload
		/// </summary>
		/// <param name="addr">address</param>
		/// <returns>RESULT</returns>
		public static I2cAddress operator --(I2cAddress addr)
		{
			// Exact reverse of ++. 7-bit 0x00 wraps to 10-bit 0x3FF and 10-bit 0x000 to 7-bit
			// 0x7F, while 0x08 and 0x7C jump back over the reserved ranges.
			if(addr.m_ten_bit_address == false)
			{
				switch(addr.m_address)
				{
					case 0x000:
						addr.m_address = 0x3FF;
						addr.m_ten_bit_address = true;
						break;
					case 0x08:
						addr.m_address = 0x03;
						break;
					case 0x7C:
						addr.m_address = 0x77;
						break;
					default:
						addr.m_address--;
						break;
				}//switch
			}//if
			else
			{
				switch(addr.m_address)
				{
					case 0x000:
						addr.m_address = 0x7F;
						addr.m_ten_bit_address = false;
						break;
					default:
						addr.m_address--;
						break;
				}//switch
			}//if
			return addr;
		}//operator --
		#endregion
		#endregion
	}//class
}//namespace
