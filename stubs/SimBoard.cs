// Stand-in for the board behind the native layer (hardware and scheduler server, not in the
// tree): one simulated DUMMY board per opened CBoard. It holds the simulated bus and the native
// structs of its parts, each with a GCHandle to the C# object that simulates the part.
namespace brabevex.I2cApi.Cpp
{
	using System;
	using System.Collections.Generic;
	using System.Runtime.InteropServices;
	using System.Threading;

	/// <summary>
	/// The simulated board.
	/// </summary>
	public sealed unsafe class SimBoard
	{
		/// <summary>
		/// IP port the stand-in scheduler listens on.
		/// </summary>
		public const ushort SCHEDULER_IP_PORT = 50123;

		public readonly SimBus Bus = new SimBus();

		private readonly Dictionary<string, IntPtr> m_parts = new Dictionary<string, IntPtr>();
		private readonly AutoResetEvent m_data = new AutoResetEvent(false);
		private long m_converter;
		private long m_method;

		private static readonly List<SimBoard> s_boards = new List<SimBoard>();
		private static bool s_plugged = true;

		internal SimBoard()
		{
			Bus.Transferred += transfer => m_data.Set();
			lock (s_boards)
				s_boards.Add(this);
		}

		/// <summary>
		/// The simulated board of a constructed CBoard.
		/// </summary>
		public static SimBoard From(CBoard* board)
		{
			return (SimBoard) GCHandle.FromIntPtr(board->handle).Target;
		}

		/// <summary>
		/// The part struct called name (first field: IntPtr handle), allocated zeroed on the first
		/// call with a GCHandle to create(this) in its handle (none when create is null);
		/// Destruct frees it.
		/// </summary>
		public void* Part(string name, int size, Func<SimBoard, object> create)
		{
			lock (m_parts)
			{
				IntPtr part;
				if (!m_parts.TryGetValue(name, out part))
				{
					part = (IntPtr) Module1.@new((ulong) size);
					if (create != null)
						*(IntPtr*) part = GCHandle.ToIntPtr(GCHandle.Alloc(create(this)));
					m_parts.Add(name, part);
				}
				return (void*) part;
			}
		}

		/// <summary>
		/// The simulator a part struct's handle points to.
		/// </summary>
		public static T Sim<T>(void* part)
		{
			return (T) GCHandle.FromIntPtr(*(IntPtr*) part).Target;
		}

		/// <summary>
		/// Tells a waiting BoardWaitForData that data has come (every bus transfer does too).
		/// </summary>
		public void SignalData()
		{
			m_data.Set();
		}

		internal bool WaitForData(int timeout_us)
		{
			return m_data.WaitOne(timeout_us / 1000);
		}

		internal void SetCallback(long converter, long method)
		{
			// SetPlugged calls back under this lock: once cleared, no call reaches a freed converter.
			lock (s_boards)
			{
				m_converter = converter;
				m_method = method;
			}
		}

		/// <summary>
		/// Plugs the board into the server or unplugs it; every open board with a callback hears
		/// of the change.
		/// </summary>
		internal static void SetPlugged(bool plugged)
		{
			lock (s_boards)
			{
				if (plugged == s_plugged)
					return;
				s_plugged = plugged;
				foreach (SimBoard board in new List<SimBoard>(s_boards))
				{
					if (board.m_converter != 0 && board.m_method != 0)
						((delegate*<ConvertBoardAddedRemoved*, void>) board.m_method)((ConvertBoardAddedRemoved*) board.m_converter);
				}
			}
		}

		internal void Destruct()
		{
			lock (s_boards)
				s_boards.Remove(this);
			lock (m_parts)
			{
				foreach (IntPtr part in m_parts.Values)
				{
					if (*(IntPtr*) part != IntPtr.Zero)
						GCHandle.FromIntPtr(*(IntPtr*) part).Free();
					Module1.delete((void*) part);
				}
				m_parts.Clear();
			}
		}
	}

	/// <summary>
	/// Simulates the board's tiny-i2c CPU: it runs one slave RAM program at a time.
	/// </summary>
	public sealed class SimTraciiCpu
	{
		public bool SlaveRamRunning;
	}
}
