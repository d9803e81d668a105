using System;
using System.Collections.Generic;
using System.Text;

namespace brabevex.I2cApi.DotNet
{
	public sealed class IrdTraceFormatter : IReadOnlyList<IrdTraceFormatterMessage>, IDisposable
	{
		public enum RawDataFormatStyle
		{
			RAW_DATA_FORMAT_ESCAPE = 1, /* with escaped NACK */
			RAW_DATA_FORMAT_ASCII = 0   /* with '!' for last acked byte */
		}

		/* container class holding the message memory */
		private IrdTraceValueList m_msgs;

		/* parsed ird plug in data holder */
		private PlugInTraceParser m_plugin_parser;

		/* to get fast access to underlying raw message list */
		private TracerMessageList m_raw_msgs;

		/* message cache */
		private CacheGeneric<int, IrdTraceFormatterMessage> m_cache;

		/* incomplete message at the end of list. not saved */
		private IrdTraceFormatterMessage m_incomplete_msg;

		/* index of incomplete message */
		private int m_incomplete_msg_idx;

		/* last element index in message list when incomplete message was generated */
		private int m_last_element_index;

		/* see I2cAddressesAs8Bit */
		private bool m_i2c_addr_8bit;

		/* see I2cAddressesAsHex */
		private bool m_i2c_addr_hex;

		/* see DataAsHex */
		private bool m_data_hex;

		/* see ValueRegisterNames */
		private bool m_value_reg_names;

		/* performance optimization */
		private TracerStartReferencesList m_comb_start_references;

		/* raw data format style */
		private RawDataFormatStyle m_raw_data_format;

		/* constructor and destructor */
		/// <summary>
		/// Constructor.
		/// </summary>
		public IrdTraceFormatter(IrdTraceValueList msgs, int cache_size)
		{
			m_msgs = msgs;
			m_cache = new CacheGeneric<int, IrdTraceFormatterMessage>();
			m_cache.Limit = cache_size;
			m_incomplete_msg = null;
			m_last_element_index = -1;
			m_incomplete_msg_idx = -1;

			m_i2c_addr_8bit = false;
			m_i2c_addr_hex = true;
			m_data_hex = true;
			m_raw_data_format = RawDataFormatStyle.RAW_DATA_FORMAT_ASCII;
			m_value_reg_names = false;

			// Start references and the raw list are captured once. Cache keys and the
			// incomplete-message check both depend on these being the same live list that the
			// message list parses.
			m_comb_start_references = m_msgs.GetParsedTracerMessageList().GetTracerMessageList().CombinedStartReferences;

			m_raw_msgs = m_msgs.GetParsedTracerMessageList().GetTracerMessageList();

			m_plugin_parser = new PlugInTraceParser(m_msgs.GetParsedTracerMessageList(), m_msgs.GetHardwareInfo(), m_msgs.GetIrdMap());

			/* register callbacks */
			m_msgs.GetIrdMap().MappingChanged += IrdMapChangedHandler;
		}

		/// <summary>
		/// Dispose the message formatter.
		/// </summary>
		private void dispose()
		{
			/* unregister callbacks */
			if (m_msgs != null)
			{
				// The formatter is subscribed to the map's event in the constructor. Unsubscribing
				// here keeps the map from holding this formatter alive and calling into it after
				// disposal.
				m_msgs.GetIrdMap().MappingChanged -= IrdMapChangedHandler;
			}

			/* free all managed and unmanaged sources */
			if (m_plugin_parser != null)
			{
				m_plugin_parser.Dispose();
				m_plugin_parser = null;
			}
			if (m_cache != null)
			{
				m_cache.Dispose();
				m_cache = null;
			}

			m_raw_msgs = null;
			m_comb_start_references = null;

			m_msgs = null;
			m_incomplete_msg = null;
		}
		/* public member functions (C++/CLI internal) */
		/// <summary>
		/// Try to lock the formatter's mutex.
		/// Please call <see cref="MutexExit"/> when you are done.
		/// </summary>
		public bool MutexEnter(TimeSpan timeout)
		{
			// Locking is delegated to the message list, so the formatter and the list share one
			// mutex. Every successful enter must be matched by MutexExit.
			return m_msgs.MutexEnter(timeout);
		}

		/// <summary>
		/// Lock the formatter's mutex.
		/// Please call <see cref="MutexExit"/> when you are done.
		/// </summary>
		public void MutexEnter()
		{
			m_msgs.MutexEnter();
		}

		/// <summary>
		/// Unlock the formatter's mutex.
		/// </summary>
		public void MutexExit()
		{
			m_msgs.MutexExit();
		}

		/* public properties */
		/// <summary>
		/// Set true to show I2C addresses with read and write bit, meaning I2C addresses are printed as 8-bit.
		/// </summary>
		public bool I2cAddressesAs8Bit
		{
			get { return m_i2c_addr_8bit; }
			set
			{
				if (value != m_i2c_addr_8bit)
				{
					m_i2c_addr_8bit = value;
					ClearCache();
				}
			}
		}

		/// <summary>
		/// Set true to show I2C addresses as hexadecimal number, false for decimal.
		/// </summary>
		public bool I2cAddressesAsHex
		{
			get { return m_i2c_addr_hex; }
			set
			{
				if (value != m_i2c_addr_hex)
				{
					m_i2c_addr_hex = value;
					ClearCache();
				}
			}
		}

		/// <summary>
		/// Set true to show data values as hexadecimal number, false for decimal.
		/// </summary>
		public bool DataAsHex
		{
			get { return m_data_hex; }
			set
			{
				if (value != m_data_hex)
				{
					m_data_hex = value;
					ClearCache();
				}
			}
		}

		/// <summary>
		/// Set raw data format style.
		/// </summary>
		public RawDataFormatStyle RawDataFormat
		{
			get { return m_raw_data_format; }
			set
			{
				if (value != m_raw_data_format)
				{
					m_raw_data_format = value;
					ClearCache();
				}
			}
		}

		/// <summary>
		/// Set true to show register names instead of numbers with value messages
		/// </summary>
		public bool ValueRegisterNames
		{
			get { return m_value_reg_names; }
			set
			{
				if (value != m_value_reg_names)
				{
					m_value_reg_names = value;
					ClearCache();
				}
			}
		}

		/// <summary>
		/// Returns the total number of *formatted* messages the getter-methods can return messages from.
		/// </summary>
		public int Count
		{
			get
			{
				int msg_cnt = m_msgs.Count;

				/* clear cache if the message list is empty */
				if (msg_cnt == 0)
				{
					// An empty list means the underlying trace was cleared, so any cached
					// formatting, including the incomplete last message, no longer belongs to any
					// message.
					ClearCache();
				}

				return msg_cnt;
			}
		}

		/// <summary>
		/// Indexer for accessing the *formatted* messages.
		/// </summary>
		/// <param name="index">Message index.</param>
		/// <returns>Lazy evaluated structure holding all formattings.</returns>
		public IrdTraceFormatterMessage this[int index]
		{
			get
			{
				// Each part is filled lazily and only once, with null meaning not yet formatted.
				// The backends never return null, so a filled part is not recomputed until the
				// cache is cleared.
				IrdTraceFormatterMessage msg = GetMessageFromCache(index);
				if (msg.MsgTime == null)
				{
					msg.MsgTime = GetMsgTimeBackend(index);
				}
				if (msg.ToPrevMsgTime == null)
				{
					msg.ToPrevMsgTime = GetToPrevMsgTimeBackend(index);
				}
				if (msg.RawMsg == null)
				{
					msg.RawMsg = GetRawMsgBackend(index);
				}
				if (msg.RegisterMsg == null)
				{
					msg.RegisterMsg = GetRegisterMsgBackend(index);
				}
				if (msg.ValueMsg == null)
				{
					msg.ValueMsg = GetValueMsgBackend(index);
				}
				if (msg.PluginMsg == null)
				{
					msg.PluginMsg = GetPlugInMsgBackend(index);
				}
				return msg;
			}
		}

		/// <summary>
		/// Get message list's IRD map.
		/// </summary>
		public IrdMap GetIrdMap()
		{
			return m_msgs.GetIrdMap();
		}

		/// <summary>
		/// Get message list's hardware info
		/// </summary>
		public HardwareInfo GetHardwareInfo()
		{
			return m_msgs.GetHardwareInfo();
		}

		/// <summary>
		/// Get absolute time at message.
		/// </summary>
		/// <param name="index">Message index.</param>
		/// <param name="abs_time_offset">Absolute time.</param>
		/// <returns>Time stamp in HH:MM format.</returns>
		public string GetAbsTime(int index, ulong abs_time_offset)
		{
			IrdTraceValueDataContainer msg = m_msgs.GetItem(index);
			return TimestampDiff2String(abs_time_offset, msg.StartTimestamp);
		}

		/// <summary>
		/// Get absolute time complete to microseconds.
		/// </summary>
		/// <param name="index">Message index.</param>
		/// <param name="abs_time_offset">Absolute time.</param>
		/// <returns>Time stamp in HH:MM:SS:MS:US format.</returns>
		public string GetAbsTimeComplete(int index, ulong abs_time_offset)
		{
			IrdTraceValueDataContainer msg = m_msgs.GetItem(index);
			return TimestampDiff2StringComplete(abs_time_offset, msg.StartTimestamp);
		}

		/// <summary>
		/// Get time between message start and stop time.
		/// </summary>
		/// <param name="index">Message index.</param>
		/// <returns>Time stamp in HH:MM format or empty string.</returns>
		public string GetMsgTime(int index)
		{
			IrdTraceFormatterMessage msg = GetMessageFromCache(index);
			if (msg.MsgTime == null)
			{
				msg.MsgTime = GetMsgTimeBackend(index);
			}
			return msg.MsgTime;
		}

		/// <summary>
		/// Get time between this message's start time and to previous message's stop time.
		/// </summary>
		/// <param name="index">Message index.</param>
		/// <returns>Time stamp in HH:MM format or empty string.</returns>
		public string GetToPrevMsgTime(int index)
		{
			IrdTraceFormatterMessage msg = GetMessageFromCache(index);
			if (msg.ToPrevMsgTime == null)
			{
				msg.ToPrevMsgTime = GetToPrevMsgTimeBackend(index);
			}
			return msg.ToPrevMsgTime;
		}

		/// <summary>
		/// Get raw sub message strings.
		/// </summary>
		/// <param name="index">Message index.</param>
		/// <returns>Array of sub message strings obeying the structure.</returns>
		public RawSubMessageBase[] GetRawMsg(int index)
		{
			IrdTraceFormatterMessage msg = GetMessageFromCache(index);
			if (msg.RawMsg == null)
			{
				msg.RawMsg = GetRawMsgBackend(index);
			}
			return msg.RawMsg;
		}

		/// <summary>
		/// Get register messages.
		/// </summary>
		/// <param name="index">Message index.</param>
		/// <returns>Array of register message structures. One element for each register message.</returns>
		public RegisterMessageBase[] GetRegisterMsg(int index)
		{
			IrdTraceFormatterMessage msg = GetMessageFromCache(index);
			if (msg.RegisterMsg == null)
			{
				msg.RegisterMsg = GetRegisterMsgBackend(index);
			}
			return msg.RegisterMsg;
		}

		/// <summary>
		/// Get value messages.
		/// </summary>
		/// <param name="index">Message index.</param>
		/// <returns>Array of value message structures. One element for each value message.</returns>
		public ValueMessageBase[] GetValueMsg(int index)
		{
			IrdTraceFormatterMessage msg = GetMessageFromCache(index);
			if (msg.ValueMsg == null)
			{
				msg.ValueMsg = GetValueMsgBackend(index);
			}
			return msg.ValueMsg;
		}

		/// <summary>
		/// Get plug in messages.
		/// </summary>
		/// <param name="index">Message index.</param>
		/// <returns>Array of plug in message structures. One element for each plug in message.</returns>
		public PlugInMessageBase[] GetPlugInMsg(int index)
		{
			IrdTraceFormatterMessage msg = GetMessageFromCache(index);
			if (msg.PluginMsg == null)
			{
				msg.PluginMsg = GetPlugInMsgBackend(index);
			}
			return msg.PluginMsg;
		}

		/* public member functions (C#) */
		/// <summary>
		/// Returns an enumerator that iterates through the collection. This method is recommended.
		/// </summary>
		public IEnumerator<IrdTraceFormatterMessage> GetEnumerator()
		{
			return new ReadOnlyListEnumerator<IrdTraceFormatterMessage>(this);
		}

		/// <summary>
		/// Returns an enumerator that iterates through the collection. This method is only here
		/// so this class can compile against .NET 1.1 but preferably use GetEnumerator() in this
		/// Framework.
		/// </summary>
		public System.Collections.IEnumerator GetEnumerator_NonGeneric()
		{
			return new ReadOnlyListEnumerator<IrdTraceFormatterMessage>(this);
		}
		#region Non-Generic Interfaces
		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return this.GetEnumerator_NonGeneric();
		}
		#endregion

		/* private member functions (C#) */
		/// <summary>
		/// Message list triggers call to this method if its ird map has changed. Incomplete
		/// message at end of list is not affected.
		/// </summary>
		private void IrdMapChangedHandler(object ird_map, EventArgs args)
		{
			// Alias and register names come from the IRD map, so all cached formatting must be
			// rebuilt when the mapping changes.
			ClearCache();
		}

		/// <summary>
		/// Clear formatting cache and incomplete message.
		/// </summary>
		private void ClearCache()
		{
			// Every option setter calls this, because cached strings were built with the old
			// address, data and register-name settings and would otherwise keep showing them.
			m_cache.Clear();
			m_incomplete_msg = null;
			m_last_element_index = -1;
			m_incomplete_msg_idx = -1;
		}

		/// <summary>
		/// Get formatting structure for a message from cache. If not available, a new one is
		/// created and stored/returned with all formattings removed. When index is last formatting
		/// instance in cache, message is not inserted because it could change the next time it is
		/// read.
		/// </summary>
		/// <param name="index">Message index.</param>
		/// <returns>Final formatting structure.</returns>
		private IrdTraceFormatterMessage GetMessageFromCache(int index)
		{
			// The cache is keyed by the message's combined start reference, not by its list index,
			// so a cached entry stays tied to the same bus data if the list index of a message
			// shifts.
			int cache_key = m_comb_start_references[index];
			IrdTraceFormatterMessage cache_value = m_cache[cache_key];

			//replacement for m_cache.Get - it does not seem to work correctly
			if (cache_value == null)
			{
				if (index == m_incomplete_msg_idx)
				{
					// If the raw list has gained elements since the incomplete message was
					// formatted, its formatting may be stale, so it is dropped and rebuilt from
					// scratch below.
					if (m_last_element_index != m_raw_msgs.LastElementIndex)
					{
						m_incomplete_msg = null;
						m_last_element_index = -1;
						m_incomplete_msg_idx = -1;
					}
					else
					{
						cache_value = m_incomplete_msg;
					}
				}

				if (cache_value == null)
				{
					cache_value = new IrdTraceFormatterMessage();

					// Only messages that have a successor are cached. The last message can still
					// grow as raw data arrives, so it is held in m_incomplete_msg instead,
					// together with the raw list's last element index at the time it was created.
					if (index + 1 < m_comb_start_references.Count)
					{
						m_cache.Add(cache_key, cache_value);
					}
					else
					{
						m_incomplete_msg_idx = index;
						m_last_element_index = m_raw_msgs.LastElementIndex;
						m_incomplete_msg = cache_value;
					}
				}
			}

			return cache_value;
		}

		/// <summary>
		/// Conversion of time stamp difference to readable string.
		/// </summary>
		private string TimestampDiff2String(ulong ts_1, ulong ts_2)
		{
			// ulong.MaxValue marks a missing timestamp. Returning an empty string avoids an
			// unsigned subtraction that would wrap around to a huge difference.
			if (ts_1 == ulong.MaxValue)
			{
				return "";
			}
			if (ts_2 == ulong.MaxValue)
			{
				return "";
			}
			// The difference is ts_2 - ts_1, so callers pass the earlier timestamp first.
			ParsedTimestamp diff = new ParsedTimestamp(ts_2 - ts_1, m_msgs.GetHardwareInfo().TimestampTimebase);
			return diff.ToString();
		}

		/// <summary>
		/// Conversion of time stamp difference to readable string with up to 3 digits, depending
		/// on hardware time base's resolution.
		/// </summary>
		private string TimestampDiff2StringComplete(ulong ts_1, ulong ts_2)
		{
			if (ts_1 == ulong.MaxValue)
			{
				return "";
			}
			if (ts_2 == ulong.MaxValue)
			{
				return "";
			}

			ParsedTimestamp.TimeResolution maxres;

			// The finest printed unit follows the tick rate. For example, a 1 MHz timebase
			// (1000000 ticks per second) is above 100000 but not above 100000000, so output stops
			// at microseconds.
			if (m_msgs.GetHardwareInfo().TimestampTimebase > 100000000)
			{
				maxres = ParsedTimestamp.TimeResolution.NANOSECONDS;
			}
			else if (m_msgs.GetHardwareInfo().TimestampTimebase > 100000)
			{
				maxres = ParsedTimestamp.TimeResolution.MICROSECONDS;
			}
			else if (m_msgs.GetHardwareInfo().TimestampTimebase > 100)
			{
				maxres = ParsedTimestamp.TimeResolution.MILLISECONDS;
			}
			else
			{
				maxres = default(ParsedTimestamp.TimeResolution);
			}

			ParsedTimestamp diff = new ParsedTimestamp(ts_2 - ts_1, m_msgs.GetHardwareInfo().TimestampTimebase);
			return diff.ToStringTimecode(maxres);
		}

		/// <summary>
		/// Time between message start and stop.
		/// </summary>
		private string GetMsgTimeBackend(int index)
		{
			IrdTraceValueDataContainer msg = m_msgs.GetItem(index);
			return TimestampDiff2String(msg.StartTimestamp, msg.StopTimestamp);
		}

		/// <summary>
		/// Time between message start and previous message's stop.
		/// </summary>
		private string GetToPrevMsgTimeBackend(int index)
		{
			// The first message has no predecessor, so no gap can be computed.
			if (index < 1)
			{
				return "";
			}

			IrdTraceValueDataContainer prev_msg = m_msgs.GetItem(index - 1);
			IrdTraceValueDataContainer current_msg = m_msgs.GetItem(index);

			if ((current_msg.StartTimestamp != ulong.MaxValue) && (prev_msg.StopTimestamp != ulong.MaxValue))
			{
				return TimestampDiff2String(prev_msg.StopTimestamp, current_msg.StartTimestamp);
			}

			return "";
		}

		/// <summary>
		/// Convert escaped data.
		/// </summary>
		private string GetDataOfRawSubMsg_AsciiStyle(ParsedTraceData sub_msg)
		{
			StringBuilder builder = new StringBuilder();
			int num_nack = 0;

			for (int i = 0; i < sub_msg.Data.Length; i++)
			{
				if (m_data_hex)
				{
					builder.AppendFormat("{0:X2}", sub_msg.Data[i]);
				}
				else
				{
					// Decimal bytes are padded to width 3 so that columns line up, with values
					// ranging from 0 to 255.
					builder.Append(sub_msg.Data[i].ToString().PadLeft(3, ' '));
				}

				// NackPos must be sorted ascending, because only the next expected position is
				// compared against i. The '!' replaces the separating space after that byte.
				if ((num_nack < sub_msg.NackPos.Length) && (i == sub_msg.NackPos[num_nack]))
				{
					builder.Append("!");
					num_nack++;
				}
				else if ((i + 1) < sub_msg.Data.Length)
				{
					builder.Append(" ");
				}
			}

			return builder.ToString();
		}

		/// <summary>
		/// Convert escaped data with escaped NACK.
		/// </summary>
		private string GetDataOfRawSubMsg_EscapeStyle(ParsedTraceData sub_msg)
		{
			StringBuilder builder = new StringBuilder();
			int num_nack = 0;
			int esc_mode = 0;

			for (int i = 0; i < sub_msg.Data.Length; i++)
			{
				// Escape markers are emitted only when the run type changes: "\1" starts a run of
				// acked bytes and "\2" a run of NACKed bytes. Example: data 01 02 03 with a NACK
				// at index 2 gives "\101 02 \203".
				if ((num_nack < sub_msg.NackPos.Length) && (i == sub_msg.NackPos[num_nack]))
				{
					if (esc_mode != 2)
					{
						builder.Append("\\2");
						esc_mode = 2;
					}
					num_nack++;
				}
				else
				{
					if (esc_mode != 1)
					{
						builder.Append("\\1");
						esc_mode = 1;
					}
				}

				if (m_data_hex)
				{
					builder.AppendFormat("{0:X2}", sub_msg.Data[i]);
				}
				else
				{
					builder.Append(sub_msg.Data[i].ToString().PadLeft(3, ' '));
				}

				int index = i + 1;
				if (index < sub_msg.Data.Length)
				{
					builder.Append(" ");
				}
			}

			return builder.ToString();
		}

		/// <summary>
		/// Raw data string.
		/// </summary>
		private string GetDataOfRawSubMsg(ParsedTraceData sub_msg)
		{
			if (m_raw_data_format == RawDataFormatStyle.RAW_DATA_FORMAT_ASCII)
			{
				return GetDataOfRawSubMsg_AsciiStyle(sub_msg);
			}

			//"Escape"
			return GetDataOfRawSubMsg_EscapeStyle(sub_msg);
		}

		/// <summary>
		/// Raw sub message's address.
		/// </summary>
		private void GetI2cAddressOfRawSubMsg(ParsedTraceData sub_msg, RawSubMessage result)
		{
			bool true_that = true;
			if (sub_msg.AddressStatus == ParsedTraceData.I2cAddressStatus.I2C_ADDRESS_NOT_AVAILABLE)
			{
				result.I2cAddr = "";
				result.I2cAddrType = "";
				result.I2cAddrAlias = "";
				return;
			}

			uint uint_addr = sub_msg.Address.Address;

			if (!sub_msg.Address.IsTenBitAddress)
			{
				/* show R/W bit */
				if (m_i2c_addr_8bit == true_that)
				{
					// The 7-bit address is shifted left by one to show the 8-bit form with the R/W
					// bit as zero. For example, 0x50 is shown as 0xA0.
					uint_addr = uint_addr << 1;
					result.I2cAddrType = "8";
				}
				else
				{
					result.I2cAddrType = "7";
				}

				/* hex/dec */
				if (m_i2c_addr_hex == true_that) /* hex */
				{
					result.I2cAddr = String.Format("0x{0:X2}", uint_addr);
				}
				else /* dec */
				{
					result.I2cAddr = uint_addr.ToString("D3");
				}
			}
			else
			{
				/* completeness */
				if (sub_msg.AddressComplete != ParsedTraceData.I2cAddressComplete.I2C_ADDRESS_MISSING_10BIT_LSB)
				{
					/* hex/dec */
					if (m_i2c_addr_hex == true_that) /* hex */
					{
						result.I2cAddr = String.Format("0x{0:X3}", uint_addr);
					}
					else /* dec */
					{
						result.I2cAddr = uint_addr.ToString("D4");
					}
				}
				else
				{
					/* incomplete 10-bit address */
					if (m_i2c_addr_hex == true_that) /* hex */
					{
						/* use XX for missing LSBs */
						result.I2cAddr = String.Format("0x{0}XX", uint_addr.ToString("X3").Substring(0, 1));
					}
					else /* dec */
					{
						result.I2cAddr = "XXXX";
					}
				}
				result.I2cAddrType = "10";
			}

			/* alias */
			if (sub_msg.AddressComplete == ParsedTraceData.I2cAddressComplete.I2C_ADDRESS_COMPLETE)
			{
				result.I2cAddrAlias = m_msgs.GetIrdMap().GetAlias(sub_msg.Address);
			}
			else
			{
				result.I2cAddrAlias = "";
			}
		}

		/// <summary>
		/// I2C error message.
		/// </summary>
		private RawSubMessageError GetRawSubMsgBackend(ParsedTraceDataError sub_msg)
		{
			RawSubMessageError result = new RawSubMessageError();

			switch (sub_msg.Error)
			{
				case (ParsedTraceDataError.ErrorType.I2C_PROTOCOL_ERROR):
					result.Status = "ERR";
					result.ErrorDescription = "I2C Protocol Error";
					break;
				case (ParsedTraceDataError.ErrorType.SMB_POWER_ON):
					result.Status = "";
					result.ErrorDescription = "SMB Power On";
					break;
				case (ParsedTraceDataError.ErrorType.SMB_POWER_OFF):
					result.Status = "";
					result.ErrorDescription = "SMB Power Off";
					break;
				case (ParsedTraceDataError.ErrorType.TRACER_RESTARTED):
					result.Status = "";
					result.ErrorDescription = "Tracer Restarted";
					break;
				default:
					result.Status = "ERR";
					result.ErrorDescription = "Unknown";
					break;
			}

			return result;
		}

		/// <summary>
		/// I2C bus message.
		/// </summary>
		private RawSubMessage GetRawSubMsgBackend(ParsedTraceData sub_msg)
		{
			RawSubMessage result = new RawSubMessage();

			switch (sub_msg.AddressStatus)
			{
				case (ParsedTraceData.I2cAddressStatus.I2C_ADDRESS_NOT_AVAILABLE):
					// A transfer without an address is flagged as an error unless it is high
					// speed. No address is expected there, which appears to be the high-speed
					// master code case.
					if (sub_msg.Speed != ParsedTraceData.BusSpeed.HIGH_SPEED)
					{
						result.Status = "ERR";
					}
					else
					{
						result.Status = "";
					}
					break;

				case (ParsedTraceData.I2cAddressStatus.I2C_ADDRESS_NO_CONFIRMATION):
					result.Status = "";
					break;

				case (ParsedTraceData.I2cAddressStatus.I2C_ADDRESS_NACK):
					result.Status = "ADDR";
					break;

				case (ParsedTraceData.I2cAddressStatus.I2C_ADDRESS_OK):
					{
						// The address was acknowledged, but a 10-bit address missing its low byte
						// is still treated as an error.
						if (sub_msg.AddressComplete == ParsedTraceData.I2cAddressComplete.I2C_ADDRESS_MISSING_10BIT_LSB)
						{
							result.Status = "ERR";
						}
						else
						{
							if (sub_msg.NackPos.Length == 0)
							{
								result.Status = "OK";
							}
							else
							{
								result.Status = "NACK";
							}
						}
						break;
					}
				default:
					break;
			}

			switch (sub_msg.Direction)
			{
				case (ParsedTraceData.DataDirection.DIRECTION_TX):
					result.Direction = "TX";
					break;

				case (ParsedTraceData.DataDirection.DIRECTION_RX):
					result.Direction = "RX";
					break;

				default:
					result.Direction = "";
					break;
			}

			if (sub_msg.StartCond && sub_msg.StopCond)
			{
				result.StartStop = "SP";
			}
			else if (sub_msg.StartCond)
			{
				result.StartStop = "S ";
			}
			else if (sub_msg.StopCond)
			{
				result.StartStop = " P";
			}
			else
			{
				result.StartStop = "";
			}

			switch (sub_msg.Speed)
			{
				case (ParsedTraceData.BusSpeed.FULL_SPEED):
					result.Speed = "LS";
					break;

				case (ParsedTraceData.BusSpeed.HIGH_SPEED):
					result.Speed = "HS";
					break;

				default:
					result.Speed = "";
					break;
			}

			result.DataLength = System.Convert.ToString(sub_msg.Data.Length);
			result.Data = GetDataOfRawSubMsg(sub_msg);
			GetI2cAddressOfRawSubMsg(sub_msg, result);

			return result;
		}

		/// <summary>
		/// All raw sub messages.
		/// </summary>
		private RawSubMessageBase[] GetRawMsgBackend(int index)
		{
			List<RawSubMessageBase> result = new List<RawSubMessageBase>();
			ParsedTraceDataBase[] sub_msgs = m_msgs.GetItem(index).ParsedRawMsgs;

			for (int i = 0; i < sub_msgs.Length; i++)
			{
				ParsedTraceData bus_msg = (sub_msgs[i] as ParsedTraceData);
				if (bus_msg != null)
				{
					result.Add(GetRawSubMsgBackend(bus_msg));
					continue;
				}

				// Any entry that is not bus data is assumed to be an error entry. Any other
				// subtype would reach the error overload as null.
				ParsedTraceDataError error_msg = (sub_msgs[i] as ParsedTraceDataError);
				result.Add(GetRawSubMsgBackend(error_msg));
			}

			return result.ToArray();
		}

		/// <summary>
		/// Register message's I2C addressing.
		/// </summary>
		private void GetI2cAddressOfRegisterMsg(IrdTraceRegisterDataBase msg, RegisterMessageBase result)
		{
			bool true_that = true;

			result.I2cAddr = "";
			result.I2cAddrType = "";
			result.I2cAddrAlias = "";

			// With no address at all, every address field is left empty rather than null.
			if (msg.AddressComplete == ParsedTraceData.I2cAddressComplete.I2C_ADDRESS_MISSING)
			{
				return;
			}

			uint uint_addr = msg.Address.Address;

			if (!msg.Address.IsTenBitAddress)
			{
				/* show R/W bit */
				if (m_i2c_addr_8bit == true_that)
				{
					uint_addr = uint_addr << 1;
					result.I2cAddrType = "8";
				}
				else
				{
					result.I2cAddrType = "7";
				}

				/* hex/dec */
				if (m_i2c_addr_hex == true_that) /* hex */
				{
					result.I2cAddr = String.Format("0x{0:X2}", uint_addr);
				}
				else /* dec */
				{
					result.I2cAddr = uint_addr.ToString("D3");
				}
			}
			else
			{
				/* completeness */
				if (msg.AddressComplete != ParsedTraceData.I2cAddressComplete.I2C_ADDRESS_MISSING_10BIT_LSB)
				{
					/* hex/dec */
					if (m_i2c_addr_hex == true_that) /* hex */
					{
						result.I2cAddr = String.Format("0x{0:X3}", uint_addr);
					}
					else /* dec */
					{
						result.I2cAddr = uint_addr.ToString("D4");
					}
				}
				else
				{
					/* incomplete 10-bit address */
					if (m_i2c_addr_hex == true_that) /* hex */
					{
						/* use XX for missing LSBs */
						result.I2cAddr = String.Format("0x{0}XX", uint_addr.ToString("X3").Substring(0, 1));
					}
					else /* dec */
					{
						result.I2cAddr = "XXXX";
					}
				}
				result.I2cAddrType = "10";
			}

			/* alias */
			if (msg.AddressComplete == ParsedTraceData.I2cAddressComplete.I2C_ADDRESS_COMPLETE)
			{
				result.I2cAddrAlias = m_msgs.GetIrdMap().GetAlias(msg.Address);
			}
			else
			{
				result.I2cAddrAlias = "";
			}
		}

		/// <summary>
		/// Register messages.
		/// </summary>
		private RegisterMessageBase[] GetRegisterMsgBackend(int index)
		{
			List<RegisterMessageBase> result = new List<RegisterMessageBase>();
			IrdTraceRegisterDataBase[] reg_msgs = m_msgs.GetItem(index).ParsedRegisters;

			for (int i = 0; i < reg_msgs.Length; i++)
			{
				IrdTraceRegisterData reg_msg = (reg_msgs[i] as IrdTraceRegisterData);
				if (reg_msg != null)
				{
					result.Add(GetRegisterMsgBackend(reg_msg));
					continue;
				}

				IrdTraceRegisterError error_msg = (reg_msgs[i] as IrdTraceRegisterError);
				if (error_msg != null)
				{
					result.Add(GetRegisterMsgBackend(error_msg));
				}
			}

			return result.ToArray();
		}

		/// <summary>
		/// Get error description of register error.
		/// </summary>
		/// <param name="msg">Input error message.</param>
		/// <returns>Error description string.</returns>
		private RegisterMessageError GetRegisterMsgBackend(IrdTraceRegisterError msg)
		{
			RegisterMessageError result = new RegisterMessageError();

			/* addressing */
			GetI2cAddressOfRegisterMsg(msg, result);

			/* error description (strings should not be changed for test case!) */
			switch (msg.ErrorReason)
			{
				case IrdTraceRegisterError.Error.ERROR_I2C_PROTOCOL:
					result.Status = "ERR";
					result.ErrorDescription = "I2C Protocol Error";
					break;

				case IrdTraceRegisterError.Error.ERROR_SMB_POWER_ON:
					result.Status = "";
					result.ErrorDescription = "SMB Power On";
					break;

				case IrdTraceRegisterError.Error.ERROR_SMB_POWER_OFF:
					result.Status = "";
					result.ErrorDescription = "SMB Power Off";
					break;

				case IrdTraceRegisterError.Error.ERROR_TRACER_RESTARTED:
					result.Status = "";
					result.ErrorDescription = "Tracer Restarted";
					break;

				case IrdTraceRegisterError.Error.ERROR_MSG_INCOMPLETE:
					result.Status = "ERR";
					result.ErrorDescription = "Message Incomplete";
					break;

				case IrdTraceRegisterError.Error.ERROR_I2C_ADDRESS:
					result.Status = "ERR";
					// The same error code covers both cases. A complete address means the device
					// NACKed, and anything else means the address itself was not fully captured.
					if (msg.AddressComplete == ParsedTraceData.I2cAddressComplete.I2C_ADDRESS_COMPLETE)
					{
						result.ErrorDescription = "I2C Address: NACK";
					}
					else
					{
						result.ErrorDescription = "I2C Address: Missing";
					}
					break;

				case IrdTraceRegisterError.Error.ERROR_IRD_DESCRIPTION_NA:
					result.Status = "";
					result.ErrorDescription = "Unknown IC";
					break;

				case IrdTraceRegisterError.Error.ERROR_SUB_ADDR_INCOMPLETE:
					result.Status = "ERR";
					result.ErrorDescription = "Register Pointer: Incomplete";
					break;

				case IrdTraceRegisterError.Error.ERROR_SUB_ADDR_NACK:
					result.Status = "ERR";
					result.ErrorDescription = "Register Pointer: NACK";
					break;

				case IrdTraceRegisterError.Error.ERROR_SUB_ADDR_UNKNOWN:
					result.Status = "ERR";
					result.ErrorDescription = "Register Pointer: Unknown";
					break;

				case IrdTraceRegisterError.Error.ERROR_SUB_ADDR_INVALID:
					result.Status = "ERR";
					result.ErrorDescription = "Register Pointer: Invalid";
					break;

				case IrdTraceRegisterError.Error.ERROR_DATA_INCOMPLETE:
					result.Status = "ERR";
					result.ErrorDescription = "Register Data: Incomplete";
					break;

				case IrdTraceRegisterError.Error.ERROR_SMB_INVALID:
					result.Status = "ERR";
					result.ErrorDescription = "Invalid SMBus Transfer";
					break;

				case IrdTraceRegisterError.Error.ERROR_ADDITIONAL_DATA:
					result.Status = "ERR";
					result.ErrorDescription = "Additional Data Available";
					break;

				default:
					result.Status = "ERR";
					result.ErrorDescription = "Unknown";
					break;
			}

			return result;
		}

		/// <summary>
		/// Get message data of register message.
		/// </summary>
		/// <param name="msg">Input register message.</param>
		/// <returns>Register message result.</returns>
		private RegisterMessage GetRegisterMsgBackend(IrdTraceRegisterData msg)
		{
			bool that = true;
			RegisterMessage result = new RegisterMessage();

			/* adressing */
			GetI2cAddressOfRegisterMsg(msg, result);

			/* status */
			if (msg.DataOk == that)
			{
				result.Status = "OK";
			}
			else
			{
				result.Status = "NACK";
			}

			/* pec */
			switch (msg.SmBusPec)
			{
				case IrdTraceRegisterData.Pec.PEC_NA:
					result.PecStatus = "";
					break;
				case IrdTraceRegisterData.Pec.PEC_OK:
					result.PecStatus = "OK";
					break;
				case IrdTraceRegisterData.Pec.PEC_CHECKSUM_ERROR:
					result.PecStatus = "ERR";
					break;
				case IrdTraceRegisterData.Pec.PEC_NACK:
					result.PecStatus = "NACK";
					break;
			}

			/* direction */
			switch (msg.TransferDirection)
			{
				case IrdTraceRegisterData.Direction.DIRECTION_TX:
					result.Direction = "TX";
					break;

				case IrdTraceRegisterData.Direction.DIRECTION_RX:
					result.Direction = "RX";
					break;

				case IrdTraceRegisterData.Direction.DIRECTION_TX_RX:
					result.Direction = "TX/RX";
					break;
			}

			/* register */
			result.RegValue = String.Format("0x{0:X2}", msg.Reg);
			result.RegName = msg.RegIrd.Name;

			/* data's string */
			StringBuilder builder = new StringBuilder();

			/* main part */
			for (int i = 0; i < msg.Data.Length; i++)
			{
				if (m_data_hex)
				{
					builder.AppendFormat("{0:X2}", msg.Data[i]);
				}
				else
				{
					builder.Append(msg.Data[i].ToString().PadLeft(3, ' '));
				}

				if ((i + 1) < msg.Data.Length)
				{
					builder.Append(" ");
				}
			}

			/* separator if second part is available */
			if (msg.Data2nd.Length > 0)
			{
				builder.Append(" | ");
			}

			/* "second" part */
			for (int i = 0; i < msg.Data2nd.Length; i++)
			{
				if (m_data_hex)
				{
					builder.AppendFormat("{0:X2}", msg.Data2nd[i]);
				}
				else
				{
					builder.Append(msg.Data2nd[i].ToString().PadLeft(3, ' '));
				}

				int idx = i + 1;
				if (idx < msg.Data2nd.Length)
				{
					builder.Append(" ");
				}
			}

			result.Value = builder.ToString();
			return result;
		}

		/// <summary>
		/// Get value message's I2C addressing.
		/// </summary>
		private void GetI2cAddressOfValueMsg(IrdTraceValueDataBase msg, ValueMessageBase result)
		{
			bool that = true;

			result.I2cAddr = "";
			result.I2cAddrType = "";
			result.I2cAddrAlias = "";

			// Unlike the raw and register forms, this helper leaves the alias empty instead of
			// resetting it when the address is incomplete, because the alias was already cleared
			// to "" above.
			if (msg.AddressComplete == ParsedTraceData.I2cAddressComplete.I2C_ADDRESS_MISSING)
			{
				return;
			}

			uint uint_addr = msg.Address.Address;

			if (!msg.Address.IsTenBitAddress)
			{
				/* show R/W bit */
				if (m_i2c_addr_8bit == that)
				{
					uint_addr = uint_addr << 1;
					result.I2cAddrType = "8";
				}
				else
				{
					result.I2cAddrType = "7";
				}

				/* hex/dec */
				if (m_i2c_addr_hex == that) /* hex */
				{
					result.I2cAddr = String.Format("0x{0:X2}", uint_addr);
				}
				else /* dec */
				{
					result.I2cAddr = uint_addr.ToString("D3");
				}
			}
			else
			{
				/* completeness */
				if (msg.AddressComplete != ParsedTraceData.I2cAddressComplete.I2C_ADDRESS_MISSING_10BIT_LSB)
				{
					/* hex/dec */
					if (m_i2c_addr_hex == that) /* hex */
					{
						result.I2cAddr = String.Format("0x{0:X3}", uint_addr);
					}
					else /* dec */
					{
						result.I2cAddr = uint_addr.ToString("D4");
					}
				}
				else
				{
					/* incomplete 10-bit address */
					if (m_i2c_addr_hex == that) /* hex */
					{
						/* use XX for missing LSBs */
						result.I2cAddr = String.Format("0x{0}XX", uint_addr.ToString("X3").Substring(0, 1));
					}
					else /* dec */
					{
						result.I2cAddr = "XXXX";
					}
				}
				result.I2cAddrType = "10";
			}

			/* alias */
			if (msg.AddressComplete == ParsedTraceData.I2cAddressComplete.I2C_ADDRESS_COMPLETE)
			{
				result.I2cAddrAlias = m_msgs.GetIrdMap().GetAlias(msg.Address);
			}
		}

		/// <summary>
		/// All value messages.
		/// </summary>
		private ValueMessageBase[] GetValueMsgBackend(int index)
		{
			List<ValueMessageBase> result = new List<ValueMessageBase>();
			IrdTraceValueDataBase[] msgs = m_msgs.GetItem(index).ParsedValues;

			for (int i = 0; i < msgs.Length; i++)
			{
				IrdTraceValueData val_msg = (msgs[i] as IrdTraceValueData);
				if (val_msg != null)
				{
					result.Add(GetValueMsgBackend(val_msg));
					continue;
				}

				IrdTraceValueError error_msg = (msgs[i] as IrdTraceValueError);
				if (error_msg != null)
				{
					result.Add(GetValueMsgBackend(error_msg));
				}
			}

			return result.ToArray();
		}

		/// <summary>
		/// Get error description of value message error.
		/// </summary>
		/// <param name="msg">Input error message.</param>
		/// <returns>Error description string.</returns>
		private ValueMessageError GetValueMsgBackend(IrdTraceValueError msg)
		{
			ValueMessageError result = new ValueMessageError();
			GetI2cAddressOfValueMsg(msg, result);

			switch (msg.ErrorType)
			{
				case IrdTraceValueError.Type.TYPE_REGISTER:
					{
						// Register-level errors reuse the register error texts. The value message's
						// address is passed, so that an address error tells NACK from Missing as the
						// register line does; the value message's own address is already filled in above.
						RegisterMessageError err = GetRegisterMsgBackend(new IrdTraceRegisterError(msg.ErrorRegister, msg.Address, msg.AddressComplete));
						result.ErrorDescription = err.ErrorDescription;
						result.Status = err.Status;
						break;
					}

				case IrdTraceValueError.Type.TYPE_VALUE:
					if (msg.ErrorValue == IrdTraceValueError.Error.ERROR_VALUE_INCOMPLETE)
					{
						result.ErrorDescription = "Value Incomplete";
					}
					else
					{
						result.ErrorDescription = "Unknown Error";
					}
					result.Status = "ERR";
					break;

				default:
					result.ErrorDescription = "Unknown Error";
					result.Status = "ERR";
					break;
			}

			return result;
		}

		/// <summary>
		/// Get output data of value message.
		/// </summary>
		/// <param name="msg">Input value message.</param>
		/// <returns>Value message result.</returns>
		private ValueMessage GetValueMsgBackend(IrdTraceValueData msg)
		{
			bool that = true;
			ValueMessage result = new ValueMessage();

			/* addressing */
			GetI2cAddressOfValueMsg(msg, result);

			/* status */
			result.Status = "OK";

			/* pec */
			switch (msg.SmBusPec)
			{
				case IrdTraceValueData.Pec.PEC_NA:
					result.PecStatus = "";
					break;
				case IrdTraceValueData.Pec.PEC_OK:
					result.PecStatus = "OK";
					break;
				case IrdTraceValueData.Pec.PEC_ERROR:
					result.PecStatus = "ERR";
					break;
				default:
					break;
			}

			/* direction */
			switch (msg.TransferDirection)
			{
				case IrdTraceValueData.Direction.DIRECTION_TX:
					result.Direction = "TX";
					break;

				case IrdTraceValueData.Direction.DIRECTION_RX:
					result.Direction = "RX";
					break;

				default:
					break;
			}

			/* value range */
			if (msg.ValueOutOfRange == that)
			{
				result.OutOfRange = "RANGE";
			}
			else
			{
				result.OutOfRange = "OK";
			}

			/* name of the value */
			result.Name = msg.Name;

			/* string representation of the value */
			result.Value = msg.ValueComplete;

			/* list of involved registers */
			result.Registers = new string[msg.Registers.Count];
			for (int i = 0; i < msg.Registers.Count; i++)
			{
				IrdTraceValueData.Register current_reg = msg.Registers[i];
				string reg_str = current_reg.SubAddress;
				// The register name is appended only when the ValueRegisterNames option is on, and
				// the bit range is always appended. Example: "0x10 CTRL (3:0)".
				if (string.Equals(current_reg.Name, "") == false)
				{
					if (m_value_reg_names == that)
					{
						reg_str += " " + current_reg.Name;
					}
				}

				if (string.Equals(current_reg.Bits, "") == false)
				{
					reg_str += String.Format(" ({0})", current_reg.Bits);
				}

				result.Registers[i] = reg_str;
			}

			return result;
		}

		/// <summary>
		/// Get message data of plug in message.
		/// </summary>
		/// <param name="msg">Input plug in message.</param>
		/// <param name="result">Formatted plug in message.</param>
		/// <returns>Plug in message result.</returns>
		private void GetI2cAddressOfPlugInMsg(PlugInTraceDataBase msg, PlugInMessageBase result)
		{
			bool laugh = true;

			result.I2cAddr = "";
			result.I2cAddrType = "";
			result.I2cAddrAlias = "";

			if (msg.AddressComplete == ParsedTraceData.I2cAddressComplete.I2C_ADDRESS_MISSING)
			{
				return;
			}

			uint uint_addr = msg.Address.Address;

			if (!msg.Address.IsTenBitAddress)
			{
				/* show R/W bit */
				if (m_i2c_addr_8bit == laugh)
				{
					uint_addr = uint_addr << 1;
					result.I2cAddrType = "8";
				}
				else
				{
					result.I2cAddrType = "7";
				}

				/* hex/dec */
				if (m_i2c_addr_hex == laugh) /* hex */
				{
					result.I2cAddr = String.Format("0x{0:X2}", uint_addr);
				}
				else /* dec */
				{
					result.I2cAddr = uint_addr.ToString("D3");
				}
			}
			else
			{
				/* completeness */
				if (msg.AddressComplete != ParsedTraceData.I2cAddressComplete.I2C_ADDRESS_MISSING_10BIT_LSB)
				{
					/* hex/dec */
					if (m_i2c_addr_hex == laugh) /* hex */
					{
						result.I2cAddr = String.Format("0x{0:X3}", uint_addr);
					}
					else /* dec */
					{
						result.I2cAddr = uint_addr.ToString("D4");
					}
				}
				else
				{
					/* incomplete 10-bit address */
					if (m_i2c_addr_hex == laugh) /* hex */
					{
						/* use XX for missing LSBs */
						result.I2cAddr = String.Format("0x{0}XX", uint_addr.ToString("X3").Substring(0, 1));
					}
					else /* dec */
					{
						result.I2cAddr = "XXXX";
					}
				}
				result.I2cAddrType = "10";
			}

			/* alias */
			if (msg.AddressComplete == ParsedTraceData.I2cAddressComplete.I2C_ADDRESS_COMPLETE)
			{
				result.I2cAddrAlias = m_msgs.GetIrdMap().GetAlias(msg.Address);
			}
		}

		/// <summary>
		/// All plug in messages.
		/// </summary>
		private PlugInMessageBase[] GetPlugInMsgBackend(int index)
		{
			List<PlugInMessageBase> result = new List<PlugInMessageBase>();
			// Plug-in output is parsed on demand for each index by the plug-in parser. The parser
			// is disposed together with this formatter.
			List<PlugInTraceDataBase> plugin_msgs = m_plugin_parser.Parse(index).PluginMsgs;

			foreach (PlugInTraceDataBase msg in plugin_msgs)
			{
				PlugInTraceData msg_data = (msg as PlugInTraceData);
				if (msg_data != null)
				{
					result.Add(GetPlugInMsgBackend(msg_data));
					continue;
				}

				PlugInTraceError msg_error = (msg as PlugInTraceError);
				if (msg_error != null)
				{
					result.Add(GetPlugInMsgBackend(msg_error));
				}
			}
			return result.ToArray();
		}

		/// <summary>
		/// Get error description of plug in error.
		/// </summary>
		/// <param name="msg">Input error message.</param>
		/// <returns>Error description string.</returns>
		private PlugInMessageError GetPlugInMsgBackend(PlugInTraceError msg)
		{
			PlugInMessageError result = new PlugInMessageError();

			/* addressing */
			GetI2cAddressOfPlugInMsg(msg, result);

			/* error description (strings should not be changed for test case!) */
			switch (msg.ErrorReason)
			{
				case PlugInTraceError.Error.ERROR_I2C_PROTOCOL:
					result.Status = "ERR";
					result.ErrorDescription = "I2C Protocol Error";
					break;

				case PlugInTraceError.Error.ERROR_SMB_POWER_ON:
					result.Status = "";
					result.ErrorDescription = "SMB Power On";
					break;

				case PlugInTraceError.Error.ERROR_SMB_POWER_OFF:
					result.Status = "";
					result.ErrorDescription = "SMB Power Off";
					break;

				case PlugInTraceError.Error.ERROR_TRACER_RESTARTED:
					result.Status = "";
					result.ErrorDescription = "Tracer Restarted";
					break;

				case PlugInTraceError.Error.ERROR_MSG_INCOMPLETE:
					result.Status = "ERR";
					result.ErrorDescription = "Message Incomplete";
					break;

				case PlugInTraceError.Error.ERROR_I2C_ADDRESS:
					result.Status = "ERR";
					if (msg.AddressComplete == ParsedTraceData.I2cAddressComplete.I2C_ADDRESS_COMPLETE)
					{
						result.ErrorDescription = "I2C Address: NACK";
					}
					else
					{
						result.ErrorDescription = "I2C Address: Missing";
					}
					break;

				case PlugInTraceError.Error.ERROR_PLUGIN_DESCRIPTION_NA:
					result.Status = "";
					result.ErrorDescription = "Unknown IC";
					break;

				default:
					result.Status = "ERR";
					result.ErrorDescription = "Unknown";
					break;
			}

			return result;
		}

		/// <summary>
		/// Get message data of plug in message.
		/// </summary>
		/// <param name="msg">Input error message.</param>
		/// <returns>Error description string.</returns>
		private PlugInMessage GetPlugInMsgBackend(PlugInTraceData msg)
		{
			PlugInMessage result = new PlugInMessage();

			/* addressing */
			GetI2cAddressOfPlugInMsg(msg, result);

			/* status */
			result.Status = "OK";

			/* plug in value string */
			result.Value = msg.Message;
			return result;
		}

		private void CheckMutex()
		{
		}
		#region Dispose Implementation
		protected void Dispose(bool disposing)
		{
			// Only managed cleanup is done. Without a finalizer, calling this with disposing set
			// to false does nothing.
			if (disposing)
			{
				dispose();
			}
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
		#endregion

		/// <summary>
		/// Raw sub message's base data.
		/// </summary>
		public abstract class RawSubMessageBase
		{
			private string m_status;
			public string Status { get { return m_status; } set { m_status = value; } }
		}

		/// <summary>
		/// Information of one raw message line.
		/// </summary>
		public sealed class RawSubMessage : RawSubMessageBase
		{
			private string m_datalength;
			public string DataLength { get { return m_datalength; } set { m_datalength = value; } }

			private string m_data;
			public string Data { get { return m_data; } set { m_data = value; } }

			private string m_startstop;
			public string StartStop { get { return m_startstop; } set { m_startstop = value; } }

			private string m_direction;
			public string Direction { get { return m_direction; } set { m_direction = value; } }

			private string m_speed;
			public string Speed { get { return m_speed; } set { m_speed = value; } }

			private string m_i2c_addr;
			public string I2cAddr { get { return m_i2c_addr; } set { m_i2c_addr = value; } }

			private string m_i2c_addr_type;
			public string I2cAddrType { get { return m_i2c_addr_type; } set { m_i2c_addr_type = value; } }

			private string m_i2c_alias;
			public string I2cAddrAlias { get { return m_i2c_alias; } set { m_i2c_alias = value; } }
		}

		/// <summary>
		/// Information of one raw error message.
		/// </summary>
		public sealed class RawSubMessageError : RawSubMessageBase
		{
			private string m_errordesc;
			public string ErrorDescription { get { return m_errordesc; } set { m_errordesc = value; } }
		}

		/// <summary>
		/// Register message's base data.
		/// </summary>
		public abstract class RegisterMessageBase
		{
			private string m_i2c_addr;
			public string I2cAddr { get { return m_i2c_addr; } set { m_i2c_addr = value; } }

			private string m_i2c_addr_type;
			public string I2cAddrType { get { return m_i2c_addr_type; } set { m_i2c_addr_type = value; } }

			private string m_i2c_alias;
			public string I2cAddrAlias { get { return m_i2c_alias; } set { m_i2c_alias = value; } }

			private string m_status;
			public string Status { get { return m_status; } set { m_status = value; } }
		}

		/// <summary>
		/// Information of one register line.
		/// </summary>
		public sealed class RegisterMessage : RegisterMessageBase
		{
			private string m_pec;
			public string PecStatus { get { return m_pec; } set { m_pec = value; } }

			private string m_direction;
			public string Direction { get { return m_direction; } set { m_direction = value; } }

			private string m_reg_value;
			public string RegValue { get { return m_reg_value; } set { m_reg_value = value; } }

			private string m_reg_name;
			public string RegName { get { return m_reg_name; } set { m_reg_name = value; } }

			private string m_value;
			public string Value { get { return m_value; } set { m_value = value; } }
		}

		/// <summary>
		/// Information of one register error.
		/// </summary>
		public sealed class RegisterMessageError : RegisterMessageBase
		{
			private string m_errordesc;
			public string ErrorDescription { get { return m_errordesc; } set { m_errordesc = value; } }
		}

		/// <summary>
		/// Value message's base data.
		/// </summary>
		public abstract class ValueMessageBase
		{
			private string m_i2c_addr;
			public string I2cAddr { get { return m_i2c_addr; } set { m_i2c_addr = value; } }

			private string m_i2c_addr_type;
			public string I2cAddrType { get { return m_i2c_addr_type; } set { m_i2c_addr_type = value; } }

			private string m_i2c_alias;
			public string I2cAddrAlias { get { return m_i2c_alias; } set { m_i2c_alias = value; } }

			private string m_status;
			public string Status { get { return m_status; } set { m_status = value; } }
		}

		/// <summary>
		/// Information of one value line.
		/// </summary>
		public sealed class ValueMessage : ValueMessageBase
		{
			private string m_pec;
			public string PecStatus { get { return m_pec; } set { m_pec = value; } }

			private string m_direction;
			public string Direction { get { return m_direction; } set { m_direction = value; } }

			private string m_name;
			public string Name { get { return m_name; } set { m_name = value; } }

			private string m_value;
			public string Value { get { return m_value; } set { m_value = value; } }

			private string m_out_of_range;
			public string OutOfRange { get { return m_out_of_range; } set { m_out_of_range = value; } }

			private string[] m_registers;
			public string[] Registers { get { return m_registers; } set { m_registers = value; } }
		}

		/// <summary>
		/// Information of one value error.
		/// </summary>
		public sealed class ValueMessageError : ValueMessageBase
		{
			private string m_errordesc;
			public string ErrorDescription { get { return m_errordesc; } set { m_errordesc = value; } }
		}

		/// <summary>
		/// Plug-in message's base data.
		/// </summary>
		public abstract class PlugInMessageBase
		{
			private string m_i2c_addr;
			public string I2cAddr { get { return m_i2c_addr; } set { m_i2c_addr = value; } }

			private string m_i2c_addr_type;
			public string I2cAddrType { get { return m_i2c_addr_type; } set { m_i2c_addr_type = value; } }

			private string m_i2c_alias;
			public string I2cAddrAlias { get { return m_i2c_alias; } set { m_i2c_alias = value; } }

			private string m_status;
			public string Status { get { return m_status; } set { m_status = value; } }
		}

		/// <summary>
		/// Information of one plug-in line.
		/// </summary>
		public sealed class PlugInMessage : PlugInMessageBase
		{
			private string m_value;
			public string Value { get { return m_value; } set { m_value = value; } }
		}

		/// <summary>
		/// Information of one plug-in error.
		/// </summary>
		public sealed class PlugInMessageError : PlugInMessageBase
		{
			private string m_errordesc;
			public string ErrorDescription { get { return m_errordesc; } set { m_errordesc = value; } }
		}
	}
}
