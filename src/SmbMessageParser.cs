/*
 * Turns the packets captured for one SMBus transfer into a typed message object, or null when they
 * fit no known shape. Interpret first tries the two shapes that carry no command byte (quick
 * command and receive byte). Otherwise it reads the command byte from the first packet, looks up
 * its registered MessageType in the parser's private copy of the Cmd2TypeMap, and hands the
 * packets to the matching Interpret method. Each of those methods checks framing with
 * IsStandardTransferOk or IsCombinedTransferOk, then checks byte counts against acknowledged
 * bytes, fills in command, name and data, and grades the trailing PEC byte. A failed check makes
 * the method return null; none of them throws.
 */
using System;
using System.Collections;

namespace brabevex.I2cApi.DotNet {
    /// <summary>
    /// Decodes / interprets the content of raw data bytes as SMBus packets.
    ///
    /// A mapping is needed—which maps a command into a mindful semantic—to
    /// remove the burden of attaching the semantic from the sender / receiver
    /// packets. For example there can be to distinct commands / interpretations as part
    /// of the booting process for given EEPROM. \n
    /// SMBus was not designed for having the option for multiple interpretations of the same
    /// command (by distinguishing it by the right order in the SMBus protocol). Therefore the
    /// interpretation of a SMBus packet has to rely on the command AND the state in the SMBus protocol.
    ///
    /// 
    /// The implementation knows about the minimal requirement of the
    /// SMBus specification.
    /// </summary>
    public sealed partial class SmbMessageParser {
        #region private, non virtual interface
        /// <summary>
        /// One type covers both the write and the read form of a protocol; Interpret picks the form
        /// by whether the transfer has one packet or two.
        /// </summary>
        public enum MessageType : int {
            BYTE = 0,
            WORD = 1,
            PROCESS_CALL = 2,
            BLOCK = 3,
            BLOCK_PROCESS_CALL = 4
        }
        /// <summary>
        /// Returns the first data byte of the first packet as 0 to 255, or -1 when the list is
        /// empty, the first item is not a ParsedTraceData, it has no start condition, or it has no
        /// acknowledged data byte. The int return type lets -1 stay distinct from every byte value.
        /// Stop condition and direction are left to the interpreter chosen afterwards.
        /// </summary>
        private int GetCommand(ArrayList msgs) {
            if(msgs.Count < 1) return -1;
            ParsedTraceData msg = msgs[0] as ParsedTraceData;
            if(msg == null) return -1;
            if(msg.StartCond == false) return -1;
            if(msg.NumberOfAckDataBytes < 1) return -1;
            return msg.Data[0];
        }

        /// <summary>
        /// Checks only the frame: exactly one packet, with both start and stop condition, going in
        /// the direction tx_transfer asks for. The data bytes are not looked at here.
        /// </summary>
        private bool IsStandardTransferOk(ArrayList msgs, bool tx_transfer) {
            if(msgs.Count != 1) return false;
            ParsedTraceData msg = msgs[0] as ParsedTraceData;
            if(msg == null) return false;
            if(msg.StartCond == false) return false;
            if(msg.StopCond == false) return false;
            if(tx_transfer) {
                if(msg.Direction != ParsedTraceData.DataDirection.DIRECTION_TX) return false;
            } else {
                if(msg.Direction != ParsedTraceData.DataDirection.DIRECTION_RX) return false;
            }
            return true;
        }

        /// <summary>
        /// Accepts only a write followed by a read: a TX packet with a start but no stop (a
        /// repeated start follows), then an RX packet with start and stop. The reversed order, or a
        /// stop after the first packet, returns false.
        /// </summary>
        private bool IsCombinedTransferOk(ArrayList msgs) {
            if(msgs.Count != 2) return false;

            ParsedTraceData msg = msgs[0] as ParsedTraceData;
            if(msg == null) return false;
            if(msg.StartCond == false) return false;
            if(msg.StopCond == true) return false;
            if(msg.Direction != ParsedTraceData.DataDirection.DIRECTION_TX) return false;

            msg = msgs[1] as ParsedTraceData;
            if(msg == null) return false;
            if(msg.StartCond == false) return false;
            if(msg.StopCond == false) return false;
            
            if(msg.Direction != ParsedTraceData.DataDirection.DIRECTION_RX) return false;
            return true;
        }

        /// <summary>
        /// Private clone made in the constructor; it is read for the type lookup and for
        /// command_name in every interpreter that has a command byte.
        /// </summary>
        Cmd2TypeMap m_cmd2type;

        /// <summary>
        /// A quick command is one framed packet with zero data bytes, so it never carries a PEC.
        /// Any direction other than TX or RX returns null.
        /// </summary>
        private SmbTracerMessageQuickCommand InterpretQuickCommand(ArrayList msgs) {
            if(msgs.Count != 1) return null;
            ParsedTraceData msg = msgs[0] as ParsedTraceData;
            if(msg == null) return null;
            if(msg.Data.Length != 0) return null;
            if(msg.StartCond == false) return null;
            if(msg.StopCond == false) return null;
            SmbTracerMessageQuickCommand mess = new SmbTracerMessageQuickCommand();
            switch(msg.Direction) {
            case ParsedTraceData.DataDirection.DIRECTION_TX: mess.tx_direction = true; break;
            case ParsedTraceData.DataDirection.DIRECTION_RX: mess.tx_direction = false; break;
            default: return null;
            }
            mess.pec = SmbTracerMessage.Pec.PEC_NOT_AVAILABLE;
            return mess;
        }

        /// <summary>
        /// Send byte is a single TX packet of one data byte plus an optional PEC, with at least the
        /// first byte acknowledged. PEC grading: one byte means no PEC. With two bytes but only one
        /// acknowledged the result is PEC_NACK. With both acknowledged, IsPecOk decides between OK
        /// and checksum error.
        /// </summary>
        private SmbTracerMessage InterpretSendByte(ArrayList msgs) {
            bool tx_transfer = true;
            if(IsStandardTransferOk(msgs, tx_transfer) == false)
                return null;
            ParsedTraceData msg = msgs[0] as ParsedTraceData;
            if(msg == null) return null;
            if(msg.NumberOfAckDataBytes < 1) return null;
            if((msg.Data.Length >= 1) && (msg.Data.Length <= 2)) {
                SmbTracerMessageSendByte mess = new SmbTracerMessageSendByte();
                mess.data_byte = msg.Data[0];
                if(msg.Data.Length == 1) {
                    mess.pec = SmbTracerMessage.Pec.PEC_NOT_AVAILABLE;
                } else if(msg.NumberOfAckDataBytes < 2) {
                    mess.pec = SmbTracerMessage.Pec.PEC_NACK;
                } else if(IrdTraceRegisterParserSmb.IsPecOk(msg) == true) {
                    mess.pec = SmbTracerMessage.Pec.PEC_OK;
                } else {
                    mess.pec = SmbTracerMessage.Pec.PEC_CHECKSUM_ERROR;
                }
                return mess;
            }
            return null;
        }

        /// <summary>
        /// Same checks as send byte, but for an RX packet. Interpret tries this before it looks at
        /// any command, so every lone framed RX packet of one or two bytes becomes a receive byte
        /// whatever its first byte is.
        /// </summary>
        private SmbTracerMessage InterpretReceiveByte(ArrayList msgs) {
            bool tx_transfer = false;
            if(IsStandardTransferOk(msgs, tx_transfer) == false)
                return null;
            ParsedTraceData msg = msgs[0] as ParsedTraceData;
            if(msg == null) return null;
            if(msg.NumberOfAckDataBytes < 1) return null;
            if((msg.Data.Length >= 1) && (msg.Data.Length <= 2)) {
                SmbTracerMessageReceiveByte mess = new SmbTracerMessageReceiveByte();
                mess.data_byte = msg.Data[0];
                if(msg.Data.Length == 1) {
                    mess.pec = SmbTracerMessage.Pec.PEC_NOT_AVAILABLE;
                } else if(msg.NumberOfAckDataBytes < 2) {
                    mess.pec = SmbTracerMessage.Pec.PEC_NACK;
                } else if(IrdTraceRegisterParserSmb.IsPecOk(msg) == true) {
                    mess.pec = SmbTracerMessage.Pec.PEC_OK;
                } else {
                    mess.pec = SmbTracerMessage.Pec.PEC_CHECKSUM_ERROR;
                }
                return mess;
            }
            return null;
        }

        /// <summary>
        /// Bytes are command, data, then an optional PEC, so two or three bytes with at least two
        /// acknowledged. Example: Data {cmd, 0x5A, pec} with three acknowledged goes to IsPecOk;
        /// with two acknowledged it gives PEC_NACK.
        /// </summary>
        private SmbTracerMessage InterpretWriteByte(ArrayList msgs) {
            bool tx_transfer = true;
            if(IsStandardTransferOk(msgs, tx_transfer) == false)
                return null;
            ParsedTraceData msg = msgs[0] as ParsedTraceData;
            if(msg == null) return null;
            if(msg.NumberOfAckDataBytes < 2) return null;
            if((msg.Data.Length >= 2) && (msg.Data.Length <= 3)) {
                SmbTracerMessageWriteByte mess = new SmbTracerMessageWriteByte();
                byte data0 = msg.Data[0];
                mess.command = data0;
                // The indexer returns null for a command registered without a name, so
                // command_name can be null in every message built here.
                mess.command_name = m_cmd2type[data0];
                mess.data_byte = msg.Data[1];
                if(msg.Data.Length == 2) {
                    mess.pec = SmbTracerMessage.Pec.PEC_NOT_AVAILABLE;
                } else if(msg.NumberOfAckDataBytes < 3) {
                    mess.pec = SmbTracerMessage.Pec.PEC_NACK;
                } else if(IrdTraceRegisterParserSmb.IsPecOk(msg) == true) {
                    mess.pec = SmbTracerMessage.Pec.PEC_OK;
                } else {
                    mess.pec = SmbTracerMessage.Pec.PEC_CHECKSUM_ERROR;
                }
                return mess;
            }
            return null;
        }

        /// <summary>
        /// The command packet must hold exactly one acknowledged byte, the command. The RX packet
        /// holds the data byte plus an optional PEC. The PEC is checked over both packets through
        /// the two-argument IsPecOk.
        /// </summary>
        private SmbTracerMessage InterpretReadByte(ArrayList msgs) {
            if(IsCombinedTransferOk(msgs) == false)
                return null;
            SmbTracerMessageReadByte mess = new SmbTracerMessageReadByte();
            ParsedTraceData msg_command = msgs[0] as ParsedTraceData;
            if(msg_command == null) return null;
            if(msg_command.NumberOfAckDataBytes != 1) return null;
            if(msg_command.Data.Length != 1) return null;
            byte command = msg_command.Data[0];
            mess.command = command;
            mess.command_name = m_cmd2type[command];

            ParsedTraceData msg = msgs[1] as ParsedTraceData;
            if(msg == null) return null;
            if(msg.NumberOfAckDataBytes < 1) return null;
            if((msg.Data.Length >= 1) && (msg.Data.Length <= 2)) {
                mess.data_byte = msg.Data[0];
                if(msg.Data.Length == 1) {
                    mess.pec = SmbTracerMessage.Pec.PEC_NOT_AVAILABLE;
                } else if(msg.NumberOfAckDataBytes < 2) {
                    mess.pec = SmbTracerMessage.Pec.PEC_NACK;
                } else if(IrdTraceRegisterParserSmb.IsPecOk(msg_command, msg) == true) {
                    mess.pec = SmbTracerMessage.Pec.PEC_OK;
                } else {
                    mess.pec = SmbTracerMessage.Pec.PEC_CHECKSUM_ERROR;
                }
                return mess;
            }
            return null;
        }

        /// <summary>
        /// Bytes are command, low byte, high byte, then an optional PEC: three or four bytes, with
        /// at least three acknowledged.
        /// </summary>
        private SmbTracerMessage InterpretWriteWord(ArrayList msgs) {
            bool tx_transfer = true;
            if(IsStandardTransferOk(msgs, tx_transfer) == false)
                return null;
            ParsedTraceData msg = msgs[0] as ParsedTraceData;
            if(msg == null) return null;
            if(msg.NumberOfAckDataBytes < 3) return null;
            if((msg.Data.Length >= 3) && (msg.Data.Length <= 4)) {
                SmbTracerMessageWriteWord mess = new SmbTracerMessageWriteWord();
                byte data0 = msg.Data[0];
                mess.command = data0;
                mess.command_name = m_cmd2type[data0];
                // Little-endian: Data {cmd, 0x34, 0x12} gives data_word 0x1234.
                mess.data_word = (UInt16)(msg.Data[1] | (msg.Data[2] << 8));
                if(msg.Data.Length == 3) {
                    mess.pec = SmbTracerMessage.Pec.PEC_NOT_AVAILABLE;
                } else if(msg.NumberOfAckDataBytes < 4) {
                    mess.pec = SmbTracerMessage.Pec.PEC_NACK;
                } else if(IrdTraceRegisterParserSmb.IsPecOk(msg) == true) {
                    mess.pec = SmbTracerMessage.Pec.PEC_OK;
                } else {
                    mess.pec = SmbTracerMessage.Pec.PEC_CHECKSUM_ERROR;
                }
                return mess;
            }
            return null;
        }

        /// <summary>
        /// Same frame as read byte, but the RX packet holds two data bytes (low first) plus an
        /// optional PEC, so it needs two or three bytes with at least two acknowledged.
        /// </summary>
        private SmbTracerMessage InterpretReadWord(ArrayList msgs) {
            if(IsCombinedTransferOk(msgs) == false) return null;
            SmbTracerMessageReadWord mess = new SmbTracerMessageReadWord();
            ParsedTraceData msg_command = msgs[0] as ParsedTraceData;
            if(msg_command == null) return null;
            if(msg_command.NumberOfAckDataBytes != 1) return null;
            if(msg_command.Data.Length != 1) return null;
            byte command = msg_command.Data[0];
            mess.command = command;
            mess.command_name = m_cmd2type[command];

            ParsedTraceData msg = msgs[1] as ParsedTraceData;
            if(msg == null) return null;
            if(msg.NumberOfAckDataBytes < 2) return null;
            if((msg.Data.Length >= 2) && (msg.Data.Length <= 3)) {
                mess.data_word = (UInt16)(msg.Data[0] | (msg.Data[1] << 8));
                if(msg.Data.Length == 2) {
                    mess.pec = SmbTracerMessage.Pec.PEC_NOT_AVAILABLE;
                } else if(msg.NumberOfAckDataBytes < 3) {
                    mess.pec = SmbTracerMessage.Pec.PEC_NACK;
                } else if(IrdTraceRegisterParserSmb.IsPecOk(msg_command, msg) == true) {
                    mess.pec = SmbTracerMessage.Pec.PEC_OK;
                } else {
                    mess.pec = SmbTracerMessage.Pec.PEC_CHECKSUM_ERROR;
                }
                return mess;
            }
            return null;
        }

        /// <summary>
        /// The TX packet must be exactly three acknowledged bytes, command and a little-endian data
        /// word, with no PEC on that side. The RX packet carries the result word plus an optional
        /// PEC. A single packet fails IsCombinedTransferOk and returns null.
        /// </summary>
        private SmbTracerMessage InterpretProcessCall(ArrayList msgs) {
            if(IsCombinedTransferOk(msgs) == false) return null;
            SmbTracerMessageProcessCall mess = new SmbTracerMessageProcessCall();
            ParsedTraceData msg_command = msgs[0] as ParsedTraceData;
            if(msg_command == null) return null;
            if(msg_command.NumberOfAckDataBytes != 3) return null;
            if(msg_command.Data.Length != 3) return null;
            byte command = msg_command.Data[0];
            mess.command = command;
            mess.command_name = m_cmd2type[command];
            mess.data_word = (UInt16)(msg_command.Data[1] | (msg_command.Data[2] << 8));

            ParsedTraceData msg = msgs[1] as ParsedTraceData;
            if(msg == null) return null;
            if(msg.NumberOfAckDataBytes < 2) return null;
            if((msg.Data.Length >= 2) && (msg.Data.Length <= 3)) {
                mess.result_word = (UInt16)(msg.Data[0] | (msg.Data[1] << 8));
                if(msg.Data.Length == 2) {
                    mess.pec = SmbTracerMessage.Pec.PEC_NOT_AVAILABLE;
                } else if(msg.NumberOfAckDataBytes < 3) {
                    mess.pec = SmbTracerMessage.Pec.PEC_NACK;
                } else if(IrdTraceRegisterParserSmb.IsPecOk(msg_command, msg) == true) {
                    mess.pec = SmbTracerMessage.Pec.PEC_OK;
                } else {
                    mess.pec = SmbTracerMessage.Pec.PEC_CHECKSUM_ERROR;
                }
                return mess;
            }
            return null;
        }

        /// <summary>
        /// Data layout is command, count, count data bytes, then an optional PEC.
        /// </summary>
        private SmbTracerMessage InterpretBlockWrite(ArrayList msgs) {
            bool tx_transfer = true;
            if(IsStandardTransferOk(msgs, tx_transfer) == false)
                return null;
            ParsedTraceData msg = msgs[0] as ParsedTraceData;
            if(msg == null) return null;
            if(msg.Data.Length < 2) return null;
            int data_size = msg.Data[1];
            // The unsigned cast turns the range 1 to 32 into a single compare: a count of 0 gives
            // -1, which becomes 0xFFFFFFFF and is rejected. A count of 33 gives 32, which is also
            // rejected.
            if(((UInt32)(data_size - 1)) <= (32 - 1)) {
                // Example with count 4: min_ack is 6 (command, count and four data bytes) and
                // max_total_bytes is 7. A length of 6 means no PEC. A length of 7 with six bytes
                // acknowledged is PEC_NACK. A length of 7 with seven acknowledged goes to IsPecOk.
                int min_ack = data_size + 2;
                if(msg.NumberOfAckDataBytes < min_ack) return null;
                int max_total_bytes = data_size + 3;
                if(msg.Data.Length > max_total_bytes) return null;
                SmbTracerMessageBlockWrite mess = new SmbTracerMessageBlockWrite();
                byte command = msg.Data[0];
                mess.command = command;
                mess.command_name = m_cmd2type[command];
                for(int i = 0; i < data_size; ++i) mess.data.Add(msg.Data[i + 2]);
                if(msg.Data.Length == min_ack) {
                    mess.pec = SmbTracerMessage.Pec.PEC_NOT_AVAILABLE;
                } else if(msg.NumberOfAckDataBytes < max_total_bytes) {
                    mess.pec = SmbTracerMessage.Pec.PEC_NACK;
                } else if(IrdTraceRegisterParserSmb.IsPecOk(msg) == true) {
                    mess.pec = SmbTracerMessage.Pec.PEC_OK;
                } else {
                    mess.pec = SmbTracerMessage.Pec.PEC_CHECKSUM_ERROR;
                }
                return mess;
            }
            return null;
        }

        /// <summary>
        /// The count is the first RX byte, because the command went in the TX packet. So every
        /// offset is one less than in block write: min_ack is count + 1, the maximum is count + 2,
        /// and data starts at Data[1].
        /// </summary>
        private SmbTracerMessage InterpretBlockRead(ArrayList msgs) {
            if(IsCombinedTransferOk(msgs) == false) return null;
            SmbTracerMessageBlockRead mess = new SmbTracerMessageBlockRead();
            ParsedTraceData msg_command = msgs[0] as ParsedTraceData;
            if(msg_command == null) return null;
            if(msg_command.NumberOfAckDataBytes != 1) return null;
            if(msg_command.Data.Length != 1) return null;
            byte command = msg_command.Data[0];
            mess.command = command;
            mess.command_name = m_cmd2type[command];

            ParsedTraceData msg = msgs[1] as ParsedTraceData;
            if(msg == null) return null;
            if(msg.Data.Length < 1) return null;
            int data_size = msg.Data[0];
            if(((UInt32)(data_size - 1)) <= (32 - 1)) {
                int min_ack = data_size + 1;
                if(msg.NumberOfAckDataBytes < min_ack) return null;
                int max_total_bytes = data_size + 2;
                if(msg.Data.Length > max_total_bytes) return null;
                for(int i = 0; i < data_size; ++i) mess.data.Add(msg.Data[i + 1]);
                if(msg.Data.Length == min_ack) {
                    mess.pec = SmbTracerMessage.Pec.PEC_NOT_AVAILABLE;
                } else if(msg.NumberOfAckDataBytes < max_total_bytes) {
                    mess.pec = SmbTracerMessage.Pec.PEC_NACK;
                } else if(IrdTraceRegisterParserSmb.IsPecOk(msg_command, msg) == true) {
                    mess.pec = SmbTracerMessage.Pec.PEC_OK;
                } else {
                    mess.pec = SmbTracerMessage.Pec.PEC_CHECKSUM_ERROR;
                }
                return mess;
            }
            return null;
        }

        /// <summary>
        /// The TX packet carries command, write count and write data; the RX packet carries read
        /// count, read data and an optional PEC. Both data parts go into the same mess.data list,
        /// write bytes first, so the list alone does not show where one part ends and the other
        /// begins.
        /// </summary>
        private SmbTracerMessage InterpretBlockWriteRead(ArrayList msgs) {
            if(IsCombinedTransferOk(msgs) == false) return null;
            SmbTracerMessageBlockWriteRead mess = new SmbTracerMessageBlockWriteRead();
            ParsedTraceData msg_command = msgs[0] as ParsedTraceData;
            if(msg_command == null) return null;
            if(msg_command.Data.Length < 2) return null;
            byte data_size_command = msg_command.Data[1];
            // A zero write count is rejected here. The TX packet may hold at most one byte beyond
            // command, count and data.
            if(data_size_command == 0) return null;
            if(msg_command.NumberOfAckDataBytes < (data_size_command + 2)) return null;
            if(msg_command.Data.Length > (data_size_command + 3)) return null;
            byte command = msg_command.Data[0];
            mess.command = command;
            mess.command_name = m_cmd2type[command];
            for(int i = 0; i < data_size_command; ++i) mess.data.Add(msg_command.Data[i + 2]);

            ParsedTraceData msg = msgs[1] as ParsedTraceData;
            if(msg == null) return null;
            if(msg.Data.Length < 1) return null;
            byte data_size = msg.Data[0];
            if(data_size == 0) return null;
            // The limit of 32 applies to the sum of both counts. Example: 20 written plus 13 read
            // gives 33, which returns null.
            if((data_size + data_size_command) > (32)) return null;
            int min_ack = data_size + 1;
            if(msg.NumberOfAckDataBytes < min_ack) return null;
            int max_total_bytes = data_size + 2;
            if(msg.Data.Length > max_total_bytes) return null;
            for(int i = 0; i < data_size; ++i) mess.data.Add(msg.Data[i + 1]);
            if(msg.Data.Length == min_ack) {
                mess.pec = SmbTracerMessage.Pec.PEC_NOT_AVAILABLE;
            } else if(msg.NumberOfAckDataBytes < max_total_bytes) {
                mess.pec = SmbTracerMessage.Pec.PEC_NACK;
            } else if(IrdTraceRegisterParserSmb.IsPecOk(msg_command, msg) == true) {
                mess.pec = SmbTracerMessage.Pec.PEC_OK;
            } else {
                mess.pec = SmbTracerMessage.Pec.PEC_CHECKSUM_ERROR;
            }
            return mess;
        }
        #endregion

        /// <summary>
        /// Two hashtables keyed by the boxed command byte: one holds the MessageType and the other
        /// an optional name. Hashtable.Add throws ArgumentException when a key is already present,
        /// so each command can be registered only once. The two-argument Add stores no name.
        /// </summary>
        public sealed class Cmd2TypeMap : ICloneable {
            Hashtable m_mapping;
            Hashtable m_mapping_name;
            public Cmd2TypeMap() {
                m_mapping = new Hashtable();
                m_mapping_name = new Hashtable();
            }
            /// <summary>
            /// New tables are made for the clone, so entries added to the clone or to the original
            /// later do not show up in the other.
            /// </summary>
            public Object Clone() {
                Cmd2TypeMap ret = new Cmd2TypeMap();
                ret.m_mapping = (Hashtable)m_mapping.Clone();
                ret.m_mapping_name = (Hashtable)m_mapping_name.Clone();
                return ret;
            }

            public void Add(byte command, MessageType type, String command_name) {
                m_mapping.Add(command, type);
                m_mapping_name.Add(command, command_name.Clone());
            }
            public void Add(byte command, MessageType type) {
                m_mapping.Add(command, type);
            }
            /// <summary>
            /// Counts the commands that have a type; names are not counted separately.
            /// </summary>
            public int Count { get { return m_mapping.Count; } }
            /// <summary>
            /// Returns the type registered for the command, or null when the command is not mapped.
            /// </summary>
            internal MessageType? GetMessageType(byte command) {
                // The Hashtable indexer gives null for a missing key. Keys are boxed bytes, and a
                // boxed byte matches only another byte of the same value, so looking up with an
                // int would find nothing.
                Object type = m_mapping[command];
                if(type == null) return null;
                return (MessageType)type;
            }
            /// <summary>
            /// The attribute only sets the indexer's metadata name to ItemName; C# callers still
            /// index with brackets.
            /// </summary>
            [System.Runtime.CompilerServices.IndexerName("ItemName")]
            public String this[byte command] {
                get {
                    Object command_name = m_mapping_name[command];
                    if(command_name == null) return null;
                    return command_name as String;
                }
            }
        }
        /// <summary>
        /// Interprets the packets of one transfer (a single packet, or the TX and RX packet of a
        /// combined transfer) as an SMBus message. A transfer without data is a quick command and a
        /// lone RX packet a receive byte; any other transfer starts with a command byte, whose type
        /// in the map selects the protocol (a BYTE command sent alone is a send byte). Returns null
        /// when the command is not mapped or the packets do not fit its type.
        /// </summary>
        public SmbTracerMessage Interpret(ArrayList msgs) {
            // These two shapes are tried first because neither has a command byte to look up.
            SmbTracerMessage mess = InterpretQuickCommand(msgs);
            if(mess == null) mess = InterpretReceiveByte(msgs);
            if(mess != null) return mess;
            int command = GetCommand(msgs);
            if(command < 0) return null;
            MessageType? type = m_cmd2type.GetMessageType((byte)command);
            if(type == null) return null;
            // Two packets means the read form of BYTE, WORD or BLOCK; one packet means the write
            // form.
            bool combined = (msgs.Count == 2);
            switch(type.Value) {
            case MessageType.BYTE:
                if(combined) return InterpretReadByte(msgs);
                // A single packet tries write byte (two or three bytes) before send byte (one or
                // two). So an acknowledged {cmd, x} becomes a write byte, not a send byte with
                // PEC, while a one-byte packet falls through to send byte.
                mess = InterpretWriteByte(msgs);
                return (mess != null) ? mess : InterpretSendByte(msgs);
            case MessageType.WORD: return combined ? InterpretReadWord(msgs) : InterpretWriteWord(msgs);
            // These two types only have combined forms, so a single packet returns null from their
            // interpreters.
            case MessageType.PROCESS_CALL: return InterpretProcessCall(msgs);
            case MessageType.BLOCK: return combined ? InterpretBlockRead(msgs) : InterpretBlockWrite(msgs);
            case MessageType.BLOCK_PROCESS_CALL: return InterpretBlockWriteRead(msgs);
            }
            // Reached only when the stored value is not one of the five enum members, for example
            // an int cast to MessageType.
            return null;
        }

        /// <summary>
        /// The caller's map is cloned, so later changes to it do not reach this parser; passing
        /// null throws NullReferenceException on the Clone call.
        /// </summary>
        public SmbMessageParser(Cmd2TypeMap cmd2type) {
            m_cmd2type = (Cmd2TypeMap)cmd2type.Clone();
        }
    }
}
