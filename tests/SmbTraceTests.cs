/*
 * Checks that the SMBus message parser turns a list of traced packets into a typed SMBus message,
 * chosen by looking up the first transmitted byte in a command map, and that the plug-in formatter
 * writes bit fields into a rich text box. Packet builds one traced packet and Parser builds a
 * parser whose map holds four commands, one for each message type. Every test builds its own
 * parser, so no state is shared between them.
 */
using System.Collections;
using System.Windows.Forms;
using brabevex.I2cApi.DotNet;
using Xunit;

namespace brabevex.I2cApi.DotNet.Tests
{
	public class SmbTraceTests
	{
		/// <summary>
		/// Every packet goes to address 0x50, has a start condition and no NACK positions. tx picks
		/// transmit or receive, and stop says whether the packet ends with a stop condition, so a
		/// packet with stop false followed by a receive packet models a read after a repeated
		/// start.
		/// </summary>
		static ParsedTraceData Packet(bool tx, bool stop, params byte[] data)
		{
			ParsedTraceData msg = new ParsedTraceData();
			msg.Address = new I2cAddress(0x50, false);
			msg.Direction = tx ? ParsedTraceData.DataDirection.DIRECTION_TX : ParsedTraceData.DataDirection.DIRECTION_RX;
			msg.StartCond = true;
			msg.StopCond = stop;
			msg.NackPos = new int[0];
			msg.Data = data;
			return msg;
		}

		static SmbMessageParser Parser()
		{
			// A command byte that is not added here, such as 0x11, makes Interpret return null.
			SmbMessageParser.Cmd2TypeMap map = new SmbMessageParser.Cmd2TypeMap();
			map.Add(0x10, SmbMessageParser.MessageType.BYTE, "CONFIG");
			map.Add(0x20, SmbMessageParser.MessageType.WORD, "VOUT");
			map.Add(0x30, SmbMessageParser.MessageType.BLOCK, "MFR_ID");
			map.Add(0x40, SmbMessageParser.MessageType.PROCESS_CALL, "CALC");
			return new SmbMessageParser(map);
		}

		[Fact]
		public void TransfersAreInterpretedByTheirCommandType()
		{
			SmbMessageParser parser = Parser();

			// One transmitted packet with stop, holding command 0x10 and one data byte, gives a
			// byte write; there is no extra byte, so there is no PEC.
			SmbTracerMessageWriteByte write_byte = Assert.IsType<SmbTracerMessageWriteByte>(
				parser.Interpret(new ArrayList { Packet(true, true, 0x10, 0x55) }));
			Assert.Equal("CONFIG", write_byte.command_name);
			Assert.Equal(0x55, write_byte.data_byte);
			Assert.Equal(SmbTracerMessage.Pec.PEC_NOT_AVAILABLE, write_byte.pec);

			// The first received byte is the block length, 3, and the block data comes back
			// without it.
			SmbTracerMessageBlockRead block_read = Assert.IsType<SmbTracerMessageBlockRead>(
				parser.Interpret(new ArrayList { Packet(true, false, 0x30), Packet(false, true, 3, 0x41, 0x42, 0x43) }));
			Assert.Equal("MFR_ID", block_read.command_name);
			Assert.Equal(new byte[] { 0x41, 0x42, 0x43 }, block_read.data.ByteArray);

			// Words are little endian: 0x01 0x02 gives 0x0201 and the returned 0x03 0x04 gives
			// 0x0403.
			SmbTracerMessageProcessCall call = Assert.IsType<SmbTracerMessageProcessCall>(
				parser.Interpret(new ArrayList { Packet(true, false, 0x40, 0x01, 0x02), Packet(false, true, 0x03, 0x04) }));
			Assert.Equal("CALC", call.command_name);
			Assert.Equal(0x0201, call.data_word);
			Assert.Equal(0x0403, call.result_word);
		}

		[Fact]
		public void ReadWordPecCoversBothPackets()
		{
			SmbMessageParser parser = Parser();
			// PEC 0xCD is the CRC-8 of 0xA0 0x20 0xA1 0x34 0x12.
			SmbTracerMessageReadWord word = Assert.IsType<SmbTracerMessageReadWord>(
				parser.Interpret(new ArrayList { Packet(true, false, 0x20), Packet(false, true, 0x34, 0x12, 0xCD) }));
			Assert.Equal("VOUT", word.command_name);
			// 0x34 then 0x12 give 0x1234, and the third received byte is taken as the PEC.
			Assert.Equal(0x1234, word.data_word);
			Assert.Equal(SmbTracerMessage.Pec.PEC_OK, word.pec);

			// Only the first data byte changes, from 0x34 to 0x35, and the PEC byte stays the
			// same, so the check must compute the checksum over the data rather than just read the
			// byte.
			SmbTracerMessage corrupted = parser.Interpret(new ArrayList { Packet(true, false, 0x20), Packet(false, true, 0x35, 0x12, 0xCD) });
			Assert.Equal(SmbTracerMessage.Pec.PEC_CHECKSUM_ERROR, corrupted.pec);
		}

		[Fact]
		public void UnmappedCommandOrWrongFramingGivesNull()
		{
			SmbMessageParser parser = Parser();
			Assert.Null(parser.Interpret(new ArrayList { Packet(true, true, 0x11, 0x55) }));
			// A word command with only one data byte fits no word message.
			Assert.Null(parser.Interpret(new ArrayList { Packet(true, true, 0x20, 0x55) }));
		}

		[Fact]
		public void OutputValueAsBitsWritesNameInBoldAndBitsInStandardFont()
		{
			// The formatter appends its output to this box, which is disposed at the end.
			using (RichTextBox box = new RichTextBox())
			{
				PlugInFormatter formatter = new PlugInFormatter(box);
				SmbTracerMessageReadWord word = new SmbTracerMessageReadWord();
				word.data_word = 0x0100;
				// Bits 8 down to 7 of 0x0100 are 1 and 0 and are written most significant first,
				// giving "10".
				formatter.OutputValueAsBits(word, 7, 8, "MODE");
				SmbTracerMessageWriteByte data = new SmbTracerMessageWriteByte();
				data.data_byte = 0x05;
				// Bits 3 down to 0 of 0x05 give 0101, and the extra text follows after a space.
				formatter.OutputValueAsBits(data, 0, 3, "LOW", "on");

				Assert.Equal("MODE: 10\nLOW: 0101 on\n", box.Text);
				// Characters 0 to 3 are "MODE", and characters 6 and 7 are the bits "10".
				box.Select(0, 4);
				Assert.True(box.SelectionFont.Bold);
				box.Select(6, 2);
				Assert.False(box.SelectionFont.Bold);
			}
		}
	}
}
