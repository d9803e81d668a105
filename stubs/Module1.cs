// Stand-in for the native layer brabevex.I2cApi.Cpp (not in the tree): memory, language, the
// board (CBoard), its converter for the board-added/removed callback, its tiny-i2c CPU, slave
// RAMs and configuration testing. The board itself is simulated by SimBoard.
namespace brabevex.I2cApi.Cpp
{
	using System;
	using System.Runtime.InteropServices;

	public enum ELanguageId
	{
		LANGUAGE_ENGLISH,
		LANGUAGE_GERMAN
	}

	public enum ETraciiType
	{
		TRACII_XL,
		TRACII_XL2,
		CONNII,
		CONNII_MM,
		CONNII_MM2,
		DUMMY
	}

	/// <summary>
	/// Native board (a connection to the scheduler); handle is a GCHandle to its SimBoard.
	/// </summary>
	public struct CBoard
	{
		public IntPtr handle;
	}

	/// <summary>
	/// Native converter that calls the managed BoardAddedRemoved; handle is a GCHandle to the
	/// System.Action to call.
	/// </summary>
	public unsafe struct ConvertBoardAddedRemoved
	{
		public long handle;

		public static void BoardAddedRemoved(ConvertBoardAddedRemoved* converter)
		{
			((Action) GCHandle.FromIntPtr(new IntPtr(converter->handle)).Target)();
		}
	}

	/// <summary>
	/// Native record of what a board is and offers. Service contracts are months since 2000
	/// (0: not available).
	/// </summary>
	public struct SBoardInfo
	{
		public ETraciiType Type;
		public uint TimestampTimebase;
		public bool Tracer, Master, Adc, NegativeTester, BusTypeSmb;
		public bool LicenseLabview, LicenseFlasher, LicenseIrd;
		public ushort ServiceContractTracer, ServiceContractMaster, ServiceContractMasterHs,
			ServiceContractAdc, ServiceContractNegativeTester, ServiceContractFlasher,
			ServiceContractIrd, ServiceContractLabview;
	}

	/// <summary>
	/// Native tiny-i2c CPU of a board; handle is a GCHandle to its SimTraciiCpu.
	/// </summary>
	public struct CTraciiCpu
	{
		public IntPtr handle;
	}

	/// <summary>
	/// Native slave RAM program running on a tiny-i2c CPU.
	/// </summary>
	public unsafe struct CSlaveRam
	{
		public CTraciiCpu* tracii_cpu;
	}

	/// <summary>
	/// Native enhanced slave RAM of a board (it has no simulator: handle stays zero).
	/// </summary>
	public struct CSlaveRamEnhanced
	{
		public IntPtr handle;
	}

	/// <summary>
	/// Native raw-data channel to the switch under test (the stand-in's is a loopback: no state).
	/// </summary>
	public struct CConfigurationTesting
	{
		public IntPtr handle;
	}

	public static unsafe partial class Module1
	{
		private static ELanguageId s_language = ELanguageId.LANGUAGE_ENGLISH;

		/// <summary>
		/// Zeroed unmanaged memory.
		/// </summary>
		public static void* @new(ulong size)
		{
			byte* memory = (byte*) Marshal.AllocHGlobal(new IntPtr((long) size));
			for (ulong i = 0; i < size; i++)
				memory[i] = 0;
			return memory;
		}

		public static void delete(void* memory)
		{
			if (memory != null)
				Marshal.FreeHGlobal(new IntPtr(memory));
		}

		public static ELanguageId GetLanguage()
		{
			return s_language;
		}

		public static void SetLanguage(ELanguageId language)
		{
			s_language = language;
		}

		public static ushort SchedulerGetIpPort()
		{
			return SimBoard.SCHEDULER_IP_PORT;
		}

		/// <summary>
		/// Opens the board through the scheduler at ip_address:ip_port.
		/// </summary>
		public static void BoardConstruct(CBoard* board, string ip_address, ushort ip_port, string password)
		{
			if (ip_port != SimBoard.SCHEDULER_IP_PORT)
				NativeException.Throw(ECppExceptionKind.OPEN, string.Format("No scheduler answers at {0}:{1}.", ip_address, ip_port));
			if (password != "")
				NativeException.Throw(ECppExceptionKind.AUTHENTICATION, string.Format("The scheduler at {0}:{1} rejected the password.", ip_address, ip_port));
			board->handle = GCHandle.ToIntPtr(GCHandle.Alloc(new SimBoard()));
		}

		/// <summary>
		/// Sets the converter whose method the board calls when a board is added to or removed
		/// from the server (0, 0: none).
		/// </summary>
		public static void BoardConstructSetCallback(CBoard* board, long converter, long method)
		{
			SimBoard.From(board).SetCallback(converter, method);
		}

		public static void BoardDestruct(CBoard* board)
		{
			SimBoard.From(board).Destruct();
			GCHandle.FromIntPtr(board->handle).Free();
			board->handle = IntPtr.Zero;
		}

		/// <summary>
		/// Fills info: the stand-in board is a DUMMY with every part, no optional software licence
		/// and no service contract.
		/// </summary>
		public static void BoardGetInfo(CBoard* board, SBoardInfo* info)
		{
			*info = new SBoardInfo();
			info->Type = ETraciiType.DUMMY;
			info->TimestampTimebase = SimTracer.TIMESTAMP_TIMEBASE;
			info->Tracer = info->Master = info->Adc = info->NegativeTester = info->BusTypeSmb = true;
		}

		/// <summary>
		/// Waits up to timeout_us microseconds for data from the board.
		/// </summary>
		public static bool BoardWaitForData(CBoard* board, int timeout_us)
		{
			return SimBoard.From(board).WaitForData(timeout_us);
		}

		public static CTraciiCpu* BoardGetTraciiCpu(CBoard* board)
		{
			return (CTraciiCpu*) SimBoard.From(board).Part("tracii_cpu", sizeof(CTraciiCpu), b => new SimTraciiCpu());
		}

		public static CSlaveRamEnhanced* BoardGetSlaveRamEnhanced(CBoard* board)
		{
			return (CSlaveRamEnhanced*) SimBoard.From(board).Part("slave_ram_enhanced", sizeof(CSlaveRamEnhanced), null);
		}

		/// <summary>
		/// Starts the slave RAM program on the tiny-i2c CPU, in the memory at slave_ram.
		/// </summary>
		public static CSlaveRam* CSlaveRam_construct(CSlaveRam* slave_ram, CTraciiCpu* tracii_cpu)
		{
			SimTraciiCpu cpu = SimBoard.Sim<SimTraciiCpu>(tracii_cpu);
			if (cpu.SlaveRamRunning)
				NativeException.Throw(ECppExceptionKind.TRACII_CPU_BUSY, "The tiny-i2c CPU already runs a slave RAM.");
			cpu.SlaveRamRunning = true;
			slave_ram->tracii_cpu = tracii_cpu;
			return slave_ram;
		}

		public static void CSlaveRam_destructor(CSlaveRam* slave_ram)
		{
			SimBoard.Sim<SimTraciiCpu>(slave_ram->tracii_cpu).SlaveRamRunning = false;
		}

		/// <summary>
		/// Sends data to the switch under test and returns its reply; the stand-in's switch
		/// under test is a loopback.
		/// </summary>
		public static byte[] ConfigurationTestingExchange(CConfigurationTesting* config_testing, byte[] data)
		{
			return (byte[]) data.Clone();
		}

		/// <summary>
		/// Plugs the stand-in board into the server (true) or unplugs it (false); open boards
		/// then call their board-added/removed callback.
		/// </summary>
		public static void SimulateBoardPlugged(bool plugged)
		{
			SimBoard.SetPlugged(plugged);
		}
	}
}
