/*
 * Runs plain I2C master transfers against the board's simulated slave at 0x50: a write and
 * read-back in one list, a NACKed address, the progress callback that can stop a transfer, and an
 * address scan.
 */
using System.Collections.Generic;
using brabevex.I2cApi.DotNet;
using Xunit;

namespace brabevex.I2cApi.DotNet.Tests
{
	public class MasterTests
	{
		static readonly I2cAddress SLAVE = new I2cAddress(0x50, false);

		[Fact]
		public void BytesWrittenToTheSlaveAreReadBackInOneList()
		{
			using (Board board = new Board())
			{
				MasterMessageTx write = new MasterMessageTx(SLAVE, new byte[] { 0x10, 0xA1, 0xA2, 0xA3 });
				MasterMessageTx pointer = new MasterMessageTx(SLAVE, new byte[] { 0x11 });
				MasterMessageRx read = new MasterMessageRx(SLAVE, 2);
				board.Master.TransferData(new MasterMessageList { write, pointer, read });
				Assert.Equal(4u, write.BytesTransferred);
				// The write stores A1, A2 and A3 from 0x10 on; moving the pointer to 0x11 and
				// reading two bytes gives A2 A3.
				Assert.Equal(new byte[] { 0xA2, 0xA3 }, read.Data);
				write.WeakTermination = read.WeakTermination = true;
				// Clone must carry WeakTermination over for both message kinds.
				Assert.True(((MasterMessage) write.Clone()).WeakTermination);
				Assert.True(((MasterMessage) read.Clone()).WeakTermination);
			}
		}

		[Fact]
		public void AnUnansweredAddressRaisesTheMasterAddressException()
		{
			using (Board board = new Board())
			{
				MasterMessageTx msg = new MasterMessageTx(new I2cAddress(0x51, false), new byte[] { 0x00 });
				Assert.Throws<ExceptionMasterAddress>(() => board.Master.TransferData(msg));
			}
		}

		[Fact]
		public void TheProgressEventIsRaisedAndCanStopTheTransfer()
		{
			using (Board board = new Board())
			{
				List<uint> positions = new List<uint>();
				board.Master.TransferDataStatus += (sender, e) =>
				{
					positions.Add(e.CurrentPosition);
					// The first callback allows the transfer to continue and the second stops it,
					// so exactly two positions arrive and fewer than all six bytes go out.
					e.ContinueMaster = positions.Count < 2;
				};
				MasterMessageTx msg = new MasterMessageTx(SLAVE, new byte[] { 0x00, 1, 2, 3, 4, 5 });
				board.Master.TransferData(msg);
				Assert.Equal(2, positions.Count);
				Assert.True(positions[0] < positions[1]);
				Assert.True(msg.BytesTransferred < 6);
			}
		}

		[Fact]
		public void AScanReturnsExactlyTheAnsweringAddress()
		{
			using (Board board = new Board())
			{
				I2cAddressRange range = new I2cAddressRange(new I2cAddress(0x40, false), new I2cAddress(0x60, false));
				// Only 0x50 answers in the range 0x40 to 0x60.
				Assert.Equal(new[] { SLAVE }, board.Master.ScanAddresses(range, 1000));
			}
		}
	}
}
