/*
 * Decodes traced bus traffic into register and value lines using the IRD fixture. Each test drives
 * a Board through a callback while the tracer fills a raw list. Trace then builds an IrdMap for
 * one address, a HardwareInfo with the IRD licence flag, the parsed list, the IRD value list and
 * the formatter, in that order. Tests then read the formatter per message index. Variants of the
 * fixture are written to temp files by TestIrdWith, and each test deletes its own variant.
 */
using System;
using System.IO;
using System.Linq;
using brabevex.I2cApi.DotNet;
using Xunit;

namespace brabevex.I2cApi.DotNet.Tests
{
	public class IrdTraceTests
	{
		static readonly I2cAddress SLAVE = new I2cAddress(0x50, false);

		/// <summary>
		/// Traces the transfers on a stand-in board and decodes them with the IRD file mapped to
		/// ird_addr; the HardwareInfo is the caller's own, as when a saved trace is replayed.
		/// </summary>
		static IrdTraceFormatter Trace(string ird_file, I2cAddress ird_addr, bool ird_license, bool complete_values, Action<Board> transfers)
		{
			TracerMessageList raw = new TracerMessageList();
			using (Board board = new Board())
			{
				// The list is attached before any transfer, and ReceiveMessages runs inside the
				// using block so the records are fetched before the board is disposed.
				board.Tracer.TracerMsgList = raw;
				transfers(board);
				board.Tracer.ReceiveMessages();
			}
			IrdMap map = new IrdMap();
			map.SetIrdFile(ird_addr, ird_file);
			HardwareInfo hwinfo = new HardwareInfo();
			// The licence flag decides whether the IRD layer decodes at all; without it, register
			// lines come out as errors.
			hwinfo.SoftwareLicenses.Ird = ird_license;
			hwinfo.TimestampTimebase = 1000000000;
			IrdTraceValueList values = new IrdTraceValueList(new ParsedTracerMessageList(raw, 100), map, hwinfo, 100);
			// When true, a value whose registers arrive in separate messages is assembled from the
			// earlier message instead of being reported as incomplete.
			values.CompleteValuesUsingPreviousMessages = complete_values;
			return new IrdTraceFormatter(values, 100);
		}

		static string TestIrdWith(string from, string to)
		{
			string path = Path.GetTempFileName();
			File.WriteAllText(path, File.ReadAllText(IrdTests.TestIrd).Replace(from, to));
			return path;
		}

		static void I2cWriteAndReadCounter(Board board)
		{
			// Writes FE FF at sub address 0x04, then reads two bytes back after setting the
			// register pointer to 0x04 in a single list. The TX and RX sides should decode
			// identically.
			board.Master.TransferData(new MasterMessageTx(SLAVE, new byte[] { 0x04, 0xFE, 0xFF }));
			board.Master.TransferData(new MasterMessageList { new MasterMessageTx(SLAVE, new byte[] { 0x04 }), new MasterMessageRx(SLAVE, 2) });
		}

		[Fact]
		public void AnI2cWriteAndReadComeOutAsRegistersAndValues()
		{
			IrdTraceFormatter f = Trace(IrdTests.TestIrd, SLAVE, true, false, board =>
			{
				I2cWriteAndReadCounter(board);
				board.Master.TransferData(new MasterMessageTx(SLAVE, new byte[] { 0x00, 0x02, 0x5A }));
				// a read without register pointer goes on from where the last access ended
				board.Master.TransferData(new MasterMessageRx(SLAVE, 1));
			});
			// Four messages in all: the counter write, the pointer write with its read, the write
			// at 0x00, and the bare read.
			Assert.Equal(4, f.Count);

			IrdTraceFormatter.RawSubMessage raw = Assert.IsType<IrdTraceFormatter.RawSubMessage>(Assert.Single(f.GetRawMsg(0)));
			Assert.Equal("04 FE FF", raw.Data);
			// START, 3 bytes of 9 bits and STOP at 100 kHz
			Assert.Equal(new ParsedTimestamp(370000, 1000000000).ToString(), f.GetMsgTime(0));

			for (int i = 0; i < 2; i++)
			{
				IrdTraceFormatter.RegisterMessage reg = Assert.IsType<IrdTraceFormatter.RegisterMessage>(Assert.Single(f.GetRegisterMsg(i)));
				Assert.Equal(i == 0 ? "TX" : "RX", reg.Direction);
				Assert.Equal("0x04", reg.RegValue);
				Assert.Equal("Counter", reg.RegName);
				Assert.Equal("FE FF", reg.Value);
				IrdTraceFormatter.ValueMessage value = Assert.IsType<IrdTraceFormatter.ValueMessage>(Assert.Single(f.GetValueMsg(i)));
				Assert.Equal(i == 0 ? "TX" : "RX", value.Direction);
				Assert.Equal("Counter", value.Name);
				// FE FF is taken low byte first as 0xFFFE, which is -2 as a signed 16-bit counter
				// and spans bits 15:0 of register 0x04.
				Assert.Equal("-2", value.Value);
				Assert.Equal(new[] { "0x04 (15:0)" }, value.Registers);
			}

			IrdTraceFormatter.ValueMessage[] values = f.GetValueMsg(2).Cast<IrdTraceFormatter.ValueMessage>().ToArray();
			Assert.Equal(new[] { "Mode", "Temperature limit" }, values.Select(v => v.Name));
			// The write at 0x00 of 02 5A yields two values: 0x02 names Active, as in the mode
			// type, and 0x5A = 90 gives 90 / 2 - 40 = 5.0 degC.
			Assert.Equal(new[] { "Active", (5.0).ToString("f1") + " degC" }, values.Select(v => v.Value));
			Assert.Equal("0x00 (1:0)", values[0].Registers[0]);

			// Writing two bytes from 0x00 leaves the pointer at 0x02, so the bare read lands on
			// the revision register, whose byte is flagged out of range.
			IrdTraceFormatter.ValueMessage revision = Assert.IsType<IrdTraceFormatter.ValueMessage>(Assert.Single(f.GetValueMsg(3)));
			Assert.Equal("Revision", revision.Name);
			Assert.Equal("RANGE", revision.OutOfRange);
		}

		[Fact]
		public void AnSmbusWordWithPecComesOutWithItsPecStatus()
		{
			// The bus becomes SMBus with PEC, and block registers switch to the SMBus block format
			// that goes with it.
			string smb = TestIrdWith("<bus_type type=\"i2c\" />", "<bus_type type=\"smb\" pec=\"true\" />");
			File.WriteAllText(smb, File.ReadAllText(smb).Replace("format=\"block\"", "format=\"smb_block\""));
			IrdTraceFormatter f = Trace(smb, SLAVE, true, false, board =>
			{
				using (SmbMaster master = new SmbMaster(board))
				{
					master.TransferData((SmbMasterMessage) new SmbMasterMessageWriteWord(SLAVE, 0x04, 0x1234, true));
					master.TransferData((SmbMasterMessage) new SmbMasterMessageReadWord(SLAVE, 0x04, true));
				}
			});

			Assert.Equal(2, f.Count);
			for (int i = 0; i < 2; i++)
			{
				IrdTraceFormatter.RegisterMessage reg = Assert.IsType<IrdTraceFormatter.RegisterMessage>(Assert.Single(f.GetRegisterMsg(i)));
				Assert.Equal(i == 0 ? "TX" : "RX", reg.Direction);
				Assert.Equal("Counter", reg.RegName);
				// The word 0x1234 travels low byte first as "34 12" and decodes to 4660. The PEC
				// byte must check out on both directions.
				Assert.Equal("34 12", reg.Value);
				Assert.Equal("OK", reg.PecStatus);
				IrdTraceFormatter.ValueMessage value = Assert.IsType<IrdTraceFormatter.ValueMessage>(Assert.Single(f.GetValueMsg(i)));
				Assert.Equal("4660", value.Value);
				Assert.Equal("OK", value.PecStatus);
			}
			File.Delete(smb);
		}

		[Fact]
		public void WithoutTheIrdLicenceOrAtAnUnmappedAddressNoRegisterIsDecoded()
		{
			// Both cases must fail the same way: no licence, and an IRD mapped to a different
			// address than the traffic uses.
			foreach (IrdTraceFormatter f in new[] {
				Trace(IrdTests.TestIrd, SLAVE, false, false, I2cWriteAndReadCounter),
				Trace(IrdTests.TestIrd, new I2cAddress(0x51, false), true, false, I2cWriteAndReadCounter) })
			{
				Assert.Equal(2, f.Count);
				// The second message keeps its two raw parts, the pointer write and the read, even
				// though nothing is decoded.
				Assert.Equal(2, f.GetRawMsg(1).Length);
				IrdTraceFormatter.RegisterMessageError error = Assert.IsType<IrdTraceFormatter.RegisterMessageError>(Assert.Single(f.GetRegisterMsg(0)));
				Assert.Equal("Unknown IC", error.ErrorDescription);
				Assert.All(f.GetRegisterMsg(1), r => Assert.IsType<IrdTraceFormatter.RegisterMessageError>(r));
				Assert.All(f.GetValueMsg(1), v => Assert.IsType<IrdTraceFormatter.ValueMessageError>(v));
			}
		}

		[Fact]
		public void AWriteToAMappedButAbsentDeviceShowsTheNackOnItsValueLine()
		{
			I2cAddress absent = new I2cAddress(0x51, false);
			// The IRD is mapped to the absent address, so the master throws on NACK, yet the
			// failed transfer is still traced and decoded as an error.
			IrdTraceFormatter f = Trace(IrdTests.TestIrd, absent, true, false, board =>
				Assert.Throws<ExceptionMasterAddress>(() => board.Master.TransferData(new MasterMessageTx(absent, new byte[] { 0x04, 0xFE, 0xFF }))));
			Assert.Equal("I2C Address: NACK", Assert.IsType<IrdTraceFormatter.RegisterMessageError>(Assert.Single(f.GetRegisterMsg(0))).ErrorDescription);
			Assert.Equal("I2C Address: NACK", Assert.IsType<IrdTraceFormatter.ValueMessageError>(Assert.Single(f.GetValueMsg(0))).ErrorDescription);
		}

		[Fact]
		public void AValueSplitOverTwoMessagesIsCompletedFromTheEarlierOne()
		{
			// Inserts a value called Split ahead of counter. Its low byte comes from reg_config
			// and its high byte from reg_temp, so a single write never covers it.
			string split = TestIrdWith("<value id=\"counter\"",
				"<value id=\"split\" name=\"Split\" direction=\"rw\"><source register=\"reg_config\" /><source register=\"reg_temp\" /><type name=\"t_counter\" /></value><value id=\"counter\"");
			foreach (bool complete in new[] { false, true })
			{
				IrdTraceFormatter f = Trace(split, SLAVE, true, complete, board =>
				{
					board.Master.TransferData(new MasterMessageTx(SLAVE, new byte[] { 0x00, 0x01 }));
					board.Master.TransferData(new MasterMessageTx(SLAVE, new byte[] { 0x01, 0x02 }));
				});
				// The test takes the last value line of the second write as the Split value.
				IrdTraceFormatter.ValueMessageBase split_value = f.GetValueMsg(1).Last();
				if (complete)
				{
					IrdTraceFormatter.ValueMessage value = Assert.IsType<IrdTraceFormatter.ValueMessage>(split_value);
					Assert.Equal("Split", value.Name);
					// The two writes combine to 0x01 + 0x02 * 256 = 513, and both register parts
					// are listed.
					Assert.Equal("513", value.Value);
					Assert.Equal(new[] { "0x00 (7:0)", "0x01 (7:0)" }, value.Registers);
				}
				else
				{
					Assert.Equal("Value Incomplete", Assert.IsType<IrdTraceFormatter.ValueMessageError>(split_value).ErrorDescription);
				}
			}
			File.Delete(split);
		}
	}
}
