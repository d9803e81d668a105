// Stand-in for the native layer brabevex.I2cApi.Cpp (not in the tree): the board's I2C master
// (CMaster) and its progress converter (ConvertTransferDataStatus). Transfers and address probes
// run on the board's simulated bus (SimBus).
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace brabevex.I2cApi.Cpp
{
	/// <summary>
	/// Native I2C master of a board: a GCHandle of its SimMaster.
	/// </summary>
	public struct CMaster
	{
		public IntPtr handle;
	}

	/// <summary>
	/// Native progress converter: a GCHandle of the managed Master at offset 0.
	/// </summary>
	public unsafe struct ConvertTransferDataStatus
	{
		public long handle;

		/// <summary>
		/// Hands the progress to the managed Master; false stops the transfer.
		/// </summary>
		public static bool TransferDataStatus(ConvertTransferDataStatus* converter, uint current_pos, uint max_pos)
		{
			GCHandle master = GCHandle.FromIntPtr(new IntPtr(converter->handle));
			return ((brabevex.I2cApi.DotNet.Master) master.Target).OnTransferDataStatus(current_pos, max_pos);
		}
	}

	/// <summary>
	/// The simulated I2C master of one board.
	/// </summary>
	public sealed class SimMaster
	{
		public readonly SimBus Bus;
		/// <summary>ConvertTransferDataStatus* and the function it is called with for the progress of a transfer, 0 = none</summary>
		public long Converter;
		public long Method;

		public SimMaster(SimBoard board)
		{
			Bus = board.Bus;
		}
	}

	public static unsafe partial class Module1
	{
		public static CMaster* BoardGetMaster(CBoard* board)
		{
			return (CMaster*) SimBoard.From(board).Part("master", sizeof(CMaster), b => new SimMaster(b));
		}

		/// <summary>
		/// Sets the receiver of the transfer progress: the converter and the function called with
		/// it; (0, 0) detaches.
		/// </summary>
		public static void MasterSetTransferDataStatusCallback(CMaster* master, long converter, long method)
		{
			SimMaster sim = SimBoard.Sim<SimMaster>(master);
			sim.Converter = converter;
			sim.Method = method;
		}

		/// <summary>
		/// Runs the segments as one transfer. A segment whose address no slave answers throws
		/// MASTER_ADDRESS; a transfer stopped through the progress callback ends without error.
		/// </summary>
		public static void MasterTransferData(CMaster* master, List<SimSegment> segments, bool stop)
		{
			SimMaster sim = SimBoard.Sim<SimMaster>(master);
			long converter = sim.Converter;
			long method = sim.Method;
			bool stopped = false;
			Func<uint, uint, bool> progress = null;
			if (converter != 0 && method != 0)
				progress = (current_pos, max_pos) =>
				{
					stopped = !((delegate*<ConvertTransferDataStatus*, uint, uint, bool>) method)((ConvertTransferDataStatus*) converter, current_pos, max_pos);
					return !stopped;
				};
			sim.Bus.Transfer(segments, stop, progress);
			if (stopped)
				return;
			foreach (SimSegment segment in segments)
				if (!segment.AddressAck)
					NativeException.Throw(ECppExceptionKind.MASTER_ADDRESS, string.Format(
						"No slave acknowledged the I2C address 0x{0:X2}.", segment.Address));
		}

		/// <summary>
		/// Addresses the slave with an empty write; true when it acknowledges. The simulated bus is
		/// never busy, so busy_timeout never runs out.
		/// </summary>
		public static bool MasterProbeAddress(CMaster* master, ushort address, bool ten_bit, int busy_timeout)
		{
			SimSegment segment = new SimSegment();
			segment.Address = address;
			segment.TenBit = ten_bit;
			segment.TxData = new byte[0];
			SimBoard.Sim<SimMaster>(master).Bus.Transfer(new List<SimSegment> { segment }, true, null);
			return segment.AddressAck;
		}
	}
}
