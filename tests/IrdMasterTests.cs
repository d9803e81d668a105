/*
 * Tests the IRD-driven master. A map ties the simulated memory slave to test.ird or test_smb.ird,
 * and value groups are built from the map without a board. Typed values are set in messages,
 * written through IrdMasterTx, read back through IrdMasterRx, and checked as raw bytes with Master
 * or SmbMaster transfers.
 */
using System.Collections.Generic;
using System.IO;
using brabevex.I2cApi.DotNet;
using Xunit;

namespace brabevex.I2cApi.DotNet.Tests
{
	public class IrdMasterTests
	{
		static readonly I2cAddress SLAVE = new I2cAddress(0x50, false);

		static IrdMap Map(string file)
		{
			IrdMap map = new IrdMap();
			map.IrdDirectories.Add(Path.GetDirectoryName(IrdTests.TestIrd));
			map.SetIrdFile(SLAVE, file);
			return map;
		}

		static IrdMaster.ValueGroup Group(IrdMap map, string id)
		{
			// Grouping only reads the map, so a master without a board is enough here.
			IrdMaster.ValueGroups groups = new IrdMaster(null, map).GetValueGroups(SLAVE);
			return groups[groups.FindIndexById(id)];
		}

		[Fact]
		public void TheStandInBoardHasNoIrdLicence()
		{
			IrdMap map = Map("test.ird");
			using (Board board = new Board())
			{
				Assert.Throws<ExceptionIrdLicense>(() => new IrdMaster(board, map));
			}
			IrdMaster no_board = new IrdMaster(null, map);
			Assert.Throws<ExceptionIrdLicense>(() => no_board.TransferData(new IrdMasterMessageTx(SLAVE, Group(map, "mode"))));
		}

		[Fact]
		public void ValuesAreGroupedByTheirRegisters()
		{
			IrdMaster.ValueGroups groups = new IrdMaster(null, Map("test.ird")).GetValueGroups(SLAVE);
			// In test.ird each value has a register of its own, so each group holds exactly one
			// value.
			Assert.Equal(new[] { "mode", "temp_limit", "revision", "counter", "device_name", "data" }, groups.ConvertAll(g => Assert.Single(g).Id));
			Assert.Equal(IrdDevice.Value.Direction.READ_ONLY, groups[2][0].Direction);
			Assert.IsType<IrdDevice.TypeString>(groups[4][0].Type);
			Assert.Equal(-1, groups.FindIndexById("missing"));

			groups = new IrdMaster(null, Map("test_smb.ird")).GetValueGroups(SLAVE);
			// In test_smb.ird, mode and flag share the first group, and FindIndexById finds a
			// group by any of its values, not only its first.
			Assert.Equal(4, groups.Count);
			Assert.Equal(new[] { "mode", "flag" }, groups[0].ConvertAll(v => v.Id));
			Assert.Equal(0, groups.FindIndexById("flag"));
			// No IRD file is mapped to 0x51.
			Assert.Throws<ExceptionIrdMaster>(() => new IrdMaster(null, Map("test.ird")).GetValueGroups(new I2cAddress(0x51, false)));
		}

		[Fact]
		public void SetDefaultDataSetsThePowerOnDefaults()
		{
			IrdMap map = Map("test_smb.ird");
			IrdMasterMessageTx msg = new IrdMasterMessageTx(SLAVE, Group(map, "mode"));
			msg.SetDefaultData();
			Assert.Equal(2u, msg.get_DataAsUInt("mode"));
			Assert.Equal(1u, msg.get_DataAsUInt("flag"));
			msg = new IrdMasterMessageTx(SLAVE, Group(map, "counter"));
			msg.SetDefaultData();
			Assert.Equal(-2, msg["counter"]);

			// without por: the start of the type's range; a read-only value gets none
			map = Map("test.ird");
			msg = new IrdMasterMessageTx(SLAVE, Group(map, "counter"));
			msg.SetDefaultData();
			// -32768 is the lowest value of the counter, a signed 16 bit value that the generated
			// wrapper types as short.
			Assert.Equal(-32768, msg["counter"]);
			Assert.Null(Group(map, "revision")[0].Por);
			Assert.Throws<ExceptionIrdMaster>(() => new IrdMasterMessageTx(SLAVE, Group(map, "revision")).get_DataAsAscii("revision"));
		}

		[Fact]
		public void ValuesWrittenOnI2cAreReadBack()
		{
			IrdMap map = Map("test.ird");
			using (Board board = new Board())
			{
				IrdMasterTx tx = new IrdMasterTx(board, map);
				IrdMasterRx rx = new IrdMasterRx(board, map);

				IrdMasterMessageTx msg = new IrdMasterMessageTx(SLAVE, Group(map, "mode"));
				msg.set_DataAsUInt("mode", 2);
				tx.TransferData(msg);
				IrdMasterMessageRx read = new IrdMasterMessageRx(SLAVE, Group(map, "mode"));
				rx.TransferData(read);
				Assert.Equal(2u, read.get_DataAsUInt("mode"));
				// bits 0-1 only: the other bits of the register are not part of the value
				board.Master.TransferData(new MasterMessageTx(SLAVE, new byte[] { 0x00, 0xFD }));
				rx.TransferData(read);
				Assert.Equal(1u, read.get_DataAsUInt("mode"));

				msg = new IrdMasterMessageTx(SLAVE, Group(map, "counter"));
				msg["counter"] = -1234;
				tx.TransferData(msg);
				read = new IrdMasterMessageRx(SLAVE, Group(map, "counter"));
				rx.TransferData(read);
				Assert.Equal(-1234, read["counter"]);

				MasterMessageRx bytes = new MasterMessageRx(SLAVE, 8);
				// The one-byte write sets the pointer to the name register at 0x10, and the read
				// then fetches its 8 bytes.
				WriteAndReadBack(tx, rx, map, () => board.Master.TransferData(new MasterMessageList { new MasterMessageTx(SLAVE, new byte[] { 0x10 }), bytes }));
				Assert.Equal(new byte[] { (byte)'I', (byte)'2', (byte)'C', 0, 0, 0, 0, 0 }, bytes.Data);
			}
		}

		[Fact]
		public void ValuesWrittenOnSmbusAreReadBack()
		{
			IrdMap map = Map("test_smb.ird");
			using (Board board = new Board())
			{
				IrdMasterTx tx = new IrdMasterTx(board, map);
				IrdMasterRx rx = new IrdMasterRx(board, map);

				IrdMasterMessageTx msg = new IrdMasterMessageTx(SLAVE, Group(map, "mode"));
				msg.set_DataAsUInt("mode", 3);
				msg.set_DataAsUInt("flag", 0);
				tx.TransferData(msg);
				IrdMasterMessageRx read = new IrdMasterMessageRx(SLAVE, Group(map, "mode"));
				rx.TransferData(read);
				Assert.Equal(3u, read.get_DataAsUInt("mode"));
				Assert.Equal(0u, read.get_DataAsUInt("flag"));
				// Both values of the shared register change in one write and are read back
				// together.
				msg.set_DataAsUInt("mode", 1);
				msg.set_DataAsUInt("flag", 1);
				tx.TransferData(msg);
				rx.TransferData(read);
				Assert.Equal(1u, read.get_DataAsUInt("mode"));
				Assert.Equal(1u, read.get_DataAsUInt("flag"));

				msg = new IrdMasterMessageTx(SLAVE, Group(map, "counter"));
				msg["counter"] = -1234;
				tx.TransferData(msg);
				read = new IrdMasterMessageRx(SLAVE, Group(map, "counter"));
				rx.TransferData(read);
				Assert.Equal(-1234, read["counter"]);

				// The slave's first byte gives the block count, and the assert expects only the 8
				// data bytes in Data.
				SmbMasterMessageBlockRead block = new SmbMasterMessageBlockRead(SLAVE, 0x10, true);
				WriteAndReadBack(tx, rx, map, () => new SmbMaster(board).TransferData(block));
				Assert.Equal(new byte[] { (byte)'I', (byte)'2', (byte)'C', 0, 0, 0, 0, 0 }, block.Data);
			}
		}

		/// <summary>
		/// Writes a string and an array through tx, reads them back through rx, and lets check read
		/// the raw name register.
		/// </summary>
		static void WriteAndReadBack(IrdMasterTx tx, IrdMasterRx rx, IrdMap map, System.Action check)
		{
			// Writing the 8 character string first gives the later check its meaning: the zeros
			// after I2C show that the shorter string clears the rest of the field instead of
			// leaving old characters.
			IrdMasterMessageTx msg = new IrdMasterMessageTx(SLAVE, Group(map, "device_name"));
			msg.set_DataAsString("device_name", "A longer");
			tx.TransferData(msg);
			msg.set_DataAsString("device_name", "I2C");
			tx.TransferData(msg);
			IrdMasterMessageRx read = new IrdMasterMessageRx(SLAVE, Group(map, "device_name"));
			rx.TransferData(read);
			Assert.Equal("I2C", read.get_DataAsString("device_name"));
			check();

			msg = new IrdMasterMessageTx(SLAVE, Group(map, "data"));
			// 0xFE checks that a byte above 0x7F passes through unchanged.
			msg.set_DataAsArray("data", new List<byte> { 1, 2, 0xFE, 4 });
			tx.TransferData(msg);
			read = new IrdMasterMessageRx(SLAVE, Group(map, "data"));
			rx.TransferData(read);
			Assert.Equal(new byte[] { 1, 2, 0xFE, 4 }, read.get_DataAsArray("data"));
		}
	}
}
