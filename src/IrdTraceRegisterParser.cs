/*
 * Turns one combined tracer message into a container of parsed register entries, with a cache
 * keyed by the message's start reference. Parse holds the message list's mutex and returns a
 * cached container when one exists. Otherwise it first looks for error parts, and only when there
 * are none does it choose between the I2C and SMBus parsers, by checking whether any addressed
 * device in the map has an SMB bus type. Timestamps are then copied from the first and last parts.
 * The map's MappingChanged event empties the cache, and Dispose detaches that handler and releases
 * the cache.
 */
using System;
using System.Linq;

namespace brabevex.I2cApi.DotNet
{
    sealed class IrdTraceRegisterParser : IDisposable
    {
        private IrdTraceRegisterParserI2c  m_i2c;
        private IrdTraceRegisterParserSmb m_smb;
        /// <summary>
        /// Keyed by the start reference of a combined message, not by its index, so one container
        /// can be returned for any index that maps to the same start reference.
        /// </summary>
        private CacheGeneric<int, IrdTraceRegisterDataContainer> m_cache;

        private HardwareInfo m_hwinfo;
        private IrdMap m_ird_map;
        private ParsedTracerMessageList m_msgs;

        public IrdTraceRegisterParser(ParsedTracerMessageList msgs, IrdMap ird_map, HardwareInfo hwinfo)
        {
            m_hwinfo = hwinfo;
            m_ird_map = ird_map;
            m_msgs = msgs;
            m_i2c = new IrdTraceRegisterParserI2c(msgs, ird_map, hwinfo);
            m_smb = new IrdTraceRegisterParserSmb(msgs, ird_map, hwinfo);
            m_cache = new CacheGeneric<int, IrdTraceRegisterDataContainer>();
            // While subscribed, the map holds a reference to this parser; Dispose removes the
            // handler again.
            m_ird_map.MappingChanged += new EventHandler(IrdMapChangedHandler);
        }

        /// <summary>
        /// Only the managed path does work: it unsubscribes from the map, disposes the cache and
        /// drops every reference. A second call does nothing, because each step checks or clears
        /// its field.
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

                if (m_smb != null)
                {
                    m_smb = null;
                }
                if (m_i2c != null)
                {
                    m_i2c = null;
                }
                
                m_ird_map = null;
                m_hwinfo = null;
                m_msgs = null;
            }
        }


        public IrdMap GetIrdMap()
        {
            return m_ird_map;
        }

        public HardwareInfo GetHardwareInfo()
        {
            return m_hwinfo;
        }

        public IrdTraceRegisterDataContainer Parse(int combined_msg_index)
        {
            IrdTraceRegisterDataContainer result = null;
            // The mutex covers the start reference lookup, the cache access and the parse, and the
            // finally block releases it even when a parser throws.
            m_msgs.MutexEnter();
            try
            {
                TracerStartReferencesList start_references = m_msgs.GetTracerMessageList().CombinedStartReferences;
                int start_reference = start_references[combined_msg_index];

                result = m_cache[start_reference];

                if (result == null)
                {
                    // Error parts take priority: any non-null result here skips register parsing,
                    // even a container holding no entries.
                    result = ParseErrorMessage(combined_msg_index);
                    if (result == null)
                    {
                        if(!IsSmbTransfer(combined_msg_index))
                            result = m_i2c.Parse(combined_msg_index); //parse I2c transfer
                        else
                            result = m_smb.Parse(combined_msg_index); //parse SMBus transfer
                    }
                    // Reads the first and last elements of ParsedMsgs, so the container must hold
                    // at least one part.
                    ParseTimestamps(result);

                    // Every combined message except the last one in the list is cached
                    // unconditionally.
                    if (combined_msg_index + 1 < start_references.Count)
                    {
                        m_cache.Add(start_reference, result);
                    }
                    else
                    {
                        // For the last message, b becomes true at the first entry that is not an
                        // IrdTraceRegisterData, such as an IrdTraceRegisterError. Such a result is
                        // not cached, so the next call parses it again.
                        bool b = false;
                        foreach (IrdTraceRegisterDataBase a in result.ParsedRegisters)
                        {
                            if (!(a is brabevex.I2cApi.DotNet.IrdTraceRegisterData))
                            {
                                b = true;
                                break;
                            }
                        }
                        if (!b)
                            m_cache.Add(start_reference, result);
                    }
                }
                else
                {
                    // A cached container is shared, so its index is overwritten with the index of
                    // the current caller.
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
        /// Returns null when the combined message has no error parts. Otherwise it returns one
        /// container holding all the parts and one IrdTraceRegisterError per recognised error part,
        /// in part order. For example, parts [data, protocol error, tracer restarted] give two
        /// entries. An error part of an unlisted type still creates the container but adds no
        /// entry.
        /// </summary>
        IrdTraceRegisterDataContainer ParseErrorMessage(int combined_msg_index)
        {
            IrdTraceRegisterDataContainer result = null;
            ParsedTraceDataBase[] msgs = m_msgs.GetCompleteMessage(combined_msg_index);

            foreach (ParsedTraceDataBase a in msgs)
            {
                ParsedTraceDataError error = a as ParsedTraceDataError;
                if (error != null)
                {
                    if (result == null)
                    {
                        result = new IrdTraceRegisterDataContainer();//only create one if none exists yet
                        result.CombinedMsgIndex = combined_msg_index;
                        result.ParsedMsgs = msgs;
                    }
                    switch (error.Error)
                    {
                        // Error entries carry a default I2cAddress marked I2C_ADDRESS_MISSING.
                        case (ParsedTraceDataError.ErrorType.I2C_PROTOCOL_ERROR): // protocol error
                            // set to parse errors
                            IrdTraceRegisterError id_protocol_error = new IrdTraceRegisterError(IrdTraceRegisterError.Error.ERROR_I2C_PROTOCOL,
                                new I2cAddress(), ParsedTraceData.I2cAddressComplete.I2C_ADDRESS_MISSING);
                            result.ParsedRegisters.Add(id_protocol_error);
                            break;
                        case (ParsedTraceDataError.ErrorType.SMB_POWER_ON): // smb power on
                            IrdTraceRegisterError id_smb_power_on_error = new IrdTraceRegisterError(IrdTraceRegisterError.Error.ERROR_SMB_POWER_ON,
                                new I2cAddress(), ParsedTraceData.I2cAddressComplete.I2C_ADDRESS_MISSING);
                            result.ParsedRegisters.Add(id_smb_power_on_error);
                            break;
                        case (ParsedTraceDataError.ErrorType.SMB_POWER_OFF): // smb power off
                            IrdTraceRegisterError id_smb_power_off_error = new IrdTraceRegisterError(IrdTraceRegisterError.Error.ERROR_SMB_POWER_OFF,
                                new I2cAddress(), ParsedTraceData.I2cAddressComplete.I2C_ADDRESS_MISSING);
                            result.ParsedRegisters.Add(id_smb_power_off_error);
                            break;
                        case (ParsedTraceDataError.ErrorType.TRACER_RESTARTED): //tracer restarted
                            IrdTraceRegisterError id_tracer_restarted_error = new IrdTraceRegisterError(IrdTraceRegisterError.Error.ERROR_TRACER_RESTARTED,
                               new I2cAddress(), ParsedTraceData.I2cAddressComplete.I2C_ADDRESS_MISSING);
                            result.ParsedRegisters.Add(id_tracer_restarted_error);
                            break;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Determines whether [is SMB transfer] [the specified combined_msg_index].
        /// </summary>
        /// <param name="combined_msg_index">Index of the combined_msg.</param>
        /// <returns>
        ///   <c>true</c> if [is SMB transfer] [the specified combined_msg_index]; otherwise, <c>false</c>.
        /// </returns>
        ///     <date>25Jul2008</date>
        private bool IsSmbTransfer(int combined_msg_index)
        {
            // Becomes true at the first part whose address is not missing and maps to a device of
            // SMB bus type. Error parts, unmapped addresses and non-SMB devices leave it false,
            // which sends the message to the I2C parser.
            bool result = false;
            ParsedTraceDataBase[] msgs = m_msgs.GetCompleteMessage(combined_msg_index);
            foreach (ParsedTraceDataBase a in msgs)
            {
                ParsedTraceData b = a as ParsedTraceData;
                if (b != null)
                {
                    if (b.AddressComplete != ParsedTraceData.I2cAddressComplete.I2C_ADDRESS_MISSING)
                    {
                        if (m_ird_map.Contains(b.Address))
                        {
                            IrdDevice ird = m_ird_map.GetIrdDevice(b.Address);

                            if (ird != null)
                            {
                                if (ird.I2cBusType == IrdDevice.BusType.SMB)
                                {
                                    result = true;
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// A message with a single part takes both timestamps from that part.
        /// </summary>
        private void ParseTimestamps(IrdTraceRegisterDataContainer result)
        {
            ParsedTraceDataBase last = result.ParsedMsgs[result.ParsedMsgs.Length - 1];

            result.StartTimestamp = result.ParsedMsgs[0].StartTimestamp;
            result.StopTimestamp = last.StopTimestamp;
        }

        /// <summary>
        /// Drops every cached container, so later Parse calls redo the SMBus or I2C choice against
        /// the new mapping.
        /// </summary>
        private void IrdMapChangedHandler(object ird_map, EventArgs args)
        {
            m_cache.Clear();
        }

        #region IDispose Implementation
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion

    }
}
