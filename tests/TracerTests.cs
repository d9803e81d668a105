/*
 * Runs real transfers on a Board's master while its tracer records into a TracerMessageList, then
 * checks how ParsedTracerMessageList groups the raw records into messages and complete messages,
 * and how FormattedTraceData renders flags, lengths and times. Each test attaches the list to
 * board.Tracer before any transfer and calls ReceiveMessages before parsing; ReceiveMessages
 * returns the number of raw records it received. The third test uses a list backed by files in a
 * temporary directory. It removes records from the front and checks that the same parsed list
 * shifts its indexes and that the temporary files go away.
 */
using System;
using System.IO;
using brabevex.I2cApi.DotNet;
using Xunit;

namespace brabevex.I2cApi.DotNet.Tests
{
	public class TracerTests
	{
		/// <summary>
		/// Casts the entry, so an entry that is no ParsedTraceData would throw
		/// InvalidCastException.
		/// </summary>
		private static ParsedTraceData Msg(ParsedTracerMessageList parsed, int index)
		{
			return (ParsedTraceData) parsed[index];
		}

		[Fact]
		public void TracedTransfersReadBackParsedAndFormatted()
		{
			using (Board board = new Board())
			using (TracerMessageList list = new TracerMessageList())
			using (SmbMaster smb = new SmbMaster(board))
			{
				board.Tracer.TracerMsgList = list;
				board.Master.TransferData(new MasterMessageTx(new I2cAddress(0x50, false), new byte[] { 0x10, 0xAB, 0xCD }));
				SmbMasterMessageReadWord read_word = new SmbMasterMessageReadWord(new I2cAddress(0x50, false), 0x11, false);
				smb.TransferData(read_word);
				// Address 0x33 gets no acknowledge, so the transfer throws, yet its START, address
				// and STOP are still traced as the last three of the 17 records.
				Assert.Throws<ExceptionMasterAddress>(() => board.Master.TransferData(new MasterMessageTx(new I2cAddress(0x33, false), new byte[] { 1 })));
				// START, address, 3 bytes, STOP; START, address, command, REPEATED START, address, 2 bytes, STOP;
				// START, address, STOP.
				Assert.Equal(17, board.Tracer.ReceiveMessages());

				ParsedTracerMessageList parsed = new ParsedTracerMessageList(list, 16);
				// The four messages are the write, the command part of the read word up to the
				// repeated start, the read part, and the NACKed address. The two read-word parts
				// form one complete message, so there are three complete messages.
				Assert.Equal(4, parsed.Count);
				Assert.Equal(3, parsed.CompleteMessageCount);
				Assert.Single(parsed.GetCompleteMessage(0));
				ParsedTraceDataBase[] smb_msgs = parsed.GetCompleteMessage(1);
				Assert.Equal(2, smb_msgs.Length);
				// The complete message holds the same object as the flat list, not a copy.
				Assert.Same(parsed[2], smb_msgs[1]);

				ParsedTraceData write = Msg(parsed, 0);
				Assert.Equal(new I2cAddress(0x50, false), write.Address);
				Assert.Equal(ParsedTraceData.I2cAddressStatus.I2C_ADDRESS_OK, write.AddressStatus);
				Assert.Equal(ParsedTraceData.DataDirection.DIRECTION_TX, write.Direction);
				Assert.Equal(new byte[] { 0x10, 0xAB, 0xCD }, write.Data);
				Assert.Empty(write.NackPos);
				ParsedTraceData command = Msg(parsed, 1);
				Assert.Equal(new byte[] { 0x11 }, command.Data);
				Assert.True(command.StartCond);
				Assert.False(command.StopCond);
				ParsedTraceData word = Msg(parsed, 2);
				Assert.Equal(ParsedTraceData.DataDirection.DIRECTION_RX, word.Direction);
				Assert.Equal(new byte[] { 0xCD, 0x00 }, word.Data);
				// The bytes 0xCD 0x00 read back little endian give 0x00CD.
				Assert.Equal(0x00CD, read_word.Data);
				// The master's NACK of the last byte read is no NACK position.
				Assert.Equal(2, word.NumberOfAckDataBytes);
				ParsedTraceData nack = Msg(parsed, 3);
				Assert.Equal(new I2cAddress(0x33, false), nack.Address);
				Assert.Equal(ParsedTraceData.I2cAddressStatus.I2C_ADDRESS_NACK, nack.AddressStatus);
				Assert.Empty(nack.Data);

				FormattedTraceData formatted = new FormattedTraceData(parsed, board.HardwareInfoOfOpenBoard);
				// The first field shows the address status ("ADDR" for the NACKed address), the
				// second the direction, and the third S for a start plus P for a stop.
				Assert.Equal("OK   TX SP LS", formatted.GetFlags(0));
				Assert.Equal("OK   TX S  LS", formatted.GetFlags(1));
				Assert.Equal("OK   RX SP LS", formatted.GetFlags(2));
				Assert.Equal("ADDR TX SP LS", formatted.GetFlags(3));
				Assert.Equal("3", formatted.GetLength(0));
				Assert.Equal("2", formatted.GetLength(2));
				// 100 kHz: a condition takes 10 µs, a byte 90 µs.
				Assert.Equal("370.00 µs", formatted.GetMsgTime(0));
				Assert.Equal("10.00 µs", formatted.GetIdleTime(1));
				Assert.Equal("380.00 µs", formatted.GetAbsTime(1, write.StartTimestamp));
			}
		}

		[Fact]
		public void PartsUpToARepeatedStartKeepTheirLastByteAndAHeldBusJoinsTheNextTransfer()
		{
			I2cAddress slave = new I2cAddress(0x50, false);
			using (Board board = new Board())
			using (TracerMessageList list = new TracerMessageList())
			{
				board.Tracer.TracerMsgList = list;
				// A write and a read in one list are joined by a repeated start, so they give
				// parts 0 and 1.
				board.Master.TransferData(new MasterMessageList { new MasterMessageTx(slave, new byte[] { 0x41 }), new MasterMessageRx(slave, 3) });
				MasterMessageTx held = new MasterMessageTx(slave, new byte[] { 0x42, 0x99 });
				// With weak termination the transfer ends without STOP. The next transfer's parts
				// then join it, so complete message 1 has three parts: the held write, the write
				// of 0x42 and the one-byte read.
				held.WeakTermination = true;
				board.Master.TransferData(held);
				board.Master.TransferData(new MasterMessageList { new MasterMessageTx(slave, new byte[] { 0x42 }), new MasterMessageRx(slave, 1) });
				board.Tracer.ReceiveMessages();

				ParsedTracerMessageList parsed = new ParsedTracerMessageList(list, 16);
				Assert.Equal(5, parsed.Count);
				Assert.Equal(2, parsed.CompleteMessageCount);
				Assert.Equal(3, parsed.GetCompleteMessage(1).Length);
				// Part 4 is that final one-byte read, and its data is 0x99.
				Assert.Equal(new byte[] { 0x99 }, Msg(parsed, 4).Data);
				FormattedTraceData formatted = new FormattedTraceData(parsed, board.HardwareInfoOfOpenBoard);
				// START bit, address byte and data byte up to the repeated START: 10 µs + 2 * 90 µs.
				Assert.Equal("190.00 µs", formatted.GetMsgTime(0));
				// Parts 1 and 3 follow a part without STOP, so there is no idle gap and the
				// formatter gives an empty string.
				Assert.Equal("", formatted.GetIdleTime(1));
				Assert.Equal("", formatted.GetIdleTime(3));
			}
		}

		[Fact]
		public void LongTraceKeepsWorkingWhenOldRecordsAreRemoved()
		{
			// A unique directory per run, which the finally block deletes with its contents even
			// when an assertion fails.
			string temp_path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
			Directory.CreateDirectory(temp_path);
			try
			{
				using (Board board = new Board())
				using (TracerMessageList list = new TracerMessageList(temp_path))
				{
					board.Tracer.TracerMsgList = list;
					// Each transfer gives 5 records: START, address, two data bytes and STOP.
					for (int i = 0; i < 1100; i++)
						board.Master.TransferData(new MasterMessageTx(new I2cAddress(0x50, false), new byte[] { (byte) i, 0x5A }));
					Assert.Equal(1100 * 5, board.Tracer.ReceiveMessages());
					ParsedTracerMessageList parsed = new ParsedTracerMessageList(list, 16);
					Assert.Equal(1100, parsed.Count);
					Assert.Equal(new byte[] { 1, 0x5A }, Msg(parsed, 1).Data);

					// Records 0..2 of message 1000 go; its rest stays as a message without start.
					list.RemoveFront(1000 * 5 + 3);
					// parsed is the same object as before, and it follows the removal: 1000 whole
					// messages go, so index 0 is the rest of message 1000.
					Assert.Equal(100, parsed.Count);
					Assert.Equal(100, parsed.CompleteMessageCount);
					Assert.False(Msg(parsed, 0).StartCond);
					Assert.Equal(ParsedTraceData.I2cAddressStatus.I2C_ADDRESS_NOT_AVAILABLE, Msg(parsed, 0).AddressStatus);
					// The remaining records of message 1000 are its second data byte and STOP, so
					// the message has no start and no address.
					Assert.Equal(new byte[] { 0x5A }, Msg(parsed, 0).Data);
					// 1001 % 256 matches the byte cast of the loop counter 1001.
					Assert.Equal(new byte[] { 1001 % 256, 0x5A }, Msg(parsed, 1).Data);
					Assert.Equal(99, parsed.GetIndexByTimestamp(Msg(parsed, 99).StartTimestamp, true));
					Assert.NotEmpty(Directory.GetFiles(temp_path));
				}
				// Disposing the file-backed list empties its directory.
				Assert.Empty(Directory.GetFiles(temp_path));

				// A temp file goes as soon as all its start references are removed.
				using (TracerStartReferencesList references = new TracerStartReferencesList(temp_path))
				{
					for (long i = 0; i < 1100000; i++)
						references.Add(i * 2);
					// 1,100,000 references fill two files. Removing exactly 1,048,576 from the
					// front deletes one of them, so that is how many the first file held.
					Assert.Equal(2, Directory.GetFiles(temp_path).Length);
					references.RemoveFront(1048576);
					Assert.Single(Directory.GetFiles(temp_path));
					// After the removal, index 0 is the former entry 1048576, and its value 2 *
					// 1048576 is unchanged.
					Assert.Equal(2 * 1048576, references[0]);
					Assert.Equal(2 * 1099999, references[references.Count - 1]);
				}
			}
			finally
			{
				Directory.Delete(temp_path, true);
			}
		}
	}
}
