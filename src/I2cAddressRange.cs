namespace brabevex.I2cApi.DotNet
{
	using System;
	using System.Collections.Generic;
	using System.Diagnostics.CodeAnalysis;
	using System.Runtime;
	using System.Runtime.InteropServices;

	/// <summary>
	/// Inclusive range First..Last in I2cAddress order, where every 7-bit address precedes every
	/// 10-bit one. First is never above Last.
	/// </summary>
	public sealed class I2cAddressRange : ICloneable, IEquatable<I2cAddressRange>
    {
		#region members
        private I2cAddress m_first;
        private I2cAddress m_last;
		#endregion

		#region constructor/destructor
		/// <summary>
		/// Initializes a new instance of the I2cAddressRange class to the specified values.
		/// </summary>
		/// <param name="first">first I2C address of this I2CAddressRange</param>
		/// <param name="last">last I2C address of this I2CAddressRange</param>
		/// <exception cref="ExceptionI2cAddressRange">If the specified values don't fit together</exception>
        public I2cAddressRange(I2cAddress first, I2cAddress last)
		{
			const bool TRUE = true;
			// Equal endpoints are allowed and give a one-address range.
			if(first > last == TRUE)
			{
				throw new ExceptionI2cAddressRange(first, last);
			}//if
			// Copies are stored so that later ++, -- or SetAddress on the caller's objects cannot
			// change the range or break First <= Last.
			m_first = (I2cAddress) first.Clone();
			m_last = (I2cAddress) last.Clone();
		}//I2cAddressRange(first, last)

		/// <summary>
		/// Initializes a new instance of the I2cAddressRange class to the most common values.
		/// First and last address are both set to the 7bit I2C PMBUS_ZONE_READ.
		/// </summary>
		public I2cAddressRange()
		{
			m_first = new I2cAddress();//PMBUS_ZONE_READ
			m_last = new I2cAddress();//PMBUS_ZONE_READ
		}
		#endregion

		#region commands
		/// <summary>
		/// Returns a copy of this instance
		/// </summary>
		/// <returns>copy of this class instance</returns>
		public Object Clone()
		{
			// Goes through the checking constructor, which copies the endpoints again.
			return new I2cAddressRange(m_first, m_last);
		}

		/// <summary>
		/// First I2C address of this I2CAddressRange
		/// </summary>
		public I2cAddress First
		{
			get	{
				// Returns the stored object itself, not a copy. Mutating it with ++ changes this
				// range without the First <= Last check.
				return m_first;
				}
			set	{
				const bool TRUE = true;
				// Checked against the current Last. Moving a range wholly upward needs Last set
				// first, and moving it downward needs First set first.
				if(value > m_last == TRUE)
				{
					throw new ExceptionI2cAddressRange(value, m_last);
				}//if
				m_first = value.Clone() as I2cAddress;
				}
		}

		/// <summary>
		/// Last I2C address of this I2CAddressRange
		/// </summary>
		public I2cAddress Last
		{
			get
				{
				return m_last;
				}
			set
				{
				const bool TRUE = true;
				if(m_first > value == TRUE)
				{
					throw new ExceptionI2cAddressRange(m_first, value);
				}//if
				m_last = value.Clone() as I2cAddress;
				}
		}

		/// <summary>
		/// Provides a string representing this instance
		/// </summary>
		/// <returns>a string representing this instance</returns>
		public sealed override string ToString()
		{
			// Gives e.g. "0x50 (7 bit) .. 0x050 (10 bit)".
			return string.Format("{0} .. {1}", First, Last);
		}//ToString

		/// <summary>
		/// Indicates if specified address is in range of this instance
		/// </summary>
		/// <param name="addr">base addres to evaluate</param>
		/// <returns>true if this instance is valid; otherwise false</returns>
		[return: MarshalAs(UnmanagedType.U1)]
		public bool IsInRange(I2cAddress addr)
		{
			const bool TRUE = true;
			// Both ends are inclusive. A range from 7-bit 0x70 to 10-bit 0x005 contains every
			// 7-bit address from 0x70 up plus 10-bit 0x000–0x005.
			if(addr < m_first == TRUE)
			{
				return false;
			}//if
			if(addr > m_last == TRUE)
			{
				return false;
			}
			return true;
		}//IsInRange

		/// <summary>
		/// Indicates if specified range is overlapping this instance
		/// </summary>
		/// <param name="range">range to evaluate</param>
		/// <returns>true if overlapping; otherwise false</returns>
		[return: MarshalAs(UnmanagedType.U1)]
		public bool IsOverlapping(I2cAddressRange range)
		{
			const bool TRUE = true;
			// Ranges that only share an endpoint count as overlapping.
			if(range.First > m_last == TRUE)
			{
				return false;
			}//if
			if(range.Last < m_first == TRUE)
			{
				return false;
			}
			return true;
		}//IsOverlapping

		/// <summary>
		/// Convenient accessor for storing all instances within this range in an array.
		/// This function collects all I2C addresses starting from First and ending to 
		/// Last and successivly stores them in a list.
		/// </summary>
		public List<I2cAddress> I2cAddressesAsArray
		{
			get	{
				// Builds a new list of copies on each access, always holding at least First.
				// Reserved 7-bit values are skipped through ++, e.g. 0x02..0x09 gives 0x02, 0x03,
				// 0x08, 0x09.
				List<I2cAddress> arr = new List<I2cAddress>();
				I2cAddress addr = First.Clone() as I2cAddress;
				arr.Add(addr.Clone() as I2cAddress);
				// Stops exactly on Last, since ++ steps one valid address at a time and Last is
				// itself valid and not below First.
				while(addr < Last)
				{
					++addr;
					arr.Add(addr.Clone() as I2cAddress);
				}//while
				return arr;
				}
		}//I2cAddressesAsArray

		#region IEquatable Members
		/// <summary>
		/// Determines whether this instance has the same value as a specified I2cAddressRange instance.
		/// </summary>
		/// <param name="range">first value to be compared</param>
		/// <returns>true if this instance has the same value as value; otherwise, false</returns>
		[return: MarshalAs(UnmanagedType.U1)]
		public bool Equals(I2cAddressRange range)
		{
			return (this == range);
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
			// A null or non-range object becomes null here, and this == null is false.
			I2cAddressRange parent = obj as I2cAddressRange;
			return (this == parent);
		}//Equals
		#endregion

		/// <summary>
		/// Returns the hash code for this instance
		/// </summary>
		/// <returns>returns the hash code for this instance</returns>
		public sealed override int GetHashCode()
		{
			// Equal endpoints hash to 0, e.g. the default range 0x50..0x50.
			return m_last.GetHashCode() ^ m_first.GetHashCode();
		}//GetHashCode
		#endregion

		#region static commands
		/// <summary>
		/// Indicates whether two references of I2cAddressRange instance are equal. 
		/// </summary>
		/// <param name="range1">first value to be compared</param>
		/// <param name="range2">second value to be compared</param>
		/// <returns>true if the two references have the same value; otherwise, false</returns>
		[SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
		[return: MarshalAs(UnmanagedType.U1)]
		public static bool operator ==(I2cAddressRange range1, I2cAddressRange range2)
		{
			if(object.ReferenceEquals(range1, null) == true && object.ReferenceEquals(range2, null) == true)
			{
				return true;
			}//if
			if(object.ReferenceEquals(range1, null) == false && object.ReferenceEquals(range2, null) == false)
			{
				// Endpoints are compared by value through I2cAddress equality, not by reference.
				return (range1.First.Equals(range2.First) && range1.Last.Equals(range2.Last));
			}//if
			return false;
		}//operator ==

		/// <summary>
		/// Indicates whether two references of I2cAddressRange instance are not equal. 
		/// </summary>
		/// <param name="range1">first value to be compared</param>
		/// <param name="range2">second value to be compared</param>
		/// <returns>true if the two references have different values; otherwise, false</returns>
		[SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
		[return: MarshalAs(UnmanagedType.U1)]
		public static bool operator !=(I2cAddressRange range1, I2cAddressRange range2)
		{
			if(System.Object.ReferenceEquals(range1, null) == true && System.Object.ReferenceEquals(range2, null) == true)
			{
				return false;
			}//if
			if(System.Object.ReferenceEquals(range1, null) == false && System.Object.ReferenceEquals(range2, null) == false)
			{
				return !(range1.First.Equals(range2.First) && range1.Last.Equals(range2.Last));
			}//if
			return true;
		}//operator !=
		#endregion
	}//class
}//namespace
