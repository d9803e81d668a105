/*
 * Turns SMBus and PMBus message objects into raw byte frames and hands them to a lower-level
 * master that performs the bus transfers. Each entry point that takes a message base type tests
 * the concrete type with as-casts in a fixed order and forwards it to the matching overload. Write
 * overloads build the frame from the command code, with PMBus ones putting a command extension
 * byte first, then the data low byte first, then an optional PEC byte from CalculatePecMessageTx
 * and the table-driven CalculateCrc8. Read overloads send only the command bytes and ask the
 * master for the data length, plus one byte when PEC is on. The only state is the static CRC table
 * and the master instance given to the constructor.
 */
#region

using System;
using System.Collections;
using System.Collections.Generic;

#endregion


namespace brabevex.I2cApi.DotNet
{
    // Smart SMBus master based on the primitive NegativeTesterMaster.
    // Does CRC8 calculation and all SMBus transactions.
    //
    // It depends on NegativeTesterMaster (SendReceiver, SendTransmitterReceiver, SendTransmitterWithoutStop, SendTransmitter,
    // SendStop)
    //
    // It has to be used from another class only, not from the GUI because it's not intended for end users.
    internal sealed class NegativeTesterSmbMaster
    {
        /// <summary>
        /// Lookup table with 256 entries, one for each possible value of the running crc XORed with
        /// a data byte. It is filled once by the static constructor, and no code here writes to it
        /// after that.
        /// </summary>
        private static readonly byte[] CRC_TABLE;

        /// <summary>
        /// Lower-level master that every sending overload calls. It is set only by the constructor
        /// and is not checked for null, so a null master fails at the first call that actually
        /// sends.
        /// </summary>
        private readonly NegativeTesterMaster m_master;

        /// <summary>
        /// Runs before any use of the class, so CRC_TABLE is complete before CalculateCrc8 can
        /// index it with any byte value from 0 to 255.
        /// </summary>
        static NegativeTesterSmbMaster()
        {
            // The table is built in a local array and assigned to the static field only once it is
            // fully filled, so the field never refers to a partly filled table.
            var buffer = new byte[256];

            buffer[0] = 0;
            buffer[1] = 7;
            buffer[2] = 14;
            buffer[3] = 9;
            buffer[4] = 28;
            buffer[5] = 27;
            buffer[6] = 18;
            buffer[7] = 21;
            buffer[8] = 56;
            buffer[9] = 63;
            buffer[10] = 54;
            buffer[11] = 49;
            buffer[12] = 36;
            buffer[13] = 35;
            buffer[14] = 42;
            buffer[15] = 45;
            buffer[16] = 112;
            buffer[17] = 119;
            buffer[18] = 126;
            buffer[19] = 121;
            buffer[20] = 108;
            buffer[21] = 107;
            buffer[22] = 98;
            buffer[23] = 101;
            buffer[24] = 72;
            buffer[25] = 79;
            buffer[26] = 70;
            buffer[27] = 65;
            buffer[28] = 84;
            buffer[29] = 83;
            buffer[30] = 90;
            buffer[31] = 93;
            buffer[32] = 224;
            buffer[33] = 231;
            buffer[34] = 238;
            buffer[35] = 233;
            buffer[36] = 252;
            buffer[37] = 251;
            buffer[38] = 242;
            buffer[39] = 245;
            buffer[40] = 216;
            buffer[41] = 223;
            buffer[42] = 214;
            buffer[43] = 209;
            buffer[44] = 196;
            buffer[45] = 195;
            buffer[46] = 202;
            buffer[47] = 205;
            buffer[48] = 144;
            buffer[49] = 151;
            buffer[50] = 158;
            buffer[51] = 153;
            buffer[52] = 140;
            buffer[53] = 139;
            buffer[54] = 130;
            buffer[55] = 133;
            buffer[56] = 168;
            buffer[57] = 175;
            buffer[58] = 166;
            buffer[59] = 161;
            buffer[60] = 180;
            buffer[61] = 179;
            buffer[62] = 186;
            buffer[63] = 189;
            buffer[64] = 199;
            buffer[65] = 192;
            buffer[66] = 201;
            buffer[67] = 206;
            buffer[68] = 219;
            buffer[69] = 220;
            buffer[70] = 213;
            buffer[71] = 210;
            buffer[72] = 255;
            buffer[73] = 248;
            buffer[74] = 241;
            buffer[75] = 246;
            buffer[76] = 227;
            buffer[77] = 228;
            buffer[78] = 237;
            buffer[79] = 234;
            buffer[80] = 183;
            buffer[81] = 176;
            buffer[82] = 185;
            buffer[83] = 190;
            buffer[84] = 171;
            buffer[85] = 172;
            buffer[86] = 165;
            buffer[87] = 162;
            buffer[88] = 143;
            buffer[89] = 136;
            buffer[90] = 129;
            buffer[91] = 134;
            buffer[92] = 147;
            buffer[93] = 148;
            buffer[94] = 157;
            buffer[95] = 154;
            buffer[96] = 39;
            buffer[97] = 32;
            buffer[98] = 41;
            buffer[99] = 46;
            buffer[100] = 59;
            buffer[101] = 60;
            buffer[102] = 53;
            buffer[103] = 50;
            buffer[104] = 31;
            buffer[105] = 24;
            buffer[106] = 17;
            buffer[107] = 22;
            buffer[108] = 3;
            buffer[109] = 4;
            buffer[110] = 13;
            buffer[111] = 10;
            buffer[112] = 87;
            buffer[113] = 80;
            buffer[114] = 89;
            buffer[115] = 94;
            buffer[116] = 75;
            buffer[117] = 76;
            buffer[118] = 69;
            buffer[119] = 66;
            buffer[120] = 111;
            buffer[121] = 104;
            buffer[122] = 97;
            buffer[123] = 102;
            buffer[124] = 115;
            buffer[125] = 116;
            buffer[126] = 125;
            buffer[127] = 122;
            buffer[128] = 137;
            buffer[129] = 142;
            buffer[130] = 135;
            buffer[131] = 128;
            buffer[132] = 149;
            buffer[133] = 146;
            buffer[134] = 155;
            buffer[135] = 156;
            buffer[136] = 177;
            buffer[137] = 182;
            buffer[138] = 191;
            buffer[139] = 184;
            buffer[140] = 173;
            buffer[141] = 170;
            buffer[142] = 163;
            buffer[143] = 164;
            buffer[144] = 249;
            buffer[145] = 254;
            buffer[146] = 247;
            buffer[147] = 240;
            buffer[148] = 229;
            buffer[149] = 226;
            buffer[150] = 235;
            buffer[151] = 236;
            buffer[152] = 193;
            buffer[153] = 198;
            buffer[154] = 207;
            buffer[155] = 200;
            buffer[156] = 221;
            buffer[157] = 218;
            buffer[158] = 211;
            buffer[159] = 212;
            buffer[160] = 105;
            buffer[161] = 110;
            buffer[162] = 103;
            buffer[163] = 96;
            buffer[164] = 117;
            buffer[165] = 114;
            buffer[166] = 123;
            buffer[167] = 124;
            buffer[168] = 81;
            buffer[169] = 86;
            buffer[170] = 95;
            buffer[171] = 88;
            buffer[172] = 77;
            buffer[173] = 74;
            buffer[174] = 67;
            buffer[175] = 68;
            buffer[176] = 25;
            buffer[177] = 30;
            buffer[178] = 23;
            buffer[179] = 16;
            buffer[180] = 5;
            buffer[181] = 2;
            buffer[182] = 11;
            buffer[183] = 12;
            buffer[184] = 33;
            buffer[185] = 38;
            buffer[186] = 47;
            buffer[187] = 40;
            buffer[188] = 61;
            buffer[189] = 58;
            buffer[190] = 51;
            buffer[191] = 52;
            buffer[192] = 78;
            buffer[193] = 73;
            buffer[194] = 64;
            buffer[195] = 71;
            buffer[196] = 82;
            buffer[197] = 85;
            buffer[198] = 92;
            buffer[199] = 91;
            buffer[200] = 118;
            buffer[201] = 113;
            buffer[202] = 120;
            buffer[203] = 127;
            buffer[204] = 106;
            buffer[205] = 109;
            buffer[206] = 100;
            buffer[207] = 99;
            buffer[208] = 62;
            buffer[209] = 57;
            buffer[210] = 48;
            buffer[211] = 55;
            buffer[212] = 34;
            buffer[213] = 37;
            buffer[214] = 44;
            buffer[215] = 43;
            buffer[216] = 6;
            buffer[217] = 1;
            buffer[218] = 8;
            buffer[219] = 15;
            buffer[220] = 26;
            buffer[221] = 29;
            buffer[222] = 20;
            buffer[223] = 19;
            buffer[224] = 174;
            buffer[225] = 169;
            buffer[226] = 160;
            buffer[227] = 167;
            buffer[228] = 178;
            buffer[229] = 181;
            buffer[230] = 188;
            buffer[231] = 187;
            buffer[232] = 150;
            buffer[233] = 145;
            buffer[234] = 152;
            buffer[235] = 159;
            buffer[236] = 138;
            buffer[237] = 141;
            buffer[238] = 132;
            buffer[239] = 131;
            buffer[240] = 222;
            buffer[241] = 217;
            buffer[242] = 208;
            buffer[243] = 215;
            buffer[244] = 194;
            buffer[245] = 197;
            buffer[246] = 204;
            buffer[247] = 203;
            buffer[248] = 230;
            buffer[249] = 225;
            buffer[250] = 232;
            buffer[251] = 239;
            buffer[252] = 250;
            buffer[253] = 253;
            buffer[254] = 244;
            buffer[255] = 243;

            CRC_TABLE = buffer;
        }

        /// <summary>
        /// The master is stored as given. All frame building happens in this class, and every bus
        /// access goes through that master.
        /// </summary>
        public NegativeTesterSmbMaster(NegativeTesterMaster master)
        {
            m_master = master;
        }

        // Calculate CRC-8 Value

        //  Polynom: x8 + x2 + x1 + 1
        //
        // Initial value must be 0x00 !
        public void CalculateCrc8(byte data, ref byte crc)
        {
            // One table step per byte: the running crc is XORed with the byte, and the result
            // selects the new crc from the table. For example, crc 0x3C and data 0x0F give index
            // 0x33, so the new crc is CRC_TABLE[0x33]. Both operands are bytes, so the index
            // always stays within 0..255. Callers pass bytes in the order they go on the bus,
            // starting from a crc of 0, as CalculatePecMessageTx does.
            crc = CRC_TABLE[crc ^ data];
        }

        //
        // TransferData for Smbus messages.
        //


        public void TransferData(PmbusMasterMessage msg)
        {
            PmbusMasterMessageReadByte msgReadByte;
            PmbusMasterMessageReadWord msgReadWord;
            PmbusMasterMessageWriteByte msgWriteByte;
            PmbusMasterMessageWriteWord msgWriteWord;

            // The casts are tried in this order, and the first match returns after its transfer. A
            // message that is none of the four PMBus types falls through, sends nothing and raises
            // no error.
            if ((msgWriteByte = msg as PmbusMasterMessageWriteByte) != null)
            {
                TransferData(msgWriteByte);
                return;
            }

            if ((msgReadByte = msg as PmbusMasterMessageReadByte) != null)
            {
                TransferData(msgReadByte);
                return;
            }

            if ((msgWriteWord = msg as PmbusMasterMessageWriteWord) != null)
            {
                TransferData(msgWriteWord);
                return;
            }

            if ((msgReadWord = msg as PmbusMasterMessageReadWord) != null)
            {
                TransferData(msgReadWord);
            }
        }

        /// <summary>
        /// Sends each command of the group as its own frame and ends the whole group with one stop.
        /// Each frame is the command code plus that command's data bytes, plus a PEC when the
        /// group's WithPec is set. The PEC setting comes from the group, not from the individual
        /// command.
        /// </summary>
        public void TransferData(PmbusMasterMessageGroupCmd msg)
        {
            // withPec is a constant true, so the comparison below simply tests whether msg.WithPec
            // is true. The same pattern appears in every overload here.
            bool withPec = true;

            foreach (PmbusMasterMessageCmd cmd in msg)
            {
                var dataTx = new List<byte>();

                dataTx.Add(cmd.Command); // Command code

                // The data is appended exactly as given, with no length check and no count byte.
                dataTx.AddRange(cmd.Data);

                if (msg.WithPec == withPec)
                {
                    byte pecTx = 0;
                    // Each command gets its own PEC, starting from 0 and covering only its own
                    // address, command code and data.
                    CalculatePecMessageTx(cmd.Address, dataTx, ref pecTx);
                    dataTx.Add(pecTx);
                }

                // This is a reference comparison with the first element. The first command is sent
                // with the flag false and each later one with true. If the same command object
                // appears again later in the group, it also matches and gets false. On an empty
                // group the loop body never runs, so msg[0] is not evaluated.
                if ((object) cmd == (object) msg[0])
                {
                    m_master.SendTransmitterWithoutStop(false, cmd.Address, dataTx);
                }
                else
                {
                    m_master.SendTransmitterWithoutStop(true, cmd.Address, dataTx);
                }
            }

            // An empty group sends nothing at all, not even a stop. Otherwise exactly one stop
            // follows the last frame sent by SendTransmitterWithoutStop.
            if (msg.Count > 0)
            {
                m_master.SendStop();
            }
        }


        /// <summary>
        /// PMBus word read: sends the extension byte and then the command code, and asks the master
        /// for 2 bytes back, or 3 when a PEC byte is expected. The received bytes are not returned
        /// from here; what happens to them is up to the master.
        /// </summary>
        public void TransferData(PmbusMasterMessageReadWord msg)
        {
            bool withPec = true;

            var dataTx = new List<byte>();

            // In every PMBus overload here, the command extension is sent before the command code.
            dataTx.Add(msg.CommandExtension);

            dataTx.Add(msg.Command);

            if (msg.WithPec == withPec)
            {
                m_master.SendTransmitterReceiver(msg.Address, dataTx, 3);
            }
            else
            {
                m_master.SendTransmitterReceiver(msg.Address, dataTx, 2);
            }
        }

        /// <summary>
        /// Sends the extension, the command, the 16-bit Data low byte first, and then an optional
        /// PEC. For Data 0x1234 the frame is the extension, the command, 0x34 and 0x12.
        /// </summary>
        public void TransferData(PmbusMasterMessageWriteWord msg)
        {
            bool withPec = true;

            var dataTx = new List<byte>();

            dataTx.Add(msg.CommandExtension);

            dataTx.Add(msg.Command);

            dataTx.Add((byte) msg.Data);
            dataTx.Add((byte) (msg.Data >> 8));

            // The PEC is computed over the whole dataTx built so far, so it covers the extension
            // byte as well as the command and data.
            if (msg.WithPec == withPec)
            {
                byte pecTx = 0;
                CalculatePecMessageTx(msg.Address, dataTx, ref pecTx);
                dataTx.Add(pecTx);
            }

            m_master.SendTransmitter(msg.Address, dataTx);
        }

        /// <summary>
        /// PMBus byte read: the same two command bytes as the word read, but only 1 byte is
        /// requested, or 2 with PEC.
        /// </summary>
        public void TransferData(PmbusMasterMessageReadByte msg)
        {
            bool withPec = true;

            var dataTx = new List<byte>();

            dataTx.Add(msg.CommandExtension);

            dataTx.Add(msg.Command);

            if (msg.WithPec == withPec)
            {
                m_master.SendTransmitterReceiver(msg.Address, dataTx, 2);
            }
            else
            {
                m_master.SendTransmitterReceiver(msg.Address, dataTx, 1);
            }
        }

        /// <summary>
        /// PMBus byte write: extension, command, one data byte, and an optional PEC over the
        /// address and those three bytes.
        /// </summary>
        public void TransferData(PmbusMasterMessageWriteByte msg)
        {
            bool withPec = true;

            var dataTx = new List<byte>();

            dataTx.Add(msg.CommandExtension);

            dataTx.Add(msg.Command);

            dataTx.Add(msg.Data);

            if (msg.WithPec == withPec)
            {
                byte pecTx = 0;
                CalculatePecMessageTx(msg.Address, dataTx, ref pecTx);
                dataTx.Add(pecTx);
            }

            m_master.SendTransmitter(msg.Address, dataTx);
        }


        public void TransferData(SmbMasterMessage msg)
        {
            SmbMasterMessageQuickCommand msgQuickCommand;
            SmbMasterMessageSendByte msgSendByte;
            SmbMasterMessageReceiveByte msgReceiveByte;
            SmbMasterMessageWriteByte msgWriteByte;
            SmbMasterMessageReadByte msgReadByte;
            SmbMasterMessageWriteWord msgWriteWord;
            SmbMasterMessageReadWord msgReadWord;
            SmbMasterMessageWrite32 msgWrite32;
            SmbMasterMessageRead32 msgRead32;
            SmbMasterMessageWrite64 msgWrite64;
            SmbMasterMessageRead64 msgRead64;
            SmbMasterMessageCmdProcessCall msgCmdProcessCall;
            SmbMasterMessageBlockWrite msgBlockWrite;
            SmbMasterMessageBlockRead msgBlockRead;
            SmbMasterMessageBlockWriteRead msgBlockWriteRead;
            SmbMasterMessageHostNotify msgHostNotify;


            // Each matching branch calls the overload for that concrete type. A message matching
            // none of the listed types sends nothing and raises no error.
            if ((msgQuickCommand = msg as SmbMasterMessageQuickCommand) != null)
            {
                TransferData(msgQuickCommand);
                return;
            }

            if ((msgSendByte = msg as SmbMasterMessageSendByte) != null)
            {
                TransferData(msgSendByte);
                return;
            }


            if ((msgReceiveByte = msg as SmbMasterMessageReceiveByte) != null)
            {
                TransferData(msgReceiveByte);
                return;
            }

            if ((msgWriteByte = msg as SmbMasterMessageWriteByte) != null)
            {
                TransferData(msgWriteByte);
                return;
            }

            if ((msgReadByte = msg as SmbMasterMessageReadByte) != null)
            {
                TransferData(msgReadByte);
                return;
            }

            if ((msgWriteWord = msg as SmbMasterMessageWriteWord) != null)
            {
                TransferData(msgWriteWord);
                return;
            }

            if ((msgReadWord = msg as SmbMasterMessageReadWord) != null)
            {
                TransferData(msgReadWord);
                return;
            }

            if ((msgWrite32 = msg as SmbMasterMessageWrite32) != null)
            {
                TransferData(msgWrite32);
                return;
            }

            if ((msgRead32 = msg as SmbMasterMessageRead32) != null)
            {
                TransferData(msgRead32);
                return;
            }

            if ((msgWrite64 = msg as SmbMasterMessageWrite64) != null)
            {
                TransferData(msgWrite64);
                return;
            }

            if ((msgRead64 = msg as SmbMasterMessageRead64) != null)
            {
                TransferData(msgRead64);
                return;
            }

            if ((msgCmdProcessCall = msg as SmbMasterMessageCmdProcessCall) != null)
            {
                TransferData(msgCmdProcessCall);
                return;
            }
            if ((msgBlockWrite = msg as SmbMasterMessageBlockWrite) != null)
            {
                TransferData(msgBlockWrite);
                return;
            }
            if ((msgBlockRead = msg as SmbMasterMessageBlockRead) != null)
            {
                TransferData(msgBlockRead);
            }
            if ((msgBlockWriteRead = msg as SmbMasterMessageBlockWriteRead) != null)
            {
                TransferData(msgBlockWriteRead);
            }
            if ((msgHostNotify = msg as SmbMasterMessageHostNotify) != null)
            {
                TransferData(msgHostNotify);
            }
        }

        /// <summary>
        /// Turns the message into a word write to I2cAddress.SMBUS_HOST. The notifying device's
        /// 7-bit address, shifted left one place, becomes the command byte, and its word becomes
        /// the data. For address 0x10 the command byte is 0x20. The rebuilt message goes through
        /// the SmbMasterMessageWriteWord overload, so PEC follows the new object's WithPec value
        /// rather than being copied from msg.
        /// </summary>
        public void TransferData(SmbMasterMessageHostNotify msg)
        {
            // Host Notify uses the fixed SMBus host address. It is write only.
            // Resulting Data is in fact a Word Write with reversed address.

            var realMsg = new SmbMasterMessageWriteWord();
            realMsg.Address = I2cAddress.SMBUS_HOST;

            // The byte cast keeps only the low eight bits of the shifted address.
            realMsg.Command = (byte) (msg.Address.Address << 1); // Actual address of the slave as MS7..1 bits
            realMsg.Data = msg.Data; // Actual Word Content by the slave

            TransferData(realMsg);
        }


        /// <summary>
        /// Always throws, before anything reaches the bus.
        /// </summary>
        public void TransferData(SmbMasterMessageBlockWriteRead msg)
        {
            // It's not required for us to support this message type and such a master is not available on the market.
            throw new ExceptionNegativeTesterInvalidArgument(
                "SMBus messages of the type \"block write read\" are not supported.");
        }

        /// <summary>
        /// Always throws, before anything reaches the bus.
        /// </summary>
        public void TransferData(SmbMasterMessageBlockRead msg)
        {
            // It's not required for us to support this message type and such a master is not available on the market.
            throw new ExceptionNegativeTesterInvalidArgument(
                "SMBus messages of the type \"block read\" are not supported.");
        }

        /// <summary>
        /// The frame is the command, a byte count, the data bytes and an optional PEC. For 3 data
        /// bytes the count byte is 3, and the frame is 5 bytes without PEC or 6 with it. An empty
        /// list gives a count of 0. More than 255 bytes throws ExceptionMasterSmbInvalidSize before
        /// anything is sent, because the count has to fit in one byte.
        /// </summary>
        public void TransferData(SmbMasterMessageBlockWrite msg)
        {
            bool withPec = true;

            if ((msg.Data.Count < 0) || (msg.Data.Count > 255))
            {
                throw new ExceptionMasterSmbInvalidSize();
            }

            var dataTx = new List<byte>();

            dataTx.Add(msg.Command);

            // The size check above guarantees the count is at most 255, so the byte cast keeps it
            // unchanged.
            dataTx.Add((byte) msg.Data.Count);

            dataTx.AddRange(msg.Data);

            if (msg.WithPec == withPec)
            {
                byte pecTx = 0;
                CalculatePecMessageTx(msg.Address, dataTx, ref pecTx);
                dataTx.Add(pecTx);
            }

            m_master.SendTransmitter(msg.Address, dataTx);
        }


        /// <summary>
        /// Sends the command plus the 16-bit DataTx low byte first, so 0xABCD goes out as 0xCD then
        /// 0xAB. It then requests 2 bytes back, or 3 when WithPec is set.
        /// </summary>
        public void TransferData(SmbMasterMessageCmdProcessCall msg)
        {
            bool withPec = true;

            var dataTx = new List<byte>();

            dataTx.Add(msg.Command);

            dataTx.Add((byte) msg.DataTx);
            dataTx.Add((byte) (msg.DataTx >> 8));

            if (msg.WithPec == withPec)
            {
                // PEC Enabled
                m_master.SendTransmitterReceiver(msg.Address, dataTx, 3);
            }
            else
            {
                // PEC Disabled
                m_master.SendTransmitterReceiver(msg.Address, dataTx, 2);
            }
        }

        /// <summary>
        /// Sends only the command code and requests 8 bytes back, or 9 including the PEC byte.
        /// </summary>
        public void TransferData(SmbMasterMessageRead64 msg)
        {
            bool withPec = true;

            var dataTx = new List<byte>();

            dataTx.Add(msg.Command);

            if (msg.WithPec == withPec)
            {
                // PEC Enabled
                m_master.SendTransmitterReceiver(msg.Address, dataTx, 9);
            }
            else
            {
                // PEC Disabled
                m_master.SendTransmitterReceiver(msg.Address, dataTx, 8);
            }
        }

        /// <summary>
        /// Data goes out as eight bytes, lowest first. Each shift moves the next byte down, and the
        /// cast keeps its low eight bits. For 0x0102030405060708 the bytes sent are 08 07 06 05 04
        /// 03 02 01, followed by the PEC when enabled.
        /// </summary>
        public void TransferData(SmbMasterMessageWrite64 msg)
        {
            bool withPec = true;

            var dataTx = new List<byte>();

            dataTx.Add(msg.Command);

            dataTx.Add((byte) msg.Data);
            dataTx.Add((byte) (msg.Data >> 8));
            dataTx.Add((byte) (msg.Data >> 16));
            dataTx.Add((byte) (msg.Data >> 24));
            dataTx.Add((byte) (msg.Data >> 32));
            dataTx.Add((byte) (msg.Data >> 40));
            dataTx.Add((byte) (msg.Data >> 48));
            dataTx.Add((byte) (msg.Data >> 56));

            if (msg.WithPec == withPec)
            {
                byte pecTx = 0;
                CalculatePecMessageTx(msg.Address, dataTx, ref pecTx);
                dataTx.Add(pecTx);
            }

            m_master.SendTransmitter(msg.Address, dataTx);
        }

        /// <summary>
        /// Sends only the command code and requests 4 bytes back, or 5 with PEC.
        /// </summary>
        public void TransferData(SmbMasterMessageRead32 msg)
        {
            bool withPec = true;

            var dataTx = new List<byte>();

            dataTx.Add(msg.Command); // Command Code

            if (msg.WithPec == withPec)
            {
                // PEC Enabled
                m_master.SendTransmitterReceiver(msg.Address, dataTx, 5);
            }
            else
            {
                // PEC Disabled
                m_master.SendTransmitterReceiver(msg.Address, dataTx, 4);
            }
        }

        /// <summary>
        /// Data goes out low byte first, so 0x11223344 becomes 0x44 0x33 0x22 0x11 after the
        /// command code.
        /// </summary>
        public void TransferData(SmbMasterMessageWrite32 msg)
        {
            bool withPec = true;

            var dataTx = new List<byte>();

            dataTx.Add(msg.Command);

            dataTx.Add((byte) msg.Data);
            dataTx.Add((byte) (msg.Data >> 8));
            dataTx.Add((byte) (msg.Data >> 16));
            dataTx.Add((byte) (msg.Data >> 24));

            if (msg.WithPec == withPec)
            {
                byte pecTx = 0;
                CalculatePecMessageTx(msg.Address, dataTx, ref pecTx);
                dataTx.Add(pecTx);
            }

            m_master.SendTransmitter(msg.Address, dataTx);
        }

        /// <summary>
        /// Word read: sends the command code and asks for 2 bytes, or 3 when a PEC byte follows.
        /// The reply stays with the master; nothing is returned here.
        /// </summary>
        public void TransferData(SmbMasterMessageReadWord msg)
        {
            bool withPec = true;

            var dataTx = new List<byte>();

            dataTx.Add(msg.Command); // Command Code

            if (msg.WithPec == withPec)
            {
                // PEC Enabled
                m_master.SendTransmitterReceiver(msg.Address, dataTx, 3);
            }
            else
            {
                // PEC Disabled
                m_master.SendTransmitterReceiver(msg.Address, dataTx, 2);
            }
        }

        /// <summary>
        /// Word write: command, the low byte of Data, the high byte, and an optional PEC over the
        /// address and those three bytes.
        /// </summary>
        public void TransferData(SmbMasterMessageWriteWord msg)
        {
            bool withPec = true;

            var dataTx = new List<byte>();

            dataTx.Add(msg.Command);

            dataTx.Add((byte) msg.Data);
            dataTx.Add((byte) (msg.Data >> 8));

            if (msg.WithPec == withPec)
            {
                byte pecTx = 0;
                CalculatePecMessageTx(msg.Address, dataTx, ref pecTx);
                dataTx.Add(pecTx);
            }

            m_master.SendTransmitter(msg.Address, dataTx);
        }

        /// <summary>
        /// Byte read: sends the command code and asks for 1 byte, or 2 with PEC.
        /// </summary>
        public void TransferData(SmbMasterMessageReadByte msg)
        {
            bool withPec = true;

            var dataTx = new List<byte>();

            dataTx.Add(msg.Command); // Command Code

            if (msg.WithPec == withPec)
            {
                // PEC Enabled
                m_master.SendTransmitterReceiver(msg.Address, dataTx, 2);
            }
            else
            {
                // PEC Disabled
                m_master.SendTransmitterReceiver(msg.Address, dataTx, 1);
            }
        }


        /// <summary>
        /// Byte write: command, one data byte, and an optional PEC, so the frame is 2 or 3 bytes
        /// long.
        /// </summary>
        public void TransferData(SmbMasterMessageWriteByte msg)
        {
            bool withPec = true;

            var dataTx = new List<byte>();

            dataTx.Add(msg.Command);

            dataTx.Add(msg.Data);

            if (msg.WithPec == withPec)
            {
                byte pecTx = 0;
                CalculatePecMessageTx(msg.Address, dataTx, ref pecTx);
                dataTx.Add(pecTx);
            }

            m_master.SendTransmitter(msg.Address, dataTx);
        }


        /// <summary>
        /// Nothing is transmitted. The master is asked only for a read of 1 byte, or 2 when PEC is
        /// on.
        /// </summary>
        public void TransferData(SmbMasterMessageReceiveByte msg)
        {
            bool withPec = true;

            if (msg.WithPec == withPec)
            {
                m_master.SendReceiver(msg.Address, 2);
            }
            else
            {
                m_master.SendReceiver(msg.Address, 1);
            }
        }

        /// <summary>
        /// The single data byte is the whole payload, with no command code. With PEC the frame is
        /// that byte followed by a PEC over the address and it.
        /// </summary>
        public void TransferData(SmbMasterMessageSendByte msg)
        {
            bool withPec = true;

            var dataTx = new List<byte>();

            dataTx.Add(msg.Data);

            if (msg.WithPec == withPec)
            {
                byte pecTx = 0;
                CalculatePecMessageTx(msg.Address, dataTx, ref pecTx);
                dataTx.Add(pecTx);
            }

            m_master.SendTransmitter(msg.Address, dataTx);
        }

        /// <summary>
        /// There is no payload in either direction. The transmit direction sends an empty byte
        /// list, and otherwise a receive of 0 bytes is requested, so only the address and direction
        /// reach the bus.
        /// </summary>
        public void TransferData(SmbMasterMessageQuickCommand msg)
        {
            bool direction_tx = true;

            if (msg.TxDirection == direction_tx)
            {
                m_master.SendTransmitter(msg.Address, new List<byte>());
            }
            else
            {
                m_master.SendReceiver(msg.Address, 0);
            }
        }


        ///////////////////////////////////////////////////////////////////////
        // Helper Functions
        ///////////////////////////////////////////////////////////////////////

        private void CalculatePecMessageTx(I2cAddress addr, IEnumerable<byte> data, ref byte pec)
        {
            // Calculate SMBus PEC value for slave address and defined data bytes and write back to pec

            // Start Bit + 7 bit slave address + Write Bit = Sequence
            CalculateCrc8((byte) (addr.Address << 1), ref pec);

            // The PEC starts from the caller's pec, which every caller here sets to 0. It then
            // folds in the address byte with the write bit clear, so address 0x5A gives 0xB4,
            // followed by every data byte in order. The caller appends the PEC byte only after
            // this returns, so it is never part of its own calculation.
            using (IEnumerator<byte> en = data.GetEnumerator())
            {
                while (en.MoveNext())
                {
                    byte element = en.Current;
                    CalculateCrc8(element, ref pec); // command code + data
                }
            }
        }
    }
}
