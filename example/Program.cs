using System;
using System.IO;
using brabevex.I2cApi.DotNet;

namespace brabevex.I2cApi.DotNet.Example
{
	/// <summary>
	/// Writes and reads the memory slave of the stand-in board with the I2C master and the SMBus
	/// master, prints the trace of those transfers and the registers of an IRD file.
	/// </summary>
	static class Program
	{
		static readonly I2cAddress MEMORY = new I2cAddress(0x50, false);

		static void Main()
		{
			using (Board board = new Board())
			using (SmbMaster smb = new SmbMaster(board))
			using (TracerMessageList trace = new TracerMessageList())
			{
				board.Tracer.TracerMsgList = trace;

				// I2C: write four bytes from sub-address 0x10, set the pointer back and read them.
				byte[] data = { 0x11, 0x22, 0x33, 0x44 };
				MasterMessageRx read = new MasterMessageRx(MEMORY, (uint) data.Length);
				board.Master.TransferData(new MasterMessageList {
					new MasterMessageTx(MEMORY, new byte[] { 0x10, 0x11, 0x22, 0x33, 0x44 }),
					new MasterMessageTx(MEMORY, new byte[] { 0x10 }),
					read });
				Console.WriteLine("I2C   written   " + BitConverter.ToString(data));
				Console.WriteLine("I2C   read back " + BitConverter.ToString(read.Data.ToArray()));

				// SMBus: write a word to command 0x20 and read it back.
				smb.TransferData(new SmbMasterMessageWriteWord(MEMORY, 0x20, 0xBEEF, false));
				SmbMasterMessageReadWord read_word = new SmbMasterMessageReadWord(MEMORY, 0x20, false);
				smb.TransferData(read_word);
				Console.WriteLine("SMBus written   0xBEEF");
				Console.WriteLine("SMBus read back 0x{0:X4}", read_word.Data);

				// The trace of those transfers.
				board.Tracer.ReceiveMessages();
				using (ParsedTracerMessageList parsed = new ParsedTracerMessageList(trace, 16))
				{
					FormattedTraceData formatted = new FormattedTraceData(parsed, board.HardwareInfoOfOpenBoard);
					Console.WriteLine();
					Console.WriteLine("No Flags         Len Time         Duration     Address        Data");
					for (int i = 0; i < parsed.Count; i++)
					{
						ParsedTraceData msg = (ParsedTraceData) parsed[i];
						Console.WriteLine("{0,-2} {1} {2,3} {3,-12} {4,-12} {5,-14} {6}", formatted.GetMessageNo(i),
							formatted.GetFlags(i), formatted.GetLength(i), formatted.GetAbsTime(i, parsed[0].StartTimestamp),
							formatted.GetMsgTime(i), msg.Address, BitConverter.ToString(msg.Data));
					}
				}
			}

			// The registers of the IRD file beside the program.
			IrdDevice device = new IrdReader().Read(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "example.ird"));
			Console.WriteLine();
			Console.WriteLine("IRD {0} ({1}) at {2}", device.Name, device.Description, device.I2cAddresses[0]);
			foreach (IrdDevice.Register reg in device.Registers.Values)
			{
				Console.WriteLine("  {0,-14} {1,-18} read {2,-4} write {3,-4} {4}", reg.Id, reg.Name,
					reg.SubAddrReadAvailable ? "0x" + reg.SubAddrRead.ToString("X2") : "-",
					reg.SubAddrWriteAvailable ? "0x" + reg.SubAddrWrite.ToString("X2") : "-", reg.FormatOfRegister);
			}
		}
	}
}
