namespace brabevex.I2cApi.DotNet
{
	using System;
	using brabevex.I2cApi.Cpp;
	
	/// <summary>
	/// .NET wrapper for CBoard (interface, device driver)
	/// </summary>
	public sealed partial class Board : IDisposable
	{
		private unsafe CBoard* m_board;
		private Tracer m_tracer_managed;
		private Adc m_adc_managed;
		private Master m_master_managed;
		private NegativeTester m_neg_tester_managed;
		private TraciiCpu m_tracii_cpu_managed;
		private SlaveRamEnhanced m_slave_ram_enhanced;
		private int m_thread_hash_code;
		private string m_thread_name;
		private string m_thread_stack;
		private unsafe ConvertBoardAddedRemoved* m_convert_board_added_removed;

		/// <summary>
		/// This enum will be used to specify bus types of slave chips.
		/// </summary>
		public enum BusTypes
		{
			/// <summary>
			/// I2C is 0, so default(BusTypes) is BUS_TYPE_I2C despite the listed order.
			/// </summary>
			BUS_TYPE_SMB = 1, //!< The SMBus (System Management Bus) type.
			BUS_TYPE_I2C = 0, //!< The I2C (Inter-Integrated Circuit) type.
		};
		
		/// <summary>
		/// This enum will be used to specify states of the I2C-Bus.
		/// </summary>
		public enum I2cBusStates
		{
			/// <summary>
			/// The default value is UNKNOWN. The later members count up from 1 to 4.
			/// </summary>
			I2C_BUS_STATE_UNKNOWN = 0,
			I2C_BUS_STATE_NORMAL,
			I2C_BUS_STATE_SCL_LOW,
			I2C_BUS_STATE_SDA_LOW,
			I2C_BUS_STATE_SCL_SDA_LOW
		};

		/// <summary>
		/// Constructs a device driver object.
		/// </summary>
		/// <param name="ip_address">IP Address</param>
		/// <param name="ip_port">IP Port</param>
		/// <param name="password">Password of the Server</param>
		/// <seealso cref="Connect2IServer"/>
		/// <seealso cref="Disconnect2IServer"/>
		/// <seealso cref="IsConnected"/>
		public Board(string ip_address, UInt16 ip_port, string password)
		{
			Init(ip_address, ip_port, password);
		}
		
		/// <summary>
		/// Uses localhost and the IP port of the scheduler as connection parameters
		/// </summary>
		public Board()
		{
			// Uses an empty password.
			Init("localhost", GetSchedulerIpPort(), "");
		}

		/// <summary>
		/// Opens the board through the scheduler, builds the interfaces of its parts and registers
		/// the board-added/removed callback. The creating thread is the only one that may use it.
		/// </summary>
		unsafe private void Init(string ip_address, UInt16 ip_port, string password)
		{
			System.Threading.Thread thread = System.Threading.Thread.CurrentThread;
			m_thread_hash_code = thread.GetHashCode();
			m_thread_name = thread.Name;
			m_thread_stack = Environment.StackTrace;
			CBoard* board = (CBoard*) Module1.@new((ulong) sizeof(CBoard));
			try
			{
				Module1.BoardConstruct(board, ip_address, ip_port, password);
				m_board = board;
				m_convert_board_added_removed = (ConvertBoardAddedRemoved*) Module1.@new((ulong) sizeof(ConvertBoardAddedRemoved));
				*((long*) m_convert_board_added_removed) = (long) System.Runtime.InteropServices.GCHandle.ToIntPtr(System.Runtime.InteropServices.GCHandle.Alloc(new Action(OnBoardAddedRemoved)));
				Module1.BoardConstructSetCallback(m_board, (long) m_convert_board_added_removed, (long) (delegate*<ConvertBoardAddedRemoved*, void>) &ConvertBoardAddedRemoved.BoardAddedRemoved);
				m_tracer_managed = new Tracer(Module1.BoardGetTracer(m_board));
				m_adc_managed = new Adc(Module1.BoardGetAdc(m_board));
				m_master_managed = new Master(Module1.BoardGetMaster(m_board));
				m_neg_tester_managed = new NegativeTester(Module1.BoardGetNegativeTester(m_board));
				m_tracii_cpu_managed = new TraciiCpu(Module1.BoardGetTraciiCpu(m_board));
				m_slave_ram_enhanced = new SlaveRamEnhanced(Module1.BoardGetSlaveRamEnhanced(m_board));
			}
			catch (System.Exception e)
			{
				// What was built is released here, so the finalizer does not throw on top of this.
				if (m_board != null)
					NoThrowDispose();
				else
					Module1.delete(board);
				GC.SuppressFinalize(this);
				NativeException native = e as NativeException;
				if (native != null)
					throw ExceptionMapping.ToManaged(native);
				throw;
			}
		}

		/// <summary>
		/// Gets the IP port of the scheduler on this computer (used by Board()).
		/// </summary>
		public static UInt16 GetSchedulerIpPort()
		{
			return Module1.SchedulerGetIpPort();
		}

		/// <summary>
		/// Dispose(false) throws while the board is still open, so every opened Board has to be
		/// disposed explicitly.
		/// </summary>
		~Board()
		{
			Dispose(false);
		}
		
		unsafe private void NoThrowDispose()
		{
			// Only the thread recorded in m_thread_hash_code may dispose. Any other thread gets
			// ExceptionThreading and nothing is released.
			if (m_thread_hash_code != System.Threading.Thread.CurrentThread.GetHashCode())
				throw new ExceptionThreading();

			if (m_board != null)
			{
				// Detaching the native callback first keeps the driver from calling back into this
				// object while its parts are torn down.
				Module1.BoardConstructSetCallback((CBoard *) m_board, 0, 0);
				
				// we (still) own the object as indicated by the public C# object
				// so we have to destroy the object (as long as we still can)
				if (m_convert_board_added_removed != null)
				{
					// no more need for delegates since the C++ object will die right now
					IntPtr ptr_to_object = new System.IntPtr(*((long*) m_convert_board_added_removed));
					// The first 8 bytes of the converter hold a GCHandle to the managed target.
					// Freeing it lets the GC collect the target, and zeroing the slot before
					// delete leaves no stale handle in native memory.
					System.Runtime.InteropServices.GCHandle gc_handle = (System.Runtime.InteropServices.GCHandle) ptr_to_object;
					gc_handle.Free();
					*((long*)m_convert_board_added_removed) = 0;
					Module1.delete(m_convert_board_added_removed);
				}
				m_convert_board_added_removed = null;

				// The child wrappers are disposed before CBoard is destroyed, so none of them
				// keeps a usable pointer into the deleted board.
				if (m_neg_tester_managed != null)
					m_neg_tester_managed.Dispose();
				m_neg_tester_managed = null;

				if (m_slave_ram_enhanced != null)
					m_slave_ram_enhanced.Dispose();
				m_slave_ram_enhanced = null;

				if (m_tracii_cpu_managed != null)
					m_tracii_cpu_managed.Dispose();
				m_tracii_cpu_managed = null;

				if (m_master_managed != null)
					m_master_managed.Dispose();
				m_master_managed = null;

				if (m_adc_managed != null)
					m_adc_managed.Dispose();
				m_adc_managed = null;

				if (m_tracer_managed != null)
					m_tracer_managed.Dispose();
				m_tracer_managed = null;
				
				// BoardDestruct runs before delete frees the memory.
				Module1.BoardDestruct((CBoard *) m_board);
				Module1.delete((CBoard *) m_board);
			}
			
			// A null m_board marks the object as disposed. CheckDisposed and any repeated Dispose
			// rely on it.
			m_board = null;
		}
		
		private void ThrowMissingDispose()
		{
			string message = "Please call Board::Dispose() to destroy a Board object. In C++ it is not possible to call Board::Dispose() directly. Use \"delete\" to destroy the object.";
			if (m_thread_name != null)
				message = string.Format("{0} This object has to be destroyed by the thread with the name \"{1}\".", message, m_thread_name);
			if (m_thread_stack != null)
				message = string.Format("{0} The stack during creation was:\r\n{1}.", message, m_thread_stack);
			throw new System.Exception(message);
		}

		/// <summary>
		/// Waits until a returning event has occured or the timeout exceeds the specified value.
		/// </summary>
		/// <param name="timeout">Maximum waiting time.</param>
		public void WaitForData(TimeSpan timeout)
		{
			// Example: 2 s gives 2000 ms × 1000 = 2,000,000 passed to the int overload.
			WaitForData((int) (timeout.TotalMilliseconds * 1000));
		}
		
		/// <summary>
		/// Waits until a returning event has occured or the timeout exceeds the specified value.
		/// </summary>
		/// <param name="timeout">Maximum waiting time in microseconds.</param>
		unsafe public void WaitForData(int timeout)
		{
			Module1.BoardWaitForData(CppBoard, timeout);
		}

		/// <summary>
		/// Gets the hardware information of the open board.
		/// </summary>
		unsafe public HardwareInfo HardwareInfoOfOpenBoard
		{
			get
			{
				SBoardInfo info;
				Module1.BoardGetInfo(CppBoard, &info);
				HardwareInfo hw_info = new HardwareInfo();
				hw_info.BoardType = ConvertToManagedBoardType(info.Type);
				hw_info.TimestampTimebase = info.TimestampTimebase;
				hw_info.Tracer = info.Tracer;
				hw_info.Master = info.Master;
				hw_info.Adc = info.Adc;
				hw_info.NegativeTester = info.NegativeTester;
				hw_info.BusTypeSmb = info.BusTypeSmb;
				hw_info.SoftwareLicenses.Labview = info.LicenseLabview;
				hw_info.SoftwareLicenses.Flasher = info.LicenseFlasher;
				hw_info.SoftwareLicenses.Ird = info.LicenseIrd;
				hw_info.ServiceContract.Tracer = ConvertFromMonthSince2000(info.ServiceContractTracer);
				hw_info.ServiceContract.Master = ConvertFromMonthSince2000(info.ServiceContractMaster);
				hw_info.ServiceContract.MasterHs = ConvertFromMonthSince2000(info.ServiceContractMasterHs);
				hw_info.ServiceContract.Adc = ConvertFromMonthSince2000(info.ServiceContractAdc);
				hw_info.ServiceContract.NegativeTester = ConvertFromMonthSince2000(info.ServiceContractNegativeTester);
				hw_info.ServiceContract.Flasher = ConvertFromMonthSince2000(info.ServiceContractFlasher);
				hw_info.ServiceContract.Ird = ConvertFromMonthSince2000(info.ServiceContractIrd);
				hw_info.ServiceContract.Labview = ConvertFromMonthSince2000(info.ServiceContractLabview);
				return hw_info;
			}
		}

		/// <summary>
		/// Gets the interface for the tracer device
		/// </summary>
		public Tracer Tracer
		{
			get
			{
				// Interfaces are handed out only to the creating thread. After Dispose these
				// getters return null.
				if (m_thread_hash_code != System.Threading.Thread.CurrentThread.GetHashCode())
					throw new ExceptionThreading();
				return m_tracer_managed;
			}
		}
		
		/// <summary>
		/// Gets the interface for the adc device
		/// </summary>
		public Adc Adc
		{
			get
			{
				if (m_thread_hash_code != System.Threading.Thread.CurrentThread.GetHashCode())
					throw new ExceptionThreading();
				return m_adc_managed;
			}
		}
		
		/// <summary>
		/// Gets the interface for master functionality
		/// </summary>		
		public Master Master
		{
			get
			{
				if (m_thread_hash_code != System.Threading.Thread.CurrentThread.GetHashCode())
					throw new ExceptionThreading();
				return m_master_managed;
			}
		}
		
		/// <summary>
		/// Gets the interface for the slave module with additional I2C space
		/// </summary>		
		public SlaveRamEnhanced SlaveRamEnhanced
		{
			get
			{
				if (m_thread_hash_code != System.Threading.Thread.CurrentThread.GetHashCode())
					throw new ExceptionThreading();
				return m_slave_ram_enhanced;
			}
		}
		
		/// <summary>
		/// Gets the interface for the negative tester
		/// </summary>		
		public NegativeTester NegativeTester
		{
			get
			{
				if (m_thread_hash_code != System.Threading.Thread.CurrentThread.GetHashCode())
					throw new ExceptionThreading();
				return m_neg_tester_managed;
			}
		}
		
		/// <summary>
		/// event that gets raised if a board is added or removed from a server.
		/// </summary>
		/// <see cref="Connect2IServer()"/>
		/// <see cref="Connect2Board()"/>
		/// <see cref="Connect2Address()"/>
		/// <see cref="DisconnectNow()"/>
		/// <see cref="DisconnectWhenReady()"/>
		public event System.EventHandler BoardAddedRemoved;

		/// <summary>
		/// accessor method for C++ CBoard* m_board
		/// </summary>
		internal unsafe CBoard* CppBoard
		{
			get
			{
				// Throws ObjectDisposedException once Dispose has cleared m_board.
				CheckDisposed();
				return m_board;
			}
		}

		/// <summary>
		/// Gets the interface for the Tracii CPU module
		/// </summary>		
		internal TraciiCpu TraciiCpu
		{
			get
			{
				if (m_thread_hash_code != System.Threading.Thread.CurrentThread.GetHashCode())
					throw new ExceptionThreading();
				return m_tracii_cpu_managed;
			}
		}

		/// <summary>
		/// Raises BoardAddedRemoved()
		/// </summary>
		internal void OnBoardAddedRemoved()
		{
			EventArgs e = EventArgs.Empty;
			// Copying the delegate to a local stops an unsubscribe between the null check and the
			// call from causing a NullReferenceException.
			EventHandler handler = BoardAddedRemoved;
			if (handler != null)
				handler(this, e);
		}
		
		private byte ConvertToMonthSince2000(System.DateTime date)
		{
			// Example: May 2003 gives 3 × 12 + 5 = 41. The byte cast keeps only the low 8 bits.
			int years = (date.Year-2000)*12;
			return (byte) (date.Month + years);
		}
		
		private System.DateTime ConvertFromMonthSince2000(ushort date)
		{
			// AddMonths clamps day 31 to the last day of the target month. For example, 1 gives 29
			// Feb 2000.
			System.DateTime result = new DateTime(2000, 1, 31); // Minus 1 month so whole month is possible
			return result.AddMonths(date);
		}
		
		private ETraciiType ConvertFromManagedBoardType(BoardType board_type)
		{
			switch (board_type)
			{
				case BoardType.TRACII_XL:
					return ETraciiType.TRACII_XL;
				case BoardType.TRACII_XL2:
					return ETraciiType.TRACII_XL2;
				case BoardType.CONNII:
					return ETraciiType.CONNII;
				case BoardType.CONNII_MM:
					return ETraciiType.CONNII_MM;
				case BoardType.CONNII_MM2:
					return ETraciiType.CONNII_MM2;
				case BoardType.DUMMY:
					return ETraciiType.DUMMY;
				default:
					throw new NotImplementedException();
			}
		}
		
		private BoardType ConvertToManagedBoardType(ETraciiType board_type)
		{
			switch (board_type)
			{
				case ETraciiType.TRACII_XL:
					return BoardType.TRACII_XL;
				case ETraciiType.TRACII_XL2:
					return BoardType.TRACII_XL2;
				case ETraciiType.CONNII:
					return BoardType.CONNII;
				case ETraciiType.CONNII_MM:
					return BoardType.CONNII_MM;
				case ETraciiType.CONNII_MM2:
					return BoardType.CONNII_MM2;
				case ETraciiType.DUMMY:
					return BoardType.DUMMY;
				default:
					throw new NotImplementedException();
			}
		}
		
		unsafe private void CheckDisposed()
		{
			if (m_board == null)
				throw new System.ObjectDisposedException(this.GetType().FullName);
		}

		/// <summary>
		/// Dispose() destroys the CBoard object and all interfaces of this board.
		/// A Board object that gets finalized with its board still open throws an exception.
		/// </summary>
		unsafe protected void Dispose(bool disposing)
		{
			// disposing is false only when called from the finalizer. An object whose construction
			// failed before it opened a board holds nothing to dispose.
			if (disposing)
				NoThrowDispose();
			else if (m_board != null)
				ThrowMissingDispose();
		}
		
		/// <summary>
		/// Frees all allocated resources - i.e. disposes all elements
		/// </summary>
		public void Dispose()
		{
			Dispose(true);
			System.GC.SuppressFinalize(this);
		}
	}
}
