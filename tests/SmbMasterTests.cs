/*
 * Round-trips SMBus and PMBus messages through SmbMaster on the board's simulated slave at 0x50.
 * Words, blocks with PEC and PMBus bytes with an extended command are written and read back. An
 * unanswered address and an oversized block must throw, and 10-bit addresses are refused before
 * anything is sent.
 */
using System.Collections.Generic;
using brabevex.I2cApi.DotNet;
using Xunit;

namespace brabevex.I2cApi.DotNet.Tests
{
	public class SmbMasterTests
	{
		static readonly I2cAddress SLAVE = new I2cAddress(0x50, false);

		[Fact]
		public void AWrittenWordIsReadBack()
		{
			using (Board board = new Board())
			using (SmbMaster smb = new SmbMaster(board))
			{
				smb.TransferData((SmbMasterMessage) new SmbMasterMessageWriteWord(SLAVE, 0x20, 0xBEEF, false));
				SmbMasterMessageReadWord read = new SmbMasterMessageReadWord(SLAVE, 0x20, false);
				smb.TransferData((SmbMasterMessage) read);
				// The word written at 0x20 must come back unchanged.
				Assert.Equal(0xBEEF, read.Data);
			}
		}

		[Fact]
		public void AWrittenBlockIsReadBackAndAnOversizedBlockIsRefused()
		{
			using (Board board = new Board())
			using (SmbMaster smb = new SmbMaster(board))
			{
				byte[] block = { 1, 2, 3, 4, 5 };
				smb.TransferData((SmbMasterMessage) new SmbMasterMessageBlockWrite(SLAVE, 0x30, block, true));
				SmbMasterMessageBlockRead read = new SmbMasterMessageBlockRead(SLAVE, 0x30, true);
				smb.TransferData((SmbMasterMessage) read);
				// A five-byte block written with PEC reads back identically.
				Assert.Equal(block, read.Data);
				Assert.Throws<ExceptionMasterSmbInvalidSize>(() =>
					smb.TransferData(new SmbMasterMessageBlockWrite(SLAVE, 0x30, new byte[256], false)));
			}
		}

		[Fact]
		public void APmbusByteWithItsExtendedCommandRoundTripsWithAndWithoutPec()
		{
			using (Board board = new Board())
			using (SmbMaster smb = new SmbMaster(board))
			{
				foreach (bool with_pec in new[] { false, true })
				{
					// Each pass writes a different value, so the PEC pass cannot succeed by
					// reading the byte left behind by the first pass.
					byte value = with_pec ? (byte) 0x5A : (byte) 0xA5;
					smb.TransferData((PmbusMasterMessage) new PmbusMasterMessageWriteByte(SLAVE, 0x10, PmbusMasterMessage.PMBUS_COMMAND_EXT, value, with_pec));
					PmbusMasterMessageReadByte read = new PmbusMasterMessageReadByte(SLAVE, 0x10, PmbusMasterMessage.PMBUS_COMMAND_EXT, with_pec);
					smb.TransferData((PmbusMasterMessage) read);
					Assert.Equal(value, read.Data);
				}
			}
		}

		[Fact]
		public void AnUnknownAddressRaisesTheMasterAddressException()
		{
			using (Board board = new Board())
			using (SmbMaster smb = new SmbMaster(board))
			{
				SmbMasterMessageReadByte read = new SmbMasterMessageReadByte(new I2cAddress(0x51, false), 0x00, false);
				Assert.Throws<ExceptionMasterAddress>(() => smb.TransferData((SmbMasterMessage) read));
			}
		}

		[Fact]
		public void MessagesRefuseTenBitAddressesAndPackValuesLowByteFirst()
		{
			I2cAddress ten_bit = new I2cAddress(0x50, true);
			// Ten-bit addresses are rejected by the constructors and by the Address setter alike.
			Assert.Throws<ExceptionSmbI2cAddress>(() => new SmbMasterMessageReadWord(ten_bit, 0x00, false));
			Assert.Throws<ExceptionSmbI2cAddress>(() => new PmbusMasterMessageWriteWord(ten_bit, 0x00, 0xFF, 0, false));
			SmbMasterMessageWrite32 write = new SmbMasterMessageWrite32(SLAVE, 0x07, 0x11223344, false);
			Assert.Throws<ExceptionSmbI2cAddress>(() => write.Address = ten_bit);
			// 0x11223344 is packed low byte first as 44 33 22 11 when the SMBus message is turned
			// into a PMBus command.
			Assert.Equal(new byte[] { 0x44, 0x33, 0x22, 0x11 }, new PmbusMasterMessageCmd(write).Data);
		}
	}
}
