/*
 * Builds negative-tester master and slave programs and checks them as sequences of SCL/SDA levels
 * with tick times. Decode turns a master program back into start, stop and byte tokens, and Crc8
 * gives the expected SMBus PEC. WriteProgram builds a raw write that is run on the board, traced
 * and read back with the normal master. The remaining tests check bit timing, tick conversion,
 * SMBus and PMBus framing, a size refusal and a slave program.
 */
using System.Collections.Generic;
using System.Linq;
using brabevex.I2cApi.DotNet;
using Xunit;

namespace brabevex.I2cApi.DotNet.Tests
{
	public class NegativeTesterTests
	{
		/// <summary>
		/// Reads a master program back as bus tokens: "S", "P", and per 9 bits the byte in hex (or
		/// "rd" when the master only samples it) followed by "A"/"N" (ACK/NACK sent by the master)
		/// or "r" (the ACK bit sampled by the master).
		/// </summary>
		static List<string> Decode(NegativeTester.MessagesMaster messages)
		{
			var tokens = new List<string>();
			var bits = new List<NegativeTester.LevelsMaster>();
			bool scl = true, sda = true;
			NegativeTester.LevelsMaster bit = null;
			foreach (NegativeTester.LevelsMaster level in messages.Levels)
			{
				// A rising SCL edge marks the level at which the bit is sampled; it is kept until
				// SCL falls.
				if (level.Scl && !scl)
					bit = level;
				else if (level.Scl && level.Sda != sda)
				{
					tokens.Add(level.Sda ? "P" : "S");
					bit = null;
					bits.Clear();
				}
				else if (!level.Scl && scl && bit != null)
				{
					// A bit counts only once SCL falls again, so the 9th completed bit closes a
					// byte plus its acknowledge bit.
					bits.Add(bit);
					bit = null;
					if (bits.Count == 9)
					{
						// The first 8 bits are shifted in most significant first.
						int value = bits.Take(8).Aggregate(0, (v, b) => (v << 1) | (b.Sda ? 1 : 0));
						// If the master did not drive SDA on the first bit, it only reads that
						// byte, so the value is shown as "rd".
						string data = bits[0].DriveSda ? value.ToString("X2") : "rd";
						tokens.Add(data + (bits[8].DriveSda ? (bits[8].Sda ? "N" : "A") : "r"));
						bits.Clear();
					}
				}
				scl = level.Scl;
				sda = level.Sda;
			}
			return tokens;
		}

		static byte Crc8(params byte[] data)
		{
			int crc = 0;
			foreach (byte b in data)
			{
				crc ^= b;
				for (int i = 0; i < 8; i++)
					crc = ((crc & 0x80) != 0 ? (crc << 1) ^ 0x07 : crc << 1) & 0xFF;
			}
			return (byte) crc;
		}

		static NegativeTester.MessagesMaster WriteProgram(byte address, params byte[] data)
		{
			using (var master = new NegativeTesterMaster())
			{
				master.SendStart();
				// The address is shifted left with a zero read/write bit, so 0x50 goes out as
				// 0xA0.
				foreach (byte b in new[] { (byte) (address << 1) }.Concat(data))
				{
					master.SendByte(b);
					master.ReceiveAckBit(false);
				}
				master.SendStop();
				return master.GetMessages();
			}
		}

		[Fact]
		public void AWriteProgramRunsOnTheBoardBusAndCompletes()
		{
			var slave = new I2cAddress(0x50, false);
			using (Board board = new Board())
			using (TracerMessageList list = new TracerMessageList())
			{
				board.Tracer.TracerMsgList = list;
				var results = new List<NegativeTester.EResult>();
				board.NegativeTester.Completion += (sender, e) => results.Add(e.Result);
				// Sub address 0x3A, then data 15 8E. The program must complete, the data must be
				// readable with the ordinary master, and the traffic must be traced.
				board.NegativeTester.TransferData(WriteProgram(0x50, 0x3A, 0x15, 0x8E));
				Assert.Equal(NegativeTester.EResult.RESULT_OK, Assert.Single(results));
				var read = new MasterMessageRx(slave, 2);
				board.Master.TransferData(new MasterMessageList { new MasterMessageTx(slave, new byte[] { 0x3A }), read });
				Assert.Equal(new byte[] { 0x15, 0x8E }, read.Data);
				board.Tracer.ReceiveMessages();
				var traced = (ParsedTraceData) new ParsedTracerMessageList(list, 16)[0];
				Assert.Equal(slave, traced.Address);
				Assert.Equal(new byte[] { 0x3A, 0x15, 0x8E }, traced.Data);

				// With 0x51 unanswered the program reports a NACK, and the bytes at 0x3A stay 15
				// 8E because no 77 was stored.
				board.NegativeTester.TransferData(WriteProgram(0x51, 0x3A, 0x77, 0x77));
				Assert.Equal(NegativeTester.EResult.RESULT_NACK, results[1]);
				Assert.Equal(2, results.Count);
				read = new MasterMessageRx(slave, 2);
				board.Master.TransferData(new MasterMessageList { new MasterMessageTx(slave, new byte[] { 0x3A }), read });
				Assert.Equal(new byte[] { 0x15, 0x8E }, read.Data);
			}
		}

		[Fact]
		public void MasterProgramGivesTheLevelsAndTimesOfItsBitrate()
		{
			using (var master = new NegativeTesterMaster())
			{
				master.Bitrate = 200000;
				// At 200 kHz a bit lasts 5000 ns. SCL is high for 2500 ns, which is 250 ticks, and
				// each low half is 125 ticks.
				Assert.Equal(2500u, master.TimeHigh);
				master.SendStart();
				master.SendByte(0xA5);
				master.SendAckBit();
				master.SendStop();

				var expected = new List<string> { "1 0 250" };
				// The bits of 0xA5 (1010 0101) followed by an ACK of 0, each as low, high, low
				// with 125, 250 and 125 ticks.
				foreach (bool d in new[] { true, false, true, false, false, true, false, true, false })
				{
					int v = d ? 1 : 0;
					expected.AddRange(new[] { "0 " + v + " 125", "1 " + v + " 250", "0 " + v + " 125" });
				}
				// The stop: SCL low, then SCL high with SDA low, then SDA rising.
				expected.AddRange(new[] { "0 0 125", "1 0 250", "1 1 250" });
				var levels = master.GetMessages().Levels;
				Assert.Equal(expected, levels.Select(l => (l.Scl ? 1 : 0) + " " + (l.Sda ? 1 : 0) + " " + l.Time).ToList());
				Assert.Equal(2500ul, NegativeTester.ConvertTicksToNanoseconds(levels[0].Time));

				master.Clear();
				Assert.Empty(master.GetMessages().Levels);
			}
		}

		[Fact]
		public void TicksAndNanosecondsRoundTrip()
		{
			Assert.Equal(12345u, NegativeTester.ConvertNanosecondsToTicks(NegativeTester.ConvertTicksToNanoseconds(12345)));
			Assert.Equal((ulong) NegativeTester.TIMEBASE * 7, NegativeTester.ConvertTicksToNanoseconds(NegativeTester.ConvertNanosecondsToTicks((ulong) NegativeTester.TIMEBASE * 7)));
		}

		[Fact]
		public void SmbusWriteByteWithPecSendsAddressCommandDataAndPec()
		{
			using (var master = new NegativeTesterMaster())
			{
				master.SendSmbMasterMessage(new SmbMasterMessageWriteByte(new I2cAddress(0x50, false), 0x10, 0x22, true));
				string pec = Crc8(0xA0, 0x10, 0x22).ToString("X2");
				// Every byte ends with "r" because the master samples the slave's ACK. The PEC
				// covers address, command and data.
				Assert.Equal(new[] { "S", "A0r", "10r", "22r", pec + "r", "P" }, Decode(master.GetMessages()));

				master.Clear();
				master.SendSmbMasterMessage(new SmbMasterMessageReadWord(new I2cAddress(0x50, false), 0x10, false));
				// The word read uses a repeated start with 0xA1 for reading, ACKs the first byte
				// and NACKs the last.
				Assert.Equal(new[] { "S", "A0r", "10r", "S", "A1r", "rdA", "rdN", "P" }, Decode(master.GetMessages()));
			}
		}

		[Fact]
		public void PmbusGroupCommandEndsWithOneStop()
		{
			using (var master = new NegativeTesterMaster())
			{
				var group = new PmbusMasterMessageGroupCmd(new[]
				{
					new PmbusMasterMessageCmd(new I2cAddress(0x20, false), 0x01, new byte[] { 0x80 }),
					new PmbusMasterMessageCmd(new I2cAddress(0x21, false), 0x01, new byte[] { 0x40 }),
				}, false);
				master.SendPmbusMasterMessage(group);
				// 0x20 and 0x21 go out as 0x40 and 0x42; the second command follows a repeated
				// start, and a single stop ends the group.
				Assert.Equal(new[] { "S", "40r", "01r", "80r", "S", "42r", "01r", "40r", "P" }, Decode(master.GetMessages()));
			}
		}

		[Fact]
		public void BlockWriteOver255BytesIsRefused()
		{
			using (var master = new NegativeTesterMaster())
			{
				var msg = new SmbMasterMessageBlockWrite(new I2cAddress(0x50, false), 0x10, new byte[256], false);
				Assert.Throws<ExceptionMasterSmbInvalidSize>(() => master.SendSmbMasterMessage(msg));
				// The oversized block is refused before any level is added to the program.
				Assert.Empty(master.GetMessages().Levels);
			}
		}

		[Fact]
		public void SlaveProgramReadsBackItsSteps()
		{
			using (var slave = new NegativeTesterSlave())
			{
				slave.SlaveAddress = 0x50;
				slave.CreateStart();
				slave.CreateReceiver(1);
				// Stretching is set after the receiver step, so only the transmitter steps carry
				// time 100, one tenth of 1000, the same ratio as between nanoseconds and ticks
				// above.
				slave.Stretching = 1000;
				slave.CreateTransmitterByte(0x81);
				slave.CreateTransmitterAckBit();

				var messages = slave.GetMessages();
				Assert.Equal(0x50, messages.SlaveAddr);
				Assert.Single(messages.Msgs);
				var steps = messages.Msgs[0].Select(l => (l.Scl ? 1 : 0) + " " + (l.Sda ? 1 : 0) + " " + (l.DriveSda ? 1 : 0) + " " + l.Time).ToList();
				var expected = Enumerable.Repeat("1 1 0 0", 8).Concat(new[] { "1 0 1 0" })
					.Concat(new[] { "0 1 1 100" }).Concat(Enumerable.Repeat("0 0 1 100", 6)).Concat(new[] { "0 1 1 100", "0 1 0 100" });
				Assert.Equal(expected, steps);
			}
		}
	}
}
