/*
 * Splits a raw tick count into calendar-style parts, from days down to nanoseconds, given the
 * number of ticks per second, and formats them as text. SetTimestamp does the splitting once into
 * seven counters. The properties, Clone and every formatter then read or overwrite those counters
 * without recomputing anything. ToString shows the largest non-zero unit, ToStringFrequency treats
 * the value as a period and prints its reciprocal, and ToStringComplete and ToStringTimecode print
 * every unit down to a chosen resolution.
 */
using System;

namespace brabevex.I2cApi.DotNet
{
	public sealed class ParsedTimestamp : ICloneable
	{
		/// <summary>
		/// Selects the finest unit that ToStringComplete and ToStringTimecode print; the code only
		/// tests these values for equality, so their numeric order drives no logic.
		/// </summary>
		public enum TimeResolution
		{
			NANOSECONDS		= 6,
			MICROSECONDS	= 5,
			MILLISECONDS	= 4,
			SECONDS			= 3,
			MINUTES			= 2,
			HOURS			= 1,
			DAYS			= 0
		}

		public ParsedTimestamp(ulong timestamp, UInt32 timebase)
		{
			SetTimestamp(timestamp, timebase);
		}

		// Set Timestamp
		public void SetTimestamp(ulong timestamp, UInt32 timebase)
		{
			// timebase is ticks per second and must be non-zero, since every unit is found by
			// dividing by it. base_ms is timebase×1000, base_us equals timebase and base_s is
			// timebase/1000; these divide the sub-second remainder after it is scaled by 10^6
			// below.
			ulong base_us,base_ms,base_s;
			ulong TICKSperD = 24UL * 60UL * 60UL * (ulong) timebase;
			ulong TICKSperH = 60UL * 60UL * (ulong) timebase;
			ulong TICKSperMin = 60UL * (ulong) timebase;
			base_ms = ((ulong)timebase)*1000UL;
			base_us = base_ms/1000UL;
			base_s = base_us/1000UL;

			// Compute since value
			m_days = (UInt32) (timestamp/TICKSperD);
			// Each step takes the whole count of one unit and passes the remainder on, so hours
			// end below 24 and minutes and seconds below 60. Example with timebase 1000 and
			// timestamp 3,723,500: 1 h, 2 min, 3 s, remainder 500 ticks.
			timestamp %= TICKSperD;
			m_hours = (UInt32) (timestamp/TICKSperH);
			timestamp %= TICKSperH;
			m_minutes = (UInt32)(timestamp/TICKSperMin);
			timestamp %= TICKSperMin;
			m_seconds = (UInt32)(timestamp/((ulong) timebase));
			// Scaling the leftover ticks by 10^6 keeps the sub-second divisions in whole numbers;
			// in the example 500 becomes 500,000,000, which divided by base_ms 1,000,000 gives 500
			// ms with nothing left.
			timestamp = (timestamp % ((ulong)timebase))*1000000UL;
			m_milliseconds = 0;
			m_microseconds = 0;
			m_nanoseconds = 0;

			if( base_ms != 0 )
			{
				m_milliseconds = (UInt32)(timestamp/base_ms);
				timestamp %= base_ms;
				if( base_us != 0 )
				{
					m_microseconds = (UInt32) (timestamp/base_us);
					// base_s is zero whenever timebase is below 1000, so a clock slower than 1 kHz
					// leaves nanoseconds at zero instead of dividing by zero.
					if( base_s != 0 )
						m_nanoseconds = (UInt32) ((timestamp%base_us)/base_s);
				}
			}
		}

		// Return a clone of this class
		public System.Object Clone()
		{
			// The constructor arguments only produce a valid object; every counter is overwritten
			// from this instance right after, and since they are value fields the copy does not
			// share state with the original.
			ParsedTimestamp obj = new ParsedTimestamp((ulong)1, (UInt32)1);
			obj.m_days = m_days; 
			obj.m_hours = m_hours;
			obj.m_minutes = m_minutes;
			obj.m_seconds = m_seconds;
			obj.m_milliseconds = m_milliseconds;
			obj.m_microseconds = m_microseconds;
			obj.m_nanoseconds = m_nanoseconds;
			return obj; 
		}

  		#region Properties

		public uint Days
		{
			get { return m_days; }
			set { m_days = value; }
		}
		public uint Hours
		{
			get { return m_hours; }
			set { m_hours = value; }
		}
		public uint Minutes
		{
			get { return m_minutes; }
			set { m_minutes = value; }
		}
		public uint Seconds
		{
			get { return m_seconds; }
			set { m_seconds = value; }
		}
		public uint MilliSeconds
		{
			get { return m_milliseconds; }
			set { m_milliseconds = value; }
		}
		public uint MicroSeconds
		{
			get { return m_microseconds; }
			set { m_microseconds = value; }
		}
		public uint NanoSeconds
		{
			get { return m_nanoseconds; }
			set { m_nanoseconds = value; }
		}		
        /// <summary>
        /// Milliseconds are the finest part carried over; microseconds and nanoseconds are dropped.
        /// </summary>
        public TimeSpan TimeSpan
        {
            get
            {
                TimeSpan ts = new TimeSpan((int)m_days,(int)m_hours, (int)m_minutes, (int)m_seconds, (int)m_milliseconds);
                return ts;
            }
        }
		#endregion
  
		#region Print functions

		/// <summary>
		/// Returns the largest non-zero unit with the next one as a two-digit or fractional part,
		/// so 2 s and 500 ms give 2.50 s; all-zero counters give an empty string.
		/// </summary>
		public override string ToString()
		{
			if( m_days > 0 )
				return string.Format("{0}:{1:D2} d",m_days,m_hours);
			if( m_hours > 0 )
				return string.Format("{0}:{1:D2} h",m_hours,m_minutes);
			if(	m_minutes > 0 )
				return string.Format("{0}:{1:D2} min",m_minutes,m_seconds);
			if( m_seconds > 0 )
				return string.Format("{0:F2} s",((double)m_milliseconds/1000)+m_seconds);
			if( m_milliseconds > 0 )
				return string.Format("{0:F2} ms",((double)m_microseconds/1000)+m_milliseconds);
			if( m_microseconds > 0 )
				return string.Format("{0:F2} µs",((double)m_nanoseconds/1000)+m_microseconds);
			if( m_nanoseconds > 0 )
				return string.Format("{0} ns",m_nanoseconds);
			return "";
		}

		public string ToStringFrequency()
		{
			// period shorter than one minute
			if( m_days <= 0 && m_hours <= 0 && m_minutes <= 0 )
			{
				if( m_seconds > 0 )
				{
					// Dividing 1000 by the period in seconds yields the frequency in millihertz,
					// so 2.5 s gives 400.00 mHz; only exactly 1 s with 0 ms reaches 1000 and
					// prints as 1.00 Hz. The next two branches reuse 1000/period with the period
					// in ms and µs, giving Hz and kHz.
					double freq_hz = 1000/(m_milliseconds/(double) 1000+m_seconds);
					if( freq_hz < 1000 )
						return string.Format("{0:F2} mHz",freq_hz);
					return string.Format("{0:F2} Hz",freq_hz/(double)1000);
				}
				if( m_milliseconds > 0 )
				{
					double freq_hz = 1000/(m_microseconds/(double) 1000+m_milliseconds);
					if( freq_hz < 1000 )
						return string.Format("{0:F2} Hz",freq_hz);
					return string.Format("{0:F2} kHz",freq_hz/(double)1000);
				}
				if( m_microseconds > 0 )
				{
					double freq_hz = 1000/(m_nanoseconds/(double) 1000+m_microseconds);
					if( freq_hz < 1000 )
						return string.Format("{0:F2} kHz",freq_hz);
					return string.Format("{0:F2} MHz",freq_hz/(double)1000);
				}
				if( m_nanoseconds > 0 )
				{
					uint freq_ns = m_nanoseconds;
					// 1000 divided by a period in nanoseconds is the frequency in MHz, so 4 ns
					// gives 250.00 MHz.
					return string.Format("{0:F2} MHz",1000/(double)freq_ns);
				}
				return "N/A";
			}

			// For periods of a minute or more only whole seconds count and finer parts are
			// ignored; one hour is 3600 s and prints 277.78 µHz.
			double time_in_seconds = (((m_hours+m_days*24)*60+m_minutes)*60+m_seconds);

			// Time in seconds is < 1000 -> return freq in mHz
			if( time_in_seconds < 1000 )
			{
				return string.Format("{0:F2} mHz",1000/time_in_seconds);
			}

			// Time in seconds is >= 1000 -> must be a µHz freq
			if( time_in_seconds < 1000000 )
			{
				return string.Format("{0:F2} µHz",1000000/time_in_seconds);
			}
			// Time in seconds is >= 10^6 -> must be a nHz freq
			if( time_in_seconds < 1000000000 )
			{
				return string.Format("{0:F2} nHz",1000000000/time_in_seconds);
			}
			// Periods of 10^9 seconds or more fall through to an empty string.
			return "";
		}

		
		public string ToStringComplete(TimeResolution res)
		{
			// bfilled turns true at the first non-zero unit; until then a zero unit replaces the
			// whole string, so leading zeros collapse to one "0 unit" entry. Example: 5 min 7 s at
			// SECONDS runs "0 d", "0 h", "5 min", then "5 min 07 s", later units being
			// zero-padded.
			bool bfilled = false;

			// Days?
			string sOut;
			if( m_days > 0 )
			{
				sOut = string.Format("{0} d",m_days);
				bfilled = true;
			}
			else
				sOut = "0 d";

			if( res == TimeResolution.DAYS )
				return sOut;

			// Hours
			if(m_hours > 0)
			{
				if( bfilled )
					sOut = string.Format("{0} {1:D2} h",sOut,m_hours);
				else
				{
					sOut = string.Format("{0} h",m_hours);
					bfilled = true;
				}
			}
			else
			{
				if( bfilled )
					sOut = string.Format("{0} 0 h",sOut);
				else sOut = "0 h";
			}

			if( res == TimeResolution.HOURS )
				return sOut;

			// Minutes
			if(m_minutes > 0)
			{
				if( bfilled )
					sOut = string.Format("{0} {1:D2} min",sOut,m_minutes);
				else
				{
					sOut = string.Format("{0} min",m_minutes);
					bfilled = true;
				}
			}
			else
			{
				if( bfilled )
					sOut = string.Format("{0} 0 min",sOut);
				else sOut = "0 min";
			}

			if( res == TimeResolution.MINUTES )
				return sOut;

			// Seconds
			if(m_seconds > 0)
			{
				if( bfilled )
					sOut = string.Format("{0} {1:D2} s",sOut,m_seconds);
				else
				{
					sOut = string.Format("{0} s",m_seconds);
					bfilled = true;
				}
			}
			else
			{
				if( bfilled )
					sOut = string.Format("{0} 0 s",sOut);
				else sOut = "0 s";
			}

			if( res == TimeResolution.SECONDS )
				return sOut;

			// Milliseconds
			if(m_milliseconds > 0)
			{
				if( bfilled )
					sOut = string.Format("{0} {1:D3} ms",sOut,m_milliseconds);
				else
				{
					sOut = string.Format("{0} ms",m_milliseconds);
					bfilled = true;
				}
			}
			else
			{
				if( bfilled )
					sOut = string.Format("{0} 0 ms",sOut);
				else sOut = "0 ms";
			}

			if( res == TimeResolution.MILLISECONDS )
				return sOut;

			// Microseconds
			if(m_microseconds > 0)
			{
				if( bfilled )
					sOut = string.Format("{0} {1:D3} µs",sOut,m_microseconds);
				else
				{
					sOut = string.Format("{0} µs",m_microseconds);
					bfilled = true;
				}
			}
			else
			{
				if( bfilled )
					sOut = string.Format("{0} 0 µs",sOut);
				else sOut = "0 µs";
			}

			if( res == TimeResolution.MICROSECONDS )
				return sOut;

			// NANOSECONDS
			if(m_nanoseconds > 0)
			{
				if( bfilled )
					sOut = string.Format("{0} {1:D3} ns",sOut,m_nanoseconds);
				else
				{
					sOut = string.Format("{0} ns",m_nanoseconds);
					bfilled = true;
				}
			}
			else
			{
				if( bfilled )
					sOut = string.Format("{0} 0 ns",sOut);
				else sOut = "0 ns";
			}

			return sOut;
		}	

		public string ToStringTimecode(TimeResolution res)
		{
			string sOut;

			// Every field down to res is printed with fixed zero padding, so 1 d 2 h 3 min 4 s at
			// SECONDS reads "01 02:03:04"; a value outside the seven named ones throws.
			switch(res)
			{
				case TimeResolution.DAYS: sOut = string.Format("{0:D2}",m_days); break;
				case TimeResolution.HOURS: sOut = string.Format("{0:D2} {1:D2}",m_days,m_hours); break;
				case TimeResolution.MINUTES: sOut = string.Format("{0:D2} {1:D2}:{2:D2}",m_days,m_hours,m_minutes); break;
				case TimeResolution.SECONDS: sOut = string.Format("{0:D2} {1:D2}:{2:D2}:{3:D2}",m_days,m_hours,m_minutes,m_seconds); break;
				case TimeResolution.MILLISECONDS: sOut = string.Format("{0:D2} {1:D2}:{2:D2}:{3:D2}.{4:D3}",m_days,m_hours,m_minutes,m_seconds,m_milliseconds); break;
				case TimeResolution.MICROSECONDS: sOut = string.Format("{0:D2} {1:D2}:{2:D2}:{3:D2}.{4:D3}.{5:D3}",m_days,m_hours,m_minutes,m_seconds,m_milliseconds,m_microseconds); break;
				case TimeResolution.NANOSECONDS: sOut = string.Format("{0:D2} {1:D2}:{2:D2}:{3:D2}.{4:D3}.{5:D3}.{6:D3}",m_days,m_hours,m_minutes,m_seconds,m_milliseconds,m_microseconds,m_nanoseconds); break;
				default:
					throw new NotImplementedException("This ParsedTimestamp::TimeResolution is unknown.");
			}

			return sOut;
		}
	
		#endregion

		#region Member variables

		/// <summary>
		/// SetTimestamp keeps each counter within its unit's range, but the property setters store
		/// any value unchecked and the formatters print whatever is stored.
		/// </summary>
		private UInt32    m_days;
		private UInt32    m_hours;
		private UInt32    m_minutes;
		private UInt32    m_seconds;
		private UInt32    m_milliseconds;
		private UInt32    m_microseconds;
		private UInt32	  m_nanoseconds;

		#endregion
	}
}
