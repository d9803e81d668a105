/*
 * Parses I2C trace messages on demand and caches them, at two levels: single raw messages and
 * combined "complete" messages. TracerStartReferencesList stores a growing sequence of 64-bit
 * start references. It keeps the chunk being filled in memory and writes full chunks to temp
 * files. ParsedTracerMessageList maps a raw index through these references to a TracerDataParser
 * result. IrdTraceValueList does the same for combined indexes and produces
 * IrdTraceValueDataContainer objects. Both caches are keyed by the start reference value rather
 * than by index, and the newest message is kept out of the cache while it may still be incomplete.
 * Callers serialise access through Monitor on the shared TracerMessageList.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Threading;

namespace brabevex
{
  namespace I2cApi
  {
    namespace DotNet
    {

	/// <summary>
	/// Plain holder for one formatted trace entry: two time strings plus raw, register, value and
	/// plug-in sub-message arrays, with no logic of its own.
	/// </summary>
	public sealed class IrdTraceFormatterMessage
	{
		private string bfu;

		private string bfv;

		private IrdTraceFormatter.RawSubMessageBase[] bfw;

		private IrdTraceFormatter.RegisterMessageBase[] bfx;

		private IrdTraceFormatter.ValueMessageBase[] bfy;

		private IrdTraceFormatter.PlugInMessageBase[] bfz;

		public string MsgTime
		{
			get
			{
				return this.bfu;
			}
			set
			{
				this.bfu = value;
			}
		}

		public string ToPrevMsgTime
		{
			get
			{
				return this.bfv;
			}
			set
			{
				this.bfv = value;
			}
		}

		public IrdTraceFormatter.RawSubMessageBase[] RawMsg
		{
			get
			{
				return this.bfw;
			}
			set
			{
				this.bfw = value;
			}
		}

		public IrdTraceFormatter.RegisterMessageBase[] RegisterMsg
		{
			get
			{
				return this.bfx;
			}
			set
			{
				this.bfx = value;
			}
		}

		public IrdTraceFormatter.ValueMessageBase[] ValueMsg
		{
			get
			{
				return this.bfy;
			}
			set
			{
				this.bfy = value;
			}
		}

		public IrdTraceFormatter.PlugInMessageBase[] PluginMsg
		{
			get
			{
				return this.bfz;
			}
			set
			{
				this.bfz = value;
			}
		}

		public IrdTraceFormatterMessage()
		{
		}
	}
    }

    namespace DotNet
    {

	/// <summary>
	/// Serves combined messages as parsed value containers, parsing through IrdTraceValueParser on
	/// a cache miss. The cache is flushed whenever the IRD map changes, the completion flag changes
	/// or the message list empties.
	/// </summary>
	public sealed class IrdTraceValueList : IDisposable
	{
		private ParsedTracerMessageList m_msgs;

		private IrdMap m_ird_map;

		private IrdTraceValueParser m_parser;

		/// <summary>
		/// Keyed by the combined start reference (a position in the tracer data), so an entry stays
		/// valid for the same message even if indexes shift.
		/// </summary>
		private CacheGeneric<int, IrdTraceValueDataContainer> m_cache;

		/// <summary>
		/// The newest combined message, held here instead of in m_cache because its values were not
		/// all IrdTraceValueData when it was parsed.
		/// </summary>
		private IrdTraceValueDataContainer m_last_msg;

		/// <summary>
		/// LastElementIndex of the tracer list at the time m_last_msg was stored; -1 means no
		/// message is held.
		/// </summary>
		private int m_last_msg_last_element_index;

		public bool CompleteValuesUsingPreviousMessages
		{
			get
			{
				return this.m_parser.CompleteValuesUsingPreviousMessages;
			}
			set
			{
				// Parsed results depend on this flag, so a real change discards every cached
				// container; setting the same value keeps them.
				if (value != this.CompleteValuesUsingPreviousMessages)
				{
					this.m_cache.Clear();
					this.m_last_msg = null;
					this.m_last_msg_last_element_index = -1;
					this.m_parser.CompleteValuesUsingPreviousMessages = value;
				}
			}
		}

		public IrdTraceValueList(ParsedTracerMessageList msgs, IrdMap ird_map, HardwareInfo hwinfo, int cache_size)
		{
			this.m_msgs = msgs;
			this.m_ird_map = ird_map;
			this.m_parser = new IrdTraceValueParser(this.m_msgs, ird_map, hwinfo);
			CacheGeneric<int, IrdTraceValueDataContainer> cacheGeneric = new CacheGeneric<int, IrdTraceValueDataContainer>();
			this.m_cache = cacheGeneric;
			cacheGeneric.Limit = cache_size;
			this.m_last_msg = null;
			this.m_last_msg_last_element_index = -1;
			// Dispose1 removes this subscription.
			this.m_ird_map.MappingChanged += new EventHandler(this.IrdMapChangedHandler);
		}

		public IrdMap GetIrdMap()
		{
			IrdMap mIrdMap;
			mIrdMap = this.m_ird_map;
			return mIrdMap;
		}

		public HardwareInfo GetHardwareInfo()
		{
			return this.m_parser.GetHardwareInfo();
		}

		/// <summary>
		/// Returns the container for one combined message, from the cache, from m_last_msg or by
		/// parsing. Example: with Count = 5 and index 4 (the last one), a parse that yields an
		/// IrdTraceValueError is kept in m_last_msg. Repeated calls then reuse it until
		/// LastElementIndex moves, after which it is parsed again. Indexes 0 to 3 are added to
		/// m_cache as soon as they are parsed.
		/// </summary>
		public IrdTraceValueDataContainer GetItem(int combined_msg_index)
		{
			int lastElementIndex = this.m_msgs.GetTracerMessageList().LastElementIndex;
			// New tracer data since m_last_msg was stored makes it stale. Reading Count here also
			// clears everything when no complete messages remain.
			if (lastElementIndex != this.m_last_msg_last_element_index || this.Count == 0)
			{
				this.m_last_msg = null;
				this.m_last_msg_last_element_index = -1;
			}
			IrdTraceValueDataContainer irdTraceValueDataContainer1 = null;
			TracerStartReferencesList combinedStartReferences = this.m_msgs.GetTracerMessageList().CombinedStartReferences;
			int num = combinedStartReferences[combined_msg_index];
			// A null from the cache indexer is treated as a miss.
			irdTraceValueDataContainer1 = this.m_cache[num];
			if (irdTraceValueDataContainer1 == null)
			{
				// Only the last combined message may come from m_last_msg.
				if (combined_msg_index + 1 == this.Count)
				{
					irdTraceValueDataContainer1 = this.m_last_msg;
				}
				if (irdTraceValueDataContainer1 == null)
				{
					irdTraceValueDataContainer1 = this.m_parser.Parse(combined_msg_index);
					if (combined_msg_index + 1 < this.Count)
					{
						this.m_cache.Add(num, irdTraceValueDataContainer1);
					}
					else
					{
						// A last message whose values are all IrdTraceValueData (including an
						// empty array) is treated as final and cached. Any other entry, such as an
						// error, means the message is held back and re-parsed later.
						IrdTraceValueDataBase[] parsedValues = irdTraceValueDataContainer1.ParsedValues;
						int num1 = 0;
						int upperBound = parsedValues.Length - 1;
						while (num1 <= upperBound)
						{
							if (!(parsedValues[num1] is IrdTraceValueData))
							{
								this.m_last_msg = irdTraceValueDataContainer1;
								this.m_last_msg_last_element_index = this.m_msgs.GetTracerMessageList().LastElementIndex;
								return irdTraceValueDataContainer1;
							}
							num1 = num1 + 1;
						}
						this.m_cache.Add(num, irdTraceValueDataContainer1);
					}
					return irdTraceValueDataContainer1;
				}
			}
			// Cache and m_last_msg hits get their CombinedMsgIndex refreshed here; freshly parsed
			// containers return above without this step.
			irdTraceValueDataContainer1.CombinedMsgIndex = combined_msg_index;
			return irdTraceValueDataContainer1;
		}

		/// <summary>
		/// Nearest match, not an exact one: a timestamp between messages resolves to the next
		/// message, and one past the end resolves to the last.
		/// </summary>
		public int GetIndexByTimestamp(ulong ts)
		{
			return this.m_msgs.GetCombinedIndexByTimestamp(ts, false);
		}

		public ParsedTracerMessageList GetParsedTracerMessageList()
		{
			ParsedTracerMessageList mMsgs;
			mMsgs = this.m_msgs;
			return mMsgs;
		}

		/// <summary>
		/// Locks the same TracerMessageList monitor used by ParsedTracerMessageList, so both levels
		/// share one lock.
		/// </summary>
		public bool MutexEnter(TimeSpan timeout)
		{
			bool transformed;
			transformed = (this.m_msgs.MutexEnter(timeout) ? true : false);
			return transformed;
		}

		public void MutexEnter()
		{
			this.m_msgs.MutexEnter();
		}

		public void MutexExit()
		{
			this.m_msgs.MutexExit();
		}

		/// <summary>
		/// Parsed values depend on the mapping, so every cached container is dropped, including
		/// m_last_msg.
		/// </summary>
		private void IrdMapChangedHandler(object ird_map, EventArgs args)
		{
			this.m_cache.Clear();
			this.m_last_msg = null;
			this.m_last_msg_last_element_index = -1;
		}

		private void CheckMutex()
		{
		}

		/// <summary>
		/// Unsubscribing first stops the IRD map's event from keeping this object reachable.
		/// </summary>
		private void Dispose1()
		{
			if (this.m_ird_map != null)
			{
				this.m_ird_map.MappingChanged -= new EventHandler(this.IrdMapChangedHandler);
			}
			CacheGeneric<int, IrdTraceValueDataContainer> mCache = this.m_cache;
			if (mCache != null)
			{
				((IDisposable)mCache).Dispose();
				this.m_cache = null;
			}
			if (this.m_parser != null)
			{
				this.m_parser = null;
			}
			this.m_ird_map = null;
			this.m_msgs = null;
			this.m_last_msg = null;
		}

		/// <summary>
		/// Only the explicit Dispose() path releases anything.
		/// </summary>
		protected void Dispose(bool disposing)
		{
			if (!disposing)
			{
				return;
			}
			this.Dispose1();
		}

		public void Dispose()
		{
			this.Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Counts combined messages, not raw ones; a zero count means the underlying list was
		/// cleared, so cached containers are dropped as well.
		/// </summary>
		public int Count
		{
			get
			{
				int num;
				if (this.m_msgs.CompleteMessageCount == 0)
				{
					this.m_cache.Clear();
					this.m_last_msg = null;
					this.m_last_msg_last_element_index = -1;
				}
				num = this.m_msgs.CompleteMessageCount;
				return num;
			}
		}
	}

	/// <summary>
	/// Common part of every per-value result: the I2C address and whether it was fully seen. The
	/// concrete type tells GetItem whether a message counts as final.
	/// </summary>
	public abstract class IrdTraceValueDataBase
	{
		private I2cAddress bgb;

		private ParsedTraceData.I2cAddressComplete bgc;

		public I2cAddress Address
		{
			get
			{
				return this.bgb;
			}
			set
			{
				this.bgb = value;
			}
		}

		public ParsedTraceData.I2cAddressComplete AddressComplete
		{
			get
			{
				return this.bgc;
			}
			set
			{
				this.bgc = value;
			}
		}

		protected IrdTraceValueDataBase(I2cAddress i2c_addr, ParsedTraceData.I2cAddressComplete i2c_addr_complete)
		{
			this.bgb = i2c_addr;
			this.bgc = i2c_addr_complete;
		}
	}

	public sealed class IrdTraceValueData : IrdTraceValueDataBase
	{
		private string bgd;

		private Direction bge;

		private string bgf;

		private object bgg;

		private string bgh;

		private string bgi;

		private bool bgj;

		private Pec bgk;

		private string bgl;

		private List<Register> bgm;

		public string Id
		{
			get
			{
				return this.bgd;
			}
			set
			{
				this.bgd = value;
			}
		}

		public IrdTraceValueData.Direction TransferDirection
		{
			get
			{
				return this.bge;
			}
			set
			{
				this.bge = value;
			}
		}

		public string Name
		{
			get
			{
				return this.bgf;
			}
			set
			{
				this.bgf = value;
			}
		}

		public object ValueRaw
		{
			get
			{
				return this.bgg;
			}
			set
			{
				this.bgg = value;
			}
		}

		public string ValueString
		{
			get
			{
				return this.bgh;
			}
			set
			{
				this.bgh = value;
			}
		}

		public string ValueComplete
		{
			get
			{
				return this.bgi;
			}
			set
			{
				this.bgi = value;
			}
		}

		public bool ValueOutOfRange
		{
			get
			{
				return this.bgj;
			}
			set
			{
				this.bgj = value;
			}
		}

		public IrdTraceValueData.Pec SmBusPec
		{
			get
			{
				return this.bgk;
			}
			set
			{
				this.bgk = value;
			}
		}

		public string Unit
		{
			get
			{
				return this.bgl;
			}
			set
			{
				this.bgl = value;
			}
		}

		public List<Register> Registers
		{
			get
			{
				return this.bgm;
			}
			set
			{
				this.bgm = value;
			}
		}

		/// <summary>
		/// Defaults are empty strings, no raw value, PEC_NA, an empty register list and an address
		/// marked I2C_ADDRESS_MISSING.
		/// </summary>
		public IrdTraceValueData() : base(new I2cAddress(), ParsedTraceData.I2cAddressComplete.I2C_ADDRESS_MISSING)
		{
			this.bgd = "";
			this.bgf = "";
			this.bgg = null;
			this.bgh = "";
			this.bgi = "";
			this.bgj = false;
			this.bgk = Pec.PEC_NA;
			this.bgl = "";
			this.bgm = new List<Register>();
		}

		public enum Direction
		{
			DIRECTION_TX,
			DIRECTION_RX
		}

		public enum Pec
		{
			PEC_NA,
			PEC_ERROR,
			PEC_OK
		}

		/// <summary>
		/// One register shown with a value; all three texts start empty rather than null.
		/// </summary>
		public sealed class Register
		{
			private string bgn;

			private string bgo;

			private string bgp;

			public string SubAddress
			{
				get
				{
					return this.bgn;
				}
				set
				{
					this.bgn = value;
				}
			}

			public string Name
			{
				get
				{
					return this.bgo;
				}
				set
				{
					this.bgo = value;
				}
			}

			public string Bits
			{
				get
				{
					return this.bgp;
				}
				set
				{
					this.bgp = value;
				}
			}

			public Register()
			{
				string empty = string.Empty;
				this.bgn = empty;
				this.bgo = empty;
				this.bgp = empty;
			}
		}
	}

	/// <summary>
	/// Holds either a register-level or a value-level error. ErrorType records which constructor
	/// ran, and so which of ErrorRegister or ErrorValue is meaningful.
	/// </summary>
	public sealed class IrdTraceValueError : IrdTraceValueDataBase
	{
		private IrdTraceRegisterError.Error bgq;

		private Error bgr;

		private Type bgs;

		public IrdTraceRegisterError.Error ErrorRegister
		{
			get
			{
				return this.bgq;
			}
			set
			{
				this.bgq = value;
			}
		}

		public IrdTraceValueError.Error ErrorValue
		{
			get
			{
				return this.bgr;
			}
			set
			{
				this.bgr = value;
			}
		}

		public IrdTraceValueError.Type ErrorType
		{
			get
			{
				return this.bgs;
			}
			set
			{
				this.bgs = value;
			}
		}

		public IrdTraceValueError(Error error, I2cAddress i2c_addr, ParsedTraceData.I2cAddressComplete i2c_addr_complete) : base(i2c_addr, i2c_addr_complete)
		{
			this.bgr = error;
			this.bgs = IrdTraceValueError.Type.TYPE_VALUE;
		}

		public IrdTraceValueError(IrdTraceRegisterError.Error error, I2cAddress i2c_addr, ParsedTraceData.I2cAddressComplete i2c_addr_complete) : base(i2c_addr, i2c_addr_complete)
		{
			this.bgq = error;
			this.bgs = IrdTraceValueError.Type.TYPE_REGISTER;
		}

		public enum Error
		{
			ERROR_VALUE_INCOMPLETE
		}

		/// <summary>
		/// TYPE_REGISTER is 0 and so is the default value of the field.
		/// </summary>
		public enum Type
		{
			TYPE_VALUE = 1,
			TYPE_REGISTER = 0
		}
	}

	/// <summary>
	/// Result of parsing one combined message at raw, register and value level. The arrays start
	/// empty, never null, so callers can scan them directly.
	/// </summary>
	public sealed class IrdTraceValueDataContainer
	{
		private int bgt;

		private ulong bgu;

		private ulong bgv;

		private ParsedTraceDataBase[] bgw;

		private IrdTraceRegisterDataBase[] bgx;

		private IrdTraceValueDataBase[] bgy;

		public int CombinedMsgIndex
		{
			get
			{
				return this.bgt;
			}
			set
			{
				this.bgt = value;
			}
		}

		public ulong StartTimestamp
		{
			get
			{
				return this.bgu;
			}
			set
			{
				this.bgu = value;
			}
		}

		public ulong StopTimestamp
		{
			get
			{
				return this.bgv;
			}
			set
			{
				this.bgv = value;
			}
		}

		public ParsedTraceDataBase[] ParsedRawMsgs
		{
			get
			{
				return this.bgw;
			}
			set
			{
				this.bgw = value;
			}
		}

		public IrdTraceRegisterDataBase[] ParsedRegisters
		{
			get
			{
				return this.bgx;
			}
			set
			{
				this.bgx = value;
			}
		}

		public IrdTraceValueDataBase[] ParsedValues
		{
			get
			{
				return this.bgy;
			}
			set
			{
				this.bgy = value;
			}
		}

		public IrdTraceValueDataContainer()
		{
			IrdTraceValueDataBase[] irdTraceValueDataBaseArray = new IrdTraceValueDataBase[0];
			this.bgw = new ParsedTraceDataBase[0];
			this.bgx = new IrdTraceRegisterDataBase[0];
			this.bgy = irdTraceValueDataBaseArray;
		}
	}

	/// <summary>
	/// Read-only list of raw trace messages parsed on demand by TracerDataParser, with a
	/// size-limited cache keyed by start reference.
	/// </summary>
	public sealed class ParsedTracerMessageList : IReadOnlyList<ParsedTraceDataBase>, IDisposable
	{
		private TracerMessageList m_msgs;

		private TracerStartReferencesList m_msgs_start_list;

		private TracerStartReferencesList m_msgs_combined_start_list;

		private TracerDataParser m_parser;

		private CacheGeneric<int, ParsedTraceDataBase> m_cache;

		/// <summary>
		/// Parses on a miss and caches the result unless it is a ParsedTraceData at the last index
		/// without StopCond. Example: with Count = 10, index 9 lacking a stop condition is
		/// re-parsed on every access until it completes.
		/// </summary>
		public ParsedTraceDataBase this[int index]
		{
			get
			{
				ParsedTraceDataBase value;
				ParsedTraceData item;
				int num = this.m_msgs_start_list[index];
				value = this.m_cache[num];
				if (value == null)
				{
					value = this.m_parser.Parse(index);
					item = value as ParsedTraceData;
					if (item == null || index + 1 != this.Count || item.StopCond)
					{
						this.m_cache.Add(num, value);
					}
				}
				return value;
			}
		}

		/// <summary>
		/// An empty start list means the tracer data was cleared, so cached parses are discarded.
		/// </summary>
		public int Count
		{
			get
			{
				int num;
				if (this.m_msgs_start_list.Count == 0)
				{
					this.m_cache.Clear();
				}
				num = this.m_msgs_start_list.Count;
				return num;
			}
		}

		/// <summary>
		/// Clears on an empty raw list but returns the number of combined messages.
		/// </summary>
		public int CompleteMessageCount
		{
			get
			{
				int num;
				if (this.m_msgs_start_list.Count == 0)
				{
					this.m_cache.Clear();
				}
				num = this.m_msgs_combined_start_list.Count;
				return num;
			}
		}

		public ParsedTracerMessageList(TracerMessageList msgs, int cache_size)
		{
			this.m_msgs = msgs;
			this.m_msgs_start_list = msgs.StartReferences;
			this.m_msgs_combined_start_list = msgs.CombinedStartReferences;
			this.m_parser = new TracerDataParser(this.m_msgs);
			CacheGeneric<int, ParsedTraceDataBase> cacheGeneric = new CacheGeneric<int, ParsedTraceDataBase>();
			this.m_cache = cacheGeneric;
			cacheGeneric.Limit = cache_size;
		}

		/// <summary>
		/// Binary search over raw messages, assuming they ascend by time. It keeps num and count as
		/// the lower and upper bounds and stops when they are adjacent. Example with messages
		/// [0-9], [20-29], [40-49] and ts = 15: mid 1 starts at 20, so count becomes 1. Message 0
		/// stops at 9 &lt; 15, so the non-exact result is 1. ts = 60 gives 2. An empty list throws
		/// ExceptionItemNotFound.
		/// </summary>
		public int GetIndexByTimestamp(ulong ts, bool match_exactly)
		{
			if (this.Count == 0)
			{
				throw new ExceptionItemNotFound();
			}
			ParsedTraceDataBase item;
			int count = this.Count - 1;
			int num = 0;
			// With one or two messages there is no midpoint to test; the checks below cover both
			// ends.
			if (count > 1)
			{
				do
				{
					int num1 = (count - num) / 2 + num;
					item = this[num1];
					if (ts < item.StartTimestamp)
					{
						count = num1;
					}
					else if (ts <= item.StopTimestamp)
					{
						return num1;
					}
					else
					{
						num = num1;
					}
				}
				while (count - num > 1);
			}
			item = this[num];
			if (!match_exactly)
			{
				// Not inside the lower message: take the upper one, which is the next message or
				// the last one.
				int num2 = (ts <= item.StopTimestamp ? num : count);
				return num2;
			}
			// Exact mode accepts only a timestamp inside one of the two remaining messages and
			// throws otherwise.
			if (ts >= item.StartTimestamp && ts <= item.StopTimestamp)
			{
				return num;
			}
			item = this[count];
			if (ts >= item.StartTimestamp && ts <= item.StopTimestamp)
			{
				return count;
			}
			throw new ExceptionItemNotFound();
		}

		/// <summary>
		/// Turns a raw index into its start reference, then finds the combined entry whose start
		/// reference is the largest not above it.
		/// </summary>
		public int GetCombinedIndexByTimestamp(ulong ts, bool match_exactly)
		{
			int index = this.GetIndexByTimestamp(ts, match_exactly);
			index = this.m_msgs.StartReferences[index];
			int lowerBound = this.m_msgs.CombinedStartReferences.GetLowerBound(index);
			return lowerBound;
		}

		/// <summary>
		/// Index of the first raw message of the complete message offset steps away from the one
		/// containing index. A result past either end is reported as int.MaxValue or int.MinValue
		/// instead of throwing.
		/// </summary>
		public int GetCompleteMessageIndex(int index, int offset)
		{
			int item = this.m_msgs.StartReferences[index];
			int lowerBound = this.m_msgs.CombinedStartReferences.GetLowerBound(item) + offset;
			if (lowerBound > this.m_msgs.CombinedStartReferences.Count - 1)
			{
				return int.MaxValue;
			}
			if (lowerBound < 0)
			{
				return int.MinValue;
			}
			int lowerBound1 = this.m_msgs.StartReferences.GetLowerBound(this.m_msgs.CombinedStartReferences[lowerBound]);
			return lowerBound1;
		}

		/// <summary>
		/// Same as the offset form with offset 0, without the range checks.
		/// </summary>
		public int GetCompleteMessageIndex(int index)
		{
			int item = this.m_msgs.StartReferences[index];
			int lowerBound = this.m_msgs.CombinedStartReferences.GetLowerBound(item);
			int lowerBound1 = this.m_msgs.StartReferences.GetLowerBound(this.m_msgs.CombinedStartReferences[lowerBound]);
			return lowerBound1;
		}

		/// <summary>
		/// Collects the raw messages of one combined message. They run from its start reference to
		/// just before the next combined start, or to the list end for the last one. Example: start
		/// refs [0,100,200,300,400] and combined refs [0,300], index 0: GetLowerBound(299) gives 2,
		/// so messages 0 to 2 are returned.
		/// </summary>
		public ParsedTraceDataBase[] GetCompleteMessage(int combined_index)
		{
			TracerStartReferencesList startReferences = this.m_msgs.StartReferences;
			TracerStartReferencesList combinedStartReferences = this.m_msgs.CombinedStartReferences;
			int item = combinedStartReferences[combined_index];
			int lowerBound = startReferences.GetLowerBound(item);
			int count = startReferences.Count - 1;
			if (combined_index + 1 < combinedStartReferences.Count)
			{
				int item1 = combinedStartReferences[combined_index + 1] - 1;
				count = startReferences.GetLowerBound(item1);
			}
			ParsedTraceDataBase[] messages = new ParsedTraceDataBase[count - lowerBound + 1];
			int num = 0;
			int upperBound = messages.Length - 1;
			while (num <= upperBound)
			{
				messages[num] = this[num + lowerBound];
				num = num + 1;
			}
			return messages;
		}

		public TracerMessageList GetTracerMessageList()
		{
			TracerMessageList mMsgs;
			mMsgs = this.m_msgs;
			return mMsgs;
		}

		/// <summary>
		/// Locks the shared TracerMessageList itself, so every wrapper over the same list contends
		/// for one monitor.
		/// </summary>
		public bool MutexEnter(TimeSpan timeout)
		{
			int num;
			num = (Monitor.TryEnter(this.m_msgs, timeout) ? 1 : 0);
			return num != 0;
		}

		public void MutexEnter()
		{
			Monitor.Enter(this.m_msgs);
		}

		public void MutexExit()
		{
			Monitor.Exit(this.m_msgs);
		}

		public IEnumerator<ParsedTraceDataBase> GetEnumerator()
		{
			return new ReadOnlyListEnumerator<ParsedTraceDataBase>(this);
		}

		public IEnumerator GetEnumerator_NonGeneric()
		{
			return new ReadOnlyListEnumerator<ParsedTraceDataBase>(this);
		}

		IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return this.GetEnumerator_NonGeneric();
		}

		private void CheckMutex()
		{
		}

		private void Dispose1()
		{
			CacheGeneric<int, ParsedTraceDataBase> mCache = this.m_cache;
			if (mCache != null)
			{
				((IDisposable)mCache).Dispose();
				this.m_cache = null;
			}
			if (this.m_parser != null)
			{
				this.m_parser = null;
			}
			this.m_msgs = null;
			this.m_msgs_start_list = null;
			this.m_msgs_combined_start_list = null;
		}

		protected void Dispose(bool disposing)
		{
			if (!disposing)
			{
				return;
			}
			this.Dispose1();
		}

		public void Dispose()
		{
			this.Dispose(true);
			GC.SuppressFinalize(this);
		}
	}

	public sealed partial class TracerStartReferencesList : IDisposable
	{
		/// <summary>
		/// The literals 1024, 1048576 and 8 in the methods below are these quantities: one file
		/// holds 1024 chunks of 1024 eight-byte items.
		/// </summary>
		private const int ITEMS_PER_CHUNK = 1024;

		private const int CHUNKS_PER_FILE = 1024;

		private const int ITEMS_PER_FILE = 1048576;

		private const int ITEM_SIZE = 8;

		private string m_temp_path;

		/// <summary>
		/// Temp file path for each file, keyed by the absolute element index at which that file
		/// starts (a multiple of 1048576).
		/// </summary>
		private Dictionary<long, string> m_temp_file_names;

		private FileStream m_file_write;

		/// <summary>
		/// Absolute index of the next element Add will store; Add increments it.
		/// </summary>
		private long m_add_next_element_index;

		/// <summary>
		/// Absolute index of logical element 0; Count is the difference between the two counters.
		/// </summary>
		private long m_number_of_removed_elements;

		/// <summary>
		/// The chunk currently being filled, held only in memory until it holds 1024 items.
		/// </summary>
		private long[] m_write_chunk_cache;

		private CacheGeneric<long, long[]> m_read_chunk_cache;

		/// <summary>
		/// Example: with 1000 removed elements, index 30 is absolute 1030, which is chunk 1, slot
		/// 6. When add_next is exactly 1024, the write chunk is chunk 1, so element 1023 is read
		/// from the file written when chunk 0 filled.
		/// </summary>
		public int this[long index]
		{
			get
			{
				if (index < 0 || index > this.Count - 1)
				{
					throw new ArgumentOutOfRangeException("index");
				}
				long num = this.m_number_of_removed_elements + index;
				long num1 = num / 1024;
				int num2 = (int)(num % 1024);
				long num3 = this.m_add_next_element_index / 1024;
				if (num1 == num3)
				{
					return (int)this.m_write_chunk_cache[num2];
				}
				long[] item = this.m_read_chunk_cache[num1];
				// A cached chunk shorter than the slot needed is read again from the file.
				if (item == null || item.Length <= num2)
				{
					item = this.ReadChunk(num1);
					this.m_read_chunk_cache.AddOrOverwrite(num1, item);
				}
				return (int)item[num2];
			}
		}

		public int Count
		{
			get
			{
				int mAddNextElementIndex;
				mAddNextElementIndex = (int)(this.m_add_next_element_index - this.m_number_of_removed_elements);
				return mAddNextElementIndex;
			}
		}

		/// <summary>
		/// Appends one value. The first Add into a file range opens a new temp file named by the
		/// current tick count. A full chunk is serialised and flushed; a full file is closed.
		/// Example: the 1,048,576th Add writes chunk 1023 and closes the file. The next Add opens a
		/// file keyed 1048576.
		/// </summary>
		public void Add(long data)
		{
			// Stops before the absolute counter would overflow.
			if (this.m_add_next_element_index == long.MaxValue)
			{
				throw new ExceptionTracerMessageList("Cannot store any additional I2C messages.");
			}
			if (this.m_file_write == null)
			{
				string str = Path.Combine(this.m_temp_path, string.Format("i2c_start_{0}.tmp", DateTime.Now.Ticks));
				this.m_file_write = new FileStream(str, FileMode.Create, FileAccess.Write, FileShare.ReadWrite);
				this.m_temp_file_names[this.m_add_next_element_index] = str;
			}
			this.m_write_chunk_cache[this.m_add_next_element_index % (long)1024] = data;
			long num = this.m_add_next_element_index + (long)1;
			this.m_add_next_element_index = num;
			long num1 = num % 1024;
			if (num1 == 0)
			{
				// 8192 bytes is 1024 items of 8 bytes, written little-endian by Int64ToArray.
				byte[] numArray = new byte[8192];
				int num2 = 0;
				do
				{
					this.Int64ToArray(numArray, this.m_write_chunk_cache[num2], num2 * 8);
					num2 = num2 + 1;
				}
				while (num2 < 1024);
				this.m_file_write.Write(numArray, 0, numArray.Length);
				this.m_file_write.Flush();
			}
			long num3 = this.m_add_next_element_index % 1048576;
			if (num3 == 0)
			{
				this.m_file_write.Close();
				this.m_file_write = null;
			}
		}

		/// <summary>
		/// Removes every current element through RemoveBackend and empties the read cache so no
		/// stale chunk survives.
		/// </summary>
		public void Clear()
		{
			this.RemoveBackend(this.Count);
			this.m_read_chunk_cache.Clear();
		}

		/// <summary>
		/// Overwrites logical element 0. In the write chunk only memory changes, since the chunk
		/// reaches disk when it fills. Otherwise the cached copy and the file are both patched.
		/// Example: 1,050,000 removed elements uses file key 1,048,576 and byte offset 1424 × 8 =
		/// 11392.
		/// </summary>
		public void ChangeFront(long data)
		{
			if (this.Count == 0)
			{
				throw new ArgumentOutOfRangeException();
			}
			long mNumberOfRemovedElements = this.m_number_of_removed_elements;
			long num = mNumberOfRemovedElements / 1024;
			int num1 = (int)(mNumberOfRemovedElements % 1024);
			if (num == this.m_add_next_element_index / 1024)
			{
				this.m_write_chunk_cache[num1] = data;
				return;
			}
			long mNumberOfRemovedElements1 = mNumberOfRemovedElements / 1048576 * 1048576;
			int num2 = (int)(mNumberOfRemovedElements % 1048576 * 8);
			long[] item = this.m_read_chunk_cache[num];
			if (item != null)
			{
				item[num1] = data;
			}
			FileStream fileStream = new FileStream(this.m_temp_file_names[mNumberOfRemovedElements1], FileMode.Open, FileAccess.Write, FileShare.ReadWrite);
			try
			{
				fileStream.Seek((long)num2, SeekOrigin.Begin);
				byte[] numArray = new byte[8];
				this.Int64ToArray(numArray, data, 0);
				fileStream.Write(numArray, 0, 8);
			}
			finally
			{
				fileStream.Close();
			}
		}

		private void DisposeBackend()
		{
			this.ReleaseBackend();
		}

		/// <summary>
		/// Both paths release the backend.
		/// </summary>
		protected void Dispose(bool disposing)
		{
			if (!disposing)
			{
				this.ReleaseBackend();
				return;
			}
			this.DisposeBackend();
		}

		public void Dispose()
		{
			this.Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Returns the index of the largest element not above value. A value below the first
		/// element gives 0, and one above the last gives the last index. Example:
		/// [0,100,200,300,400] with 299 narrows to slots 2 and 3; 299 &lt; 300, so 2 is returned.
		/// An empty list throws.
		/// </summary>
		public int GetLowerBound(long value)
		{
			if (this.Count == 0)
			{
				throw new ArgumentOutOfRangeException();
			}
			int num = 0;
			int count = this.Count - 1;
			while (true)
			{
				int num1 = count - num;
				if (num1 == 1)
				{
					break;
				}
				int num2 = num1 / 2 + num;
				long item = this[num2];
				if (item < value)
				{
					num = num2;
				}
				else if (item <= value)
				{
					return num2;
				}
				else
				{
					count = num2;
				}
				if (num >= count)
				{
					// One element leaves both bounds at 0, and the loop ends here.
					return Math.Min(num, this.Count - 1);
				}
			}
			// Bounds are adjacent: prefer the upper slot only when value reaches it.
			int num3 = (value != this[num] ? (value >= this[count] ? count : num) : num);
			return num3;
		}

		/// <summary>
		/// Little-endian: byte i of the output holds bits 8i to 8i+7, so 0x0102 is written as 02 01
		/// followed by six zero bytes.
		/// </summary>
		private void Int64ToArray(byte[] result, long data, int offset)
		{
			unchecked
			{
				int num = 0;
				int num1 = 0;
				do
				{
					result[num + offset] = (byte)(data >> num1);
					num = num + 1;
					num1 = num1 + 8;
				}
				while (num1 < 64);
			}
		}

		/// <summary>
		/// Inverse of Int64ToArray for the same little-endian layout.
		/// </summary>
		private long ArrayToInt64(byte[] data, int offset)
		{
			long num = 0;
			int num1 = 0;
			int num2 = 0;
			do
			{
				num = num | (long)data[num2 + offset] << num1;
				num2 = num2 + 1;
				num1 = num1 + 8;
			}
			while (num1 < 64);
			return num;
		}

		/// <summary>
		/// Asking for more than Count throws before anything is removed.
		/// </summary>
		public void RemoveFront(long count)
		{
			if (this.Count < count)
			{
				throw new ArgumentOutOfRangeException("count");
			}
			this.RemoveBackend(count);
		}

		/// <summary>
		/// Loads chunk chunk_idx from its temp file. Example: chunk 1025 starts at absolute
		/// 1,049,600, lies in file 1,048,576 and begins at byte (1,049,600 − 1,048,576) × 8 = 8192.
		/// Fewer than 1024 items come back when the file ends sooner, and a short read throws
		/// ExceptionTracerMessageListIo.
		/// </summary>
		private long[] ReadChunk(long chunk_idx)
		{
			long[] numArray = null;
			long num = chunk_idx * (long)1024;
			long num1 = num / 1048576 * 1048576;
			int num2 = (int)((num - num1) * 8);
			FileStream fileStream = new FileStream(this.m_temp_file_names[num1], FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
			try
			{
				long num3 = (long)num2;
				fileStream.Seek(num3, SeekOrigin.Begin);
				int num4 = (int)((fileStream.Length - num3) / 8);
				if (num4 > 1024)
				{
					num4 = 1024;
				}
				numArray = new long[num4];
				byte[] numArray1 = new byte[num4 * 8];
				if (fileStream.Read(numArray1, 0, numArray1.Length) != numArray1.Length)
				{
					throw new ExceptionTracerMessageListIo("Failed to read temp file.");
				}
				int num5 = 0;
				while (num5 < num4)
				{
					numArray[num5] = this.ArrayToInt64(numArray1, num5 * 8);
					num5 = num5 + 1;
				}
			}
			finally
			{
				fileStream.Close();
			}
			return numArray;
		}
	}
    }
  }
}
