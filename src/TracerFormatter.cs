using System;

namespace brabevex.I2cApi.DotNet {
    /// <summary>
    /// Enum to distinguish trace modes.
    /// </summary>
    public enum TraceMode {
        /// <summary>
        /// Frame based mode
        /// </summary>
        MODE_FRAME,
        /// <summary>
        /// Bit mode
        /// </summary>
        MODE_BIT
    }
    
    /// <summary>
    /// Helper class for formatting packets / data in a proper way for displaying trace
    /// packets in a column.
    /// </summary>
    public sealed class FormattedTraceData {
        ParsedTracerMessageList m_msgs;
        HardwareInfo m_hwinfo;

        /// <summary>
        /// Ctor
        /// </summary>
        /// <param name="msgs">Packets to format</param>
        /// <param name="hwinfo">Corresponding hardware info object</param>
        public FormattedTraceData(ParsedTracerMessageList msgs, HardwareInfo hwinfo) {
            m_msgs = msgs;
            m_hwinfo = hwinfo;
        }

        /// <summary>
        /// Each result is 13 characters wide, so error rows line up with the flag columns of data
        /// rows.
        /// </summary>
        private String GetFlags(ParsedTraceDataError msg) {
            switch(msg.Error) {
            case ParsedTraceDataError.ErrorType.I2C_PROTOCOL_ERROR: return "I2C PROTOCOL ";
            case ParsedTraceDataError.ErrorType.SMB_POWER_ON: return "SMB POWER ON ";
            case ParsedTraceDataError.ErrorType.SMB_POWER_OFF: return "SMB POWER OFF";
            default: return "             ";
            }
        }

        /// <summary>
        /// Builds fixed-width columns: 5 characters for address status, 3 for direction, 3 for
        /// start/stop, 2 for speed, such as "OK   TX SP LS".
        /// </summary>
        private String GetFlags(ParsedTraceData msg) {
            String ret = null;
            switch(msg.AddressStatus) {
            case ParsedTraceData.I2cAddressStatus.I2C_ADDRESS_NOT_AVAILABLE: ret = "     "; break;
            case ParsedTraceData.I2cAddressStatus.I2C_ADDRESS_NO_CONFIRMATION: ret = "     "; break;
            case ParsedTraceData.I2cAddressStatus.I2C_ADDRESS_NACK: ret = "ADDR "; break;
            case ParsedTraceData.I2cAddressStatus.I2C_ADDRESS_OK:
                // The address was acknowledged, but any NACK position in the data turns the status
                // into NACK.
                if(msg.NackPos.Length == 0) ret = "OK   ";
                else ret = "NACK ";
                break;
            }

            switch(msg.Direction) {
            case ParsedTraceData.DataDirection.DIRECTION_TX: ret += "TX "; break;
            case ParsedTraceData.DataDirection.DIRECTION_RX: ret += "RX "; break;
            default: ret += "   "; break;
            }

            bool s = msg.StartCond;
            bool p = msg.StopCond;
            if(s && p) ret += "SP ";
            else if(s) ret += "S  ";
            else if(p) ret += " P ";
            else ret += "   ";

            switch(msg.Speed) {
            case ParsedTraceData.BusSpeed.FULL_SPEED: ret += "LS"; break;
            case ParsedTraceData.BusSpeed.HIGH_SPEED: ret += "HS"; break;
            default: ret += "  "; break;
            }

            return ret;
        }

        /// <summary>
        /// Returns a string which represents the flags for a given packet.
        /// </summary>
        /// <param name="index">Index of the packet within the ParsedTracerMessageList given at construction.</param>
        /// <returns></returns>
        public String GetFlags(int index) {
            // A packet can be a data packet or an error packet; any other kind yields an empty
            // string.
            ParsedTraceData msg_data = m_msgs[index] as ParsedTraceData;
            if(msg_data != null) return GetFlags(msg_data);

            ParsedTraceDataError msg_error = m_msgs[index] as ParsedTraceDataError;
            if(msg_error != null) return GetFlags(msg_error);
            
            return "";
        }

        /// <summary>
        /// Returns a string to display the index of a packet which gives information about
        /// it's place within the ParsedTracerMessageList given at construction.
        /// </summary>
        /// <param name="index">Index of the packet within the ParsedTracerMessageList given at construction.</param>
        /// <returns></returns>
        public String GetMessageNo(int index) {
            return index.ToString();
        }

        /// <summary>
        /// Returns a string to display the amount of valid data bytes in a packet as a string.
        /// </summary>
        /// <param name="index">Index of the packet within the ParsedTracerMessageList given at construction.</param>
        /// <returns></returns>
        public String GetLength(int index) {
            ParsedTraceData msg_data = m_msgs[index] as ParsedTraceData;
            if(msg_data == null) return "";
            return msg_data.Data.Length.ToString();
        }

        /// <summary>
        /// Returns a string which displays the distance between the start of the whole capture
        /// and the start of the message as string.
        /// </summary>
        /// <param name="index">Index of the packet within the ParsedTracerMessageList given at construction.</param>
        /// <param name="abs_time_offset">The zero offset for all displayed times within the capture.</param>
        /// <returns></returns>
        public String GetAbsTime(int index, UInt64 abs_time_offset) {
            ParsedTraceDataBase msg = m_msgs[index];
            return TimestampDiff2String(abs_time_offset, msg.StartTimestamp);
        }

        /// <summary>
        /// Returns a string to display the idle time between the end of the packet at the
        /// index given minus one and the start of the packet at the index given.
        /// </summary>
        /// <param name="index">Index of the packet within the ParsedTracerMessageList given at construction.</param>
        /// <returns></returns>
        public String GetIdleTime(int index) {
            // The first packet has no predecessor, so it has no idle time.
            if(index < 1) return "";
            
            ParsedTraceDataBase last_msg = m_msgs[index - 1];

            ulong this_msg_start_ts = m_msgs[index].StartTimestamp;
            // UInt64.MaxValue marks a timestamp that is not available; in that case nothing is
            // shown.
            if(this_msg_start_ts != UInt64.MaxValue) {
                ulong last_msg_stop_ts = last_msg.StopTimestamp;
                if(last_msg_stop_ts != UInt64.MaxValue) return TimestampDiff2String(last_msg_stop_ts, this_msg_start_ts);
            }
            return "";
        }

        /// <summary>
        /// Returns a string to display the duration of the packet at the index given.
        /// </summary>
        /// <param name="index">Index of the packet within the ParsedTracerMessageList given at construction.</param>
        /// <returns></returns>
        public String GetMsgTime(int index) {
            ParsedTraceDataBase msg = m_msgs[index];
            return TimestampDiff2String(msg.StartTimestamp, msg.StopTimestamp);
        }

        /// <summary>
        /// ts_2 is taken as the later time. If it is earlier, the unsigned subtraction wraps around
        /// instead of becoming negative.
        /// </summary>
        private String TimestampDiff2String(UInt64 ts_1, UInt64 ts_2) {
            if(ts_1 == UInt64.MaxValue) return "";
            if(ts_2 == UInt64.MaxValue) return "";
            return new ParsedTimestamp(ts_2 - ts_1, m_hwinfo.TimestampTimebase).ToString();
        }
    }
}
