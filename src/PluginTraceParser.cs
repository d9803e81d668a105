/*
 * Produces, for one combined tracer message, a container of descriptions reported by device
 * plug-ins, along with the data classes that container holds. PlugInTraceParser.Parse holds the
 * message list's mutex and returns the container cached under the message's start reference when
 * there is one. Otherwise it copies the message parts, sets the timestamps and checks for errors.
 * Only when no error entry was added does ParseMessage ask the plug-in mapped to each address to
 * interpret that address's raw data. Entries are PlugInTraceData for plug-in text or
 * PlugInTraceError for a reason, both carrying an address and its completeness.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace brabevex.I2cApi.DotNet
{
    public sealed partial class PlugInTraceParser : IDisposable
    {
        /// <summary>
        /// Keyed by each combined message's start reference and emptied whenever the chosen device
        /// map raises MappingChanged.
        /// </summary>
        private CacheGeneric<int, PlugInTraceDataContainer> m_cache;
        /// <summary>
        /// Either the caller's map or, when the Ird license flag is off, a new empty IrdMap that
        /// only this parser holds.
        /// </summary>
        private IrdMap              m_ird_map;
        private ParsedTracerMessageList m_msgs;
        /// <summary>
        /// The parser's own clone of the caller's hardware info, assigned to each plug-in before it
        /// interprets data.
        /// </summary>
        private HardwareInfo        m_hwinfo;
        
        public PlugInTraceParser(ParsedTracerMessageList msgs, HardwareInfo hwinfo, IrdMap ird_map)
        {
            bool swi2c_is_enabled = true;

            m_msgs = msgs;
            m_hwinfo = hwinfo.Clone() as HardwareInfo;
            m_cache = new CacheGeneric<int, PlugInTraceDataContainer>();

            // With the license flag off, the caller's map is ignored, so plug-in lookups in
            // ParseMessage go to the private empty map.
            if (hwinfo.SoftwareLicenses.Ird == swi2c_is_enabled)
            {
                m_ird_map = ird_map;
            }
            else
            {
                m_ird_map = new IrdMap();
            }

            // The handler is attached to whichever map was chosen above, which is the same field
            // Dispose detaches it from.
            m_ird_map.MappingChanged += new EventHandler(IrdMapChangedHandler);
        }

        /// <summary>
        /// Only the managed path does work. A repeated call is harmless because the map and cache
        /// fields are checked and then cleared.
        /// </summary>
        private void Dispose(bool a)
        {
            if (a)
            {
                if (m_ird_map != null)
                {
                    m_ird_map.MappingChanged -= new EventHandler(IrdMapChangedHandler);
                }


                if (m_cache != null)
                {
                    m_cache.Dispose();
                    m_cache = null;
                }


                m_ird_map = null;
                m_hwinfo = null;
                m_msgs = null;
            }
        }

        /// <summary>
        /// Parses a tracer message with the given combined_msg_index.
        /// </summary>
        /// <param name="combined_msg_index">The combined msg index.</param>
        /// <returns></returns>
        public PlugInTraceDataContainer Parse(int combined_msg_index)
        {
            PlugInTraceDataContainer result = null;
            // The lock spans the cache lookup, the parse and the cache insert, and the finally
            // block releases it even if a plug-in throws.
            m_msgs.MutexEnter();
            try
            {
                TracerStartReferencesList start_references = m_msgs.GetTracerMessageList().CombinedStartReferences;
                int start_reference = start_references[combined_msg_index];

                result = m_cache[start_reference];

                if (result == null)
                {
                    result = new PlugInTraceDataContainer();
                    result.CombinedMsgIndex = combined_msg_index;
                    // ParseTimestamps and ParseErrorMessage both index the first and last parts,
                    // so the message must have at least one part.
                    ParsedTraceDataBase[] msgs = m_msgs.GetCompleteMessage(combined_msg_index);

                    result.ParsedMsgs.AddRange(msgs);

                    ParseTimestamps(result);
                    // Adds either a single ERROR_MSG_INCOMPLETE or one entry per recognised error
                    // part.
                    ParseErrorMessage(result); //If its an error message then this component will fail

                    // Plug-ins are consulted only for messages that produced no error entry.
                    if (result.PluginMsgs.Count == 0)
                    {
                        ParseMessage(result);//parse the messages
                    }

                    // Messages followed by another start reference are always cached.
                    if (combined_msg_index + 1 < start_references.Count)
                    {
                        m_cache.Add(start_reference, result);
                    }
                    else
                    {
                        // For the last message, b turns true at the first entry that is not a
                        // PlugInTraceData, and then the result stays uncached so it is parsed
                        // again on the next call.
                        bool b = false;
                        foreach(PlugInTraceDataBase a in result.PluginMsgs)
                        {
                            if(!(a is brabevex.I2cApi.DotNet.PlugInTraceData))
                            {
                                b = true;
                                break;
                            }
                        }
                        if(!b)
                            m_cache.Add(start_reference, result);
                    }
                    
                }
                else
                {
                    // The cached container is shared, so its index is set to the index the current
                    // caller asked for.
                    result.CombinedMsgIndex = combined_msg_index;
                }
            }
            finally
            {
                m_msgs.MutexExit();
            }
            return result;
        }

        /// <summary>
        /// Drops every cached container, because plug-in lookups depend on the map.
        /// </summary>
        private void IrdMapChangedHandler(object ird_map, EventArgs args)
        {
            m_cache.Clear();
        }

        /// <summary>
        /// True only for a high speed part with no data bytes that ends without a stop condition.
        /// HIGH_SPEED with 0 bytes and StopCond false gives true; the same part with one data byte,
        /// or with StopCond true, gives false.
        /// </summary>
        private bool IsHighSpeedHandle(ParsedTraceData msg)
        {
            bool stop_cond_true = true;
            if (msg.Speed != ParsedTraceData.BusSpeed.HIGH_SPEED)
            {
                return false;
            }
            if (msg.Data.Length > 0)
            {
                return false;
            }
            if (msg.StopCond != stop_cond_true)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// The incomplete check runs only when the first and last parts are both ParsedTraceData.
        /// If the first lacks a start condition or the last lacks a stop condition, a single
        /// ERROR_MSG_INCOMPLETE is added and the method returns before looking at error parts.
        /// </summary>
        private void ParseErrorMessage(PlugInTraceDataContainer result)
        {
            List<ParsedTraceDataBase> msgs = result.ParsedMsgs;
            ParsedTraceData first = msgs[0] as ParsedTraceData;
            ParsedTraceData last = msgs[msgs.Count - 1] as ParsedTraceData;

            // If either end is an error part, this check is skipped and only the loop below can
            // report.
            if (first != null && last != null)
            {
                if (!first.StartCond || !last.StopCond)
                {

                    PlugInTraceError id = new PlugInTraceError(PlugInTraceError.Error.ERROR_MSG_INCOMPLETE,
                        new I2cAddress(), ParsedTraceData.I2cAddressComplete.I2C_ADDRESS_MISSING);
                    result.PluginMsgs.Add(id);
                    return;
                }
            }
            // Each error part of a listed type adds one PlugInTraceError with a default address
            // marked missing; other error types add nothing.
            foreach (ParsedTraceDataBase msg in msgs)
            {
                ParsedTraceDataError error = msg as ParsedTraceDataError;
                if (error != null)
                {
                    switch (error.Error)
                    {
                        case (ParsedTraceDataError.ErrorType.I2C_PROTOCOL_ERROR): // protocol error
                            // set to parse errors
                            PlugInTraceError id_protocol_error = new PlugInTraceError(PlugInTraceError.Error.ERROR_I2C_PROTOCOL,
                                new I2cAddress(), ParsedTraceData.I2cAddressComplete.I2C_ADDRESS_MISSING);
                            result.PluginMsgs.Add(id_protocol_error);
                            break;
                        case (ParsedTraceDataError.ErrorType.SMB_POWER_ON): // smb power on
                            PlugInTraceError id_smb_power_on_error = new PlugInTraceError(PlugInTraceError.Error.ERROR_SMB_POWER_ON,
                                new I2cAddress(), ParsedTraceData.I2cAddressComplete.I2C_ADDRESS_MISSING);
                            result.PluginMsgs.Add(id_smb_power_on_error);
                            break;
                        case (ParsedTraceDataError.ErrorType.SMB_POWER_OFF): // smb power off
                            PlugInTraceError id_smb_power_off_error = new PlugInTraceError(PlugInTraceError.Error.ERROR_SMB_POWER_OFF,
                                new I2cAddress(), ParsedTraceData.I2cAddressComplete.I2C_ADDRESS_MISSING);
                            result.PluginMsgs.Add(id_smb_power_off_error);
                            break;
                        case (ParsedTraceDataError.ErrorType.TRACER_RESTARTED): //tracer restarted
                            PlugInTraceError id_tracer_restarted_error = new PlugInTraceError(PlugInTraceError.Error.ERROR_TRACER_RESTARTED,
                               new I2cAddress(), ParsedTraceData.I2cAddressComplete.I2C_ADDRESS_MISSING);
                            result.PluginMsgs.Add(id_tracer_restarted_error);
                            break;
                    }
                }
            }

        }

        /// <summary>
        /// One entry per address of the combined message, in message order: the description the
        /// plug-in mapped to that address gives of all its parts. High speed handle parts are
        /// skipped; an incomplete or not acknowledged address gives ERROR_I2C_ADDRESS, an address
        /// without a plug-in that supports it ERROR_PLUGIN_DESCRIPTION_NA.
        /// </summary>
        private void ParseMessage(PlugInTraceDataContainer result)
        {
            // Addresses already described, so a repeat adds nothing: parts to 0x50, 0x50, 0x68
            // give two entries.
            List<I2cAddress> parsed_addresses = new List<I2cAddress>();

            foreach (ParsedTraceDataBase part in result.ParsedMsgs)
            {
                ParsedTraceData msg = part as ParsedTraceData;
                if (msg == null || IsHighSpeedHandle(msg) || parsed_addresses.Contains(msg.Address))
                {
                    continue;
                }
                // A bad address is never added to parsed_addresses, so each such part adds its own
                // ERROR_I2C_ADDRESS entry carrying that part's completeness.
                if (msg.AddressComplete != ParsedTraceData.I2cAddressComplete.I2C_ADDRESS_COMPLETE
                    || msg.AddressStatus != ParsedTraceData.I2cAddressStatus.I2C_ADDRESS_OK)
                {
                    result.PluginMsgs.Add(new PlugInTraceError(PlugInTraceError.Error.ERROR_I2C_ADDRESS, msg.Address, msg.AddressComplete));
                    continue;
                }
                // Recorded before the plug-in lookup, so an address without a supporting plug-in
                // is reported only once.
                parsed_addresses.Add(msg.Address);

                PlugInInterface plugin = m_ird_map.GetPlugIn(msg.Address);
                // A mapped plug-in still counts as unavailable unless one of its supported address
                // ranges contains this address.
                if (plugin == null || !plugin.SupportedDevice.I2cAddresses.Exists(range => range.IsInRange(msg.Address)))
                {
                    result.PluginMsgs.Add(new PlugInTraceError(PlugInTraceError.Error.ERROR_PLUGIN_DESCRIPTION_NA, msg.Address, msg.AddressComplete));
                    continue;
                }
                // Set on every call, because the same plug-in object can be mapped to several
                // addresses and parsers.
                plugin.HardwareInfo = m_hwinfo;
                // The using block disposes the raw data view once InterpretData returns or throws.
                using (PlugInRawTraceData raw_data = new PlugInRawTraceData(m_msgs, msg.Address, result.CombinedMsgIndex))
                {
                    // The plug-in's returned string becomes a PlugInTraceData for this address,
                    // marked complete by that class's constructor.
                    result.PluginMsgs.Add(new PlugInTraceData(plugin.InterpretData(raw_data, result.CombinedMsgIndex), msg.Address));
                }
            }
        }

        /// <summary>
        /// Start comes from the first part and stop from the last, so a one-part message uses that
        /// part for both.
        /// </summary>
        private void ParseTimestamps(PlugInTraceDataContainer result)
        {
            ParsedTraceDataBase first = result.ParsedMsgs[0];
            ParsedTraceDataBase last = result.ParsedMsgs[result.ParsedMsgs.Count - 1];

            result.StartTimestamp = first.StartTimestamp;
            result.StopTimestamp = last.StopTimestamp;
        }

        #region IDispose Implementation
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion
    }

    /// <summary>
    /// This class holds all information that is reported
    /// by the plug-ins.
    /// </summary>
    public abstract class PlugInTraceDataBase
    {
        /// <summary>
        /// Error entries not tied to an address hold a default I2cAddress.
        /// </summary>
        private I2cAddress m_i2c_address;
        /// <summary>
        /// Whether that address was fully captured; PlugInTraceData always sets
        /// I2C_ADDRESS_COMPLETE.
        /// </summary>
        private ParsedTraceData.I2cAddressComplete m_i2c_address_complete;
        
        protected PlugInTraceDataBase(I2cAddress i2c_addr, ParsedTraceData.I2cAddressComplete i2c_addr_complete)
        {
            m_i2c_address = i2c_addr;
            m_i2c_address_complete = i2c_addr_complete;
        }

        /// <summary>
        /// Gets or sets the address.
        /// </summary>
        /// <value>The address.</value>
        ///     <date>8/8/2008</date>
        public I2cAddress Address
        {
            get
            {
                return m_i2c_address;
            }
            set
            {
                m_i2c_address = value;
            }
        }

        /// <summary>
        /// Gets or sets the complete.
        /// </summary>
        /// <value>The complete.</value>
        ///     <date>8/8/2008</date>
        public ParsedTraceData.I2cAddressComplete AddressComplete
        {
            get
            {
                return m_i2c_address_complete;
            }
            set
            {
                m_i2c_address_complete = value;
            }
        }
    }

    /// <summary>
    /// This class holds data that was reported by the plug-ins.
    /// </summary>
    ///     <date>22Aug2008</date>
    public sealed class PlugInTraceData : PlugInTraceDataBase
    {
        /// <summary>
        /// Text returned by the plug-in's InterpretData for this address.
        /// </summary>
        private string m_msg;

        /// <summary>
        /// Fixed to complete, since ParseMessage reaches a plug-in only for addresses that passed
        /// the completeness check.
        /// </summary>
        public PlugInTraceData(string msg, I2cAddress i2c_addr)
            : base(i2c_addr, ParsedTraceData.I2cAddressComplete.I2C_ADDRESS_COMPLETE)
        {
            m_msg = msg;
        }

        /// <summary>
        /// Gets or sets the message.
        /// </summary>
        /// <value>The message.</value>
        ///     <date>22Aug2008</date>
        public string Message
        {
            get
            {
                return m_msg;
            }
            set
            {
                m_msg = value;
            }
        }
    }

    /// <summary>
    /// This class holds any error that occured during
    /// parsing of the messages with the plug-in it failed
    /// </summary>
    ///     <date>22Aug2008</date>
    public sealed class PlugInTraceError : PlugInTraceDataBase
    {
        /// <summary>
        /// All the errors that could occur for a plugin
        /// </summary>
        public enum Error
        {
            /// <summary>
            /// The first four mirror error parts in the trace, and the last three come from the
            /// parser's own checks on message and address.
            /// </summary>
            ERROR_I2C_PROTOCOL,
            ERROR_SMB_POWER_ON,
            ERROR_SMB_POWER_OFF,
            ERROR_TRACER_RESTARTED,
            ERROR_MSG_INCOMPLETE,
            ERROR_I2C_ADDRESS,
            ERROR_PLUGIN_DESCRIPTION_NA,
        }
        private Error m_error;

        public PlugInTraceError(Error error_value, I2cAddress i2c_addr, ParsedTraceData.I2cAddressComplete i2c_addr_complete)
            : base(i2c_addr, i2c_addr_complete)
        {
            m_error = error_value;
        }

        /// <summary>
        /// Gets or sets the error.
        /// </summary>
        /// <value>The error.</value>
        ///     <date>22Aug2008</date>
        public Error ErrorReason
        {
            get
            {
                return m_error;
            }
            set
            {
                m_error = value;
            }
        }
    }

    /// <summary>
    /// This class holds the pased data for PlugInTraces
    /// </summary>
    ///     <date>1Sep2008</date>
    public sealed class PlugInTraceDataContainer
    {
        /// <summary>
        /// Rewritten on every cache hit, so it holds the index of the most recent caller, not
        /// necessarily the first one.
        /// </summary>
        private int m_combined_msg_index;
        /// <summary>
        /// Start timestamp of the first part, set by ParseTimestamps.
        /// </summary>
        private ulong m_start_timestamp;
        /// <summary>
        /// Stop timestamp of the last part, set by ParseTimestamps.
        /// </summary>
        private ulong m_stop_timestamp;
        /// <summary>
        /// The raw parts of the combined message, in message order.
        /// </summary>
        private List<ParsedTraceDataBase> m_parsed_msgs;
        /// <summary>
        /// After Parse this holds either the entries from ParseErrorMessage or those from
        /// ParseMessage, never both.
        /// </summary>
        private List<PlugInTraceDataBase> m_plugin_msgs;


        public PlugInTraceDataContainer()
        {
            // Both lists start empty rather than null, so Parse can add to them straight away.
            m_parsed_msgs = new List<ParsedTraceDataBase>();
            m_plugin_msgs = new List<PlugInTraceDataBase>();
        }

        /// <summary>
        /// Gets or sets the index of the combined MSG.
        /// </summary>
        /// <value>The index of the combined MSG.</value>
        ///     <date>1Sep2008</date>
        public int CombinedMsgIndex
        {
            get
            {
                return m_combined_msg_index;
            }
            set
            {
                m_combined_msg_index = value;
            }
        }

        /// <summary>
        /// Gets or sets the start timestamp.
        /// </summary>
        /// <value>The start timestamp.</value>
        ///     <date>1Sep2008</date>
        public ulong StartTimestamp
        {
            get
            {
                return m_start_timestamp;
            }
            set
            {
                m_start_timestamp = value;
            }
        }

        /// <summary>
        /// Gets or sets the stop timestamp.
        /// </summary>
        /// <value>The stop timestamp.</value>
        ///     <date>1Sep2008</date>
        public ulong StopTimestamp
        {
            get
            {
                return m_stop_timestamp;
            }
            set
            {
                m_stop_timestamp = value;
            }
        }

        /// <summary>
        /// Gets or sets the parsed MSGS.
        /// </summary>
        /// <value>The parsed MSGS.</value>
        ///     <date>1Sep2008</date>
        public List<ParsedTraceDataBase> ParsedMsgs
        {
            get
            {
                return m_parsed_msgs;
            }
            set
            {
                m_parsed_msgs = value;
            }
        }

        /// <summary>
        /// Gets or sets the plugin MSGS.
        /// </summary>
        /// <value>The plugin MSGS.</value>
        ///     <date>1Sep2008</date>
        public List<PlugInTraceDataBase> PluginMsgs
        {
            get
            {
                return m_plugin_msgs;
            }
            set
            {
                m_plugin_msgs = value;
            }
        }
    }
}
