/*
 * Wraps the board's native negative tester for managed callers. The constructor stores a GCHandle
 * to this wrapper in a freshly allocated ConvertCompletion and passes it, with the address of
 * ConvertCompletion.Completion, to Module1.akl. Destroy passes zeros to akl before freeing the
 * handle and the block. TransferData flattens a managed MessagesMaster into a native
 * SMessagesMaster whose level array comes from Module1.@new, hands it to the native call, and
 * passes it to Module1.wp afterwards whether or not the call threw. OnCompletion wraps a result in
 * CompletionEventArgs and raises Completion, and the internal constructors of the nested program
 * classes copy native programs field by field.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using brabevex.I2cApi.Cpp;


namespace brabevex.I2cApi.DotNet {
	
	public sealed class NegativeTester: IDisposable {
		
		#region Externals
		
		#region Fields
		
		/// <summary>
		/// Read once from Module1.mv when the class is initialized, so later changes on the native
		/// side are not seen here.
		/// </summary>
		public readonly static UInt32 TIMEBASE	= Module1.mv;
		
		#endregion
		
		#region Enumerations

		/// <summary>
		/// Negative tester result enumeration.
		/// </summary>
		public enum EResult {
			
			/// <summary>
			/// No arbitration or NACK.
			/// </summary>
			RESULT_OK,
			
			/// <summary>
			/// Arbitration lost on SDA.
			/// </summary>
			RESULT_ARBITRATION_LOST,
			
			/// <summary>
			/// Received NACK.
			/// </summary>
			RESULT_NACK,

		};

		/// <summary>
		/// Negative tester stop trigger enumeration.
		/// </summary>
		public enum EStopTrigger {
			
			/// <summary>
			/// No stop trigger.
			/// </summary>
			STOP_TRIGGER_NONE,
			
			/// <summary>
			/// Trigger a stop after losing arbitration.
			/// </summary>
			STOP_TRIGGER_ARBITRATION_LOST,
			
			/// <summary>
			/// Trigger a stop after not losing arbitration.
			/// </summary>
			STOP_TRIGGER_ARBITRATION_NOT_LOST,

		};

		/// <summary>
		/// Master behaviour after NACK.
		/// </summary>
		public enum ENackBehaviour {
			
			/// <summary>
			/// Release SCL and SDA.
			/// </summary>
			NACK_RELEASE_SCL_SDA,
			
			/// <summary>
			/// Generate STOP.
			/// </summary>
			NACK_GENERATE_STOP,
			
			/// <summary>
			/// Generate another START condition.
			/// </summary>
			NACK_RESTART

		};

		#endregion
		
		#endregion
		
		#region Internals
		
		#region Fields
		
		/// <summary>
		/// Native tester supplied by the board; Destroy nulls it, and CheckDisposed treats null as
		/// disposed.
		/// </summary>
		unsafe CNegativeTester* m_neg_tester;
		/// <summary>
		/// Its first eight bytes hold a GCHandle to this wrapper, written by the constructor and
		/// read back and freed in Destroy.
		/// </summary>
		unsafe ConvertCompletion* m_convert_completion;
		
		/// <summary>
		/// Combined Completion handlers, changed only through the synchronized add and remove
		/// accessors.
		/// </summary>
		EventHandler<CompletionEventArgs> m_convert_completion_event_handlers;
		
		#endregion
		
		#region Constructors
		
		/// <summary>
		/// Wraps the board's negative tester and registers its completion callback, which reaches
		/// this object through a GCHandle in the converter.
		/// </summary>
		internal unsafe NegativeTester( CNegativeTester* neg_tester ) {
			
			m_neg_tester = neg_tester;
			m_convert_completion = (ConvertCompletion*) Module1.@new( (ulong) sizeof( ConvertCompletion ) );
			*(long*) m_convert_completion = (long) GCHandle.ToIntPtr( GCHandle.Alloc( this ) );
			// The static ConvertCompletion.Completion is passed as a function pointer cast to
			// long. Its signature takes the completion object and the native EResult, so the
			// native side can hand back both the object holding the handle and the result.
			Module1.akl( m_neg_tester, (long) m_convert_completion, (long) (delegate*<ConvertCompletion*, CNegativeTester.EResult, void>) &ConvertCompletion.Completion );
			
		}
		
		#endregion
		
		#region Methods

		/// <summary>
		/// Module1.akl gets zeros before the handle is freed and the block deleted, reversing the
		/// constructor's call. Each step checks and then nulls its pointer, so a repeated call does
		/// nothing.
		/// </summary>
		unsafe void Destroy() {
			
			if ( m_neg_tester != null ) {
				
				Module1.akl( m_neg_tester, 0, 0 );
				m_neg_tester = null;
				
			}
			
			if ( m_convert_completion != null ) {
				
				// The handle is rebuilt from the stored 64-bit value and freed so the wrapper can
				// be collected. The slot is then zeroed before the block is deleted.
				GCHandle h = (GCHandle) new IntPtr( *(long*) m_convert_completion );
				h.Free();
				*(long*) m_convert_completion = 0;
				Module1.delete( m_convert_completion );
				
			}
			m_convert_completion = null;
			
		}
		
		#endregion
		
		#endregion
		
		#region Externals
		
		#region Methods
		
		/// <summary>
		/// Hands a master program to the board's negative tester; returns when the board has taken
		/// it. Completion is raised with the result when the board has run it.
		/// </summary>
		public unsafe void TransferData( MessagesMaster messages ) {
			
			CheckDisposed();
			CNegativeTester.SMessagesMaster native = new CNegativeTester.SMessagesMaster();
			// Count and capacity both equal Levels.Count. An empty list gives a count of 0, a
			// zero-byte allocation request and no loop iterations.
			native.m_count = native.m_capacity = messages.Levels.Count;
			// The size is computed in int and then widened; for 3 levels the request is 3 *
			// sizeof(SLevelsMaster) bytes.
			native.m_levels = (CNegativeTester.SLevelsMaster*) Module1.@new( (ulong) ( native.m_count * sizeof( CNegativeTester.SLevelsMaster ) ) );
			native.m_loop_cnt = messages.LoopCnt;
			// The enum cast keeps the numeric value, so managed and native NACK behaviours are
			// matched by their underlying numbers, not by name. The same holds for the stop
			// trigger below.
			native.m_nack_behaviour = (CNegativeTester.ENackBehaviour) messages.NackBehaviour;
			for ( int i = 0; i < native.m_count; i++ ) {
				
				LevelsMaster level = messages.Levels[i];
				// Points straight into the native array, so each field below is written in place
				// for level i.
				CNegativeTester.SLevelsMaster* target = &native.m_levels[i];
				target->m_scl = level.Scl;
				target->m_sda = level.Sda;
				target->m_testpin1 = level.Testpin1;
				target->m_testpin2 = level.Testpin2;
				target->m_time = level.Time;
				target->m_stop_trigger = (CNegativeTester.EStopTrigger) level.StopTrigger;
				target->m_ignore_stretching = level.IgnoreStretching;
				target->m_drive_sda = level.DriveSda;
				target->m_high_speed_current_source = level.EnableHighSpeedCurrentSource;
				
			}
			try {
				
				// This call is where the native tester receives the program. Its result arrives
				// later through OnCompletion, not from this call.
				Module1.NegativeTesterTransferData( m_neg_tester, &native );
				
			} catch ( NativeException e ) {
				
				throw ExceptionMapping.ToManaged( e );
				
			} finally {
				
				// Runs on success and on failure alike, so the native structure built above always
				// reaches Module1.wp.
				Module1.wp( &native );
				
			}
			
		}
		
		/// <summary>
		/// Convert number of nanoseconds to timebase ticks.
		/// </summary>
		/// <param name="nanoseconds">Number of nanoseconds.</param>
		/// <returns>Number of timebase ticks.</returns>
		public static UInt32 ConvertNanosecondsToTicks( UInt64 nanoseconds ) {
			
			// Both conversions go straight to the native side; no arithmetic is done here.
			return Module1.akm( nanoseconds );
			
		}
		
		/// <summary>
		/// Convert number of timebase ticks to nanoseconds.
		/// </summary>
		/// <param name="ticks">Number of timebase ticks.</param>
		/// <returns>Number of nanoseconds.</returns>
		public static UInt64 ConvertTicksToNanoseconds( UInt32 ticks ) {
			
			return Module1.akn( ticks );
			
		}
		
		#endregion
		
		#region Events
		
		public event EventHandler<CompletionEventArgs> Completion {
			
			// Synchronized on an instance accessor locks this object, so concurrent add and remove
			// calls cannot lose each other's updates.
			[MethodImpl( MethodImplOptions.Synchronized )]
			add {
				m_convert_completion_event_handlers = (EventHandler<CompletionEventArgs>) Delegate.Combine( m_convert_completion_event_handlers, value );
			}
			
			[MethodImpl( MethodImplOptions.Synchronized )]
			remove {
				m_convert_completion_event_handlers = (EventHandler<CompletionEventArgs>) Delegate.Remove( m_convert_completion_event_handlers, value );
			}
			
		}
		
		protected void raise_Completion( object value0, CompletionEventArgs value1 ) {
			
			var eh = m_convert_completion_event_handlers;
			if ( eh != null ) {
				
				eh( value0, value1 );
				
			}
			
		}
		
		/// <summary>
		/// Builds a new CompletionEventArgs for every call. The local copy of the delegate protects
		/// the call from a handler removed on another thread after the null check.
		/// </summary>
		internal void OnCompletion( EResult result ) {
			
			CompletionEventArgs e = new CompletionEventArgs();
			e.Result = result;
			
			var eh = m_convert_completion_event_handlers;
			if ( eh != null ) {
				
				eh( this, e );
				
			}
			
		}
		
		#endregion
		
		/// <summary>
		/// Result is the only payload; a handler may overwrite it, since the setter is public.
		/// </summary>
		public class CompletionEventArgs: EventArgs {
			
			#region Attributes
			
			EResult m_result;
			
			#endregion
			
			#region Properties
			
			public EResult Result {
				get {
					return m_result;
				}
				set {
					m_result = value;
				}
			}
			
			#endregion
			
		}
		
		#region Structures
		
		/// <summary>
		/// One step of a master program, with everything false, zero or STOP_TRIGGER_NONE by
		/// default. TransferData copies its fields one-to-one into SLevelsMaster, and
		/// MessagesMaster's internal constructor copies them back.
		/// </summary>
		public sealed class LevelsMaster {
			
			#region Attributes
			
			bool	m_scl			= false;
			bool	m_sda			= false;
			bool	m_testpin1		= false;
			bool	m_testpin2		= false;
			UInt32	m_time			= 0;
			EStopTrigger m_stop_trigger = EStopTrigger.STOP_TRIGGER_NONE;
			bool	m_ignore_stretching = false;
			bool	m_drive_sda		= false;
			bool	m_high_speed_current_source = false;
			
			#endregion
			
			#region Properties

			public bool Scl {
				get {
					return m_scl;
				}
				set {
					m_scl = value;
				}
			}

			public bool Sda {
				get {
					return m_sda;
				}
				set {
					m_sda = value;
				}
			}

			public bool Testpin1 {
				get {
					return m_testpin1;
				}
				set {
					m_testpin1 = value;
				}
			}

			public bool Testpin2 {
				get {
					return m_testpin2;
				}
				set {
					m_testpin2 = value;
				}
			}

			public UInt32 Time {
				get {
					return m_time;
				}
				set {
					m_time = value;
				}
			}

			public EStopTrigger StopTrigger {
				get {
					return m_stop_trigger;
				}
				set {
					m_stop_trigger = value;
				}
			}

			public bool IgnoreStretching {
				get {
					return m_ignore_stretching;
				}
				set {
					m_ignore_stretching = value;
				}
			}

			public bool DriveSda {
				get {
					return m_drive_sda;
				}
				set {
					m_drive_sda = value;
				}
			}

			public bool EnableHighSpeedCurrentSource {
				get {
					return m_high_speed_current_source;
				}
				set {
					m_high_speed_current_source = value;
				}
			}

			#endregion
			
		}
		
		/// <summary>
		/// A master program: an ordered list of levels plus LoopCnt and NackBehaviour. The public
		/// constructor starts with an empty level list, which TransferData accepts as a count of 0.
		/// </summary>
		public sealed class MessagesMaster {
			
			#region Attributes
			
			List<LevelsMaster>	m_levels;
			UInt16				m_loop_cnt;
			ENackBehaviour		m_nack_behaviour;
			
			#endregion
			
			#region Constructors

			public MessagesMaster() {
				
				m_levels = new List<NegativeTester.LevelsMaster>();
				
			}

			/// <summary>
			/// Copies a native master program.
			/// </summary>
			internal unsafe MessagesMaster( CNegativeTester.SMessagesMaster* messages ): this() {
				
				// Iterates m_count, not m_capacity, so only filled native entries are copied, in
				// order, into new LevelsMaster objects.
				for ( int i = 0; i < messages->m_count; i++ ) {
					
					CNegativeTester.SLevelsMaster* native = &messages->m_levels[i];
					LevelsMaster level = new LevelsMaster();
					level.Scl = native->m_scl;
					level.Sda = native->m_sda;
					level.Testpin1 = native->m_testpin1;
					level.Testpin2 = native->m_testpin2;
					level.Time = native->m_time;
					level.StopTrigger = (EStopTrigger) native->m_stop_trigger;
					level.IgnoreStretching = native->m_ignore_stretching;
					level.DriveSda = native->m_drive_sda;
					level.EnableHighSpeedCurrentSource = native->m_high_speed_current_source;
					m_levels.Add( level );
					
				}
				m_loop_cnt = messages->m_loop_cnt;
				m_nack_behaviour = (ENackBehaviour) messages->m_nack_behaviour;
				
			}
			
			#endregion
			
			#region Properties
			
			public List<LevelsMaster> Levels {
				get {
					return m_levels;
				}
				set {
					m_levels = value;
				}
			}

			public UInt16 LoopCnt {
				get {
					return m_loop_cnt;
				}
				set {
					m_loop_cnt = value;
				}
			}

			public ENackBehaviour NackBehaviour {
				get {
					return m_nack_behaviour;
				}
				set {
					m_nack_behaviour = value;
				}
			}

			#endregion
			
		}
		
		/// <summary>
		/// Slave-side counterpart of LevelsMaster, without the stop trigger, stretching and
		/// current-source fields; defaults are false and zero.
		/// </summary>
		public sealed class LevelsSlave {
			
			#region Attributes
			
			bool	m_scl		= false;
			bool	m_sda		= false;
			bool	m_testpin1	= false;
			bool	m_testpin2	= false;
			UInt32	m_time		= 0;
			bool	m_drive_sda	= false;
			
			#endregion
			
			#region Properties

			public bool Scl {
				get {
					return m_scl;
				}
				set {
					m_scl = value;
				}
			}

			public bool Sda {
				get {
					return m_sda;
				}
				set {
					m_sda = value;
				}
			}

			public bool Testpin1 {
				get {
					return m_testpin1;
				}
				set {
					m_testpin1 = value;
				}
			}

			public bool Testpin2 {
				get {
					return m_testpin2;
				}
				set {
					m_testpin2 = value;
				}
			}

			public UInt32 Time {
				get {
					return m_time;
				}
				set {
					m_time = value;
				}
			}

			public bool DriveSda {
				get {
					return m_drive_sda;
				}
				set {
					m_drive_sda = value;
				}
			}

			#endregion
			
		}
		
		/// <summary>
		/// A single slave message is just an ordered list of LevelsSlave steps.
		/// </summary>
		public sealed class MessageSlave: List<LevelsSlave> {
			
			#region Constructors

			public MessageSlave() {
				
			}
			
			#endregion
			
		}
		
		/// <summary>
		/// A slave program: a list of messages plus restart, loop and the two address bytes. The
		/// public constructor starts with no messages.
		/// </summary>
		public sealed class MessagesSlave {
			
			#region Attributes
			
			List<MessageSlave>	m_msgs;
			bool				m_restart_after_nack_or_stop;
			bool				m_loop;
			Byte				m_slave_addr;
			Byte				m_slave_addr_dc;
			
			#endregion
			
			#region Constructors

			public MessagesSlave() {
				
				m_msgs = new List<NegativeTester.MessageSlave>();
				
			}

			/// <summary>
			/// Copies a native slave program.
			/// </summary>
			internal unsafe MessagesSlave( CNegativeTester.SMessagesSlave* messages ): this() {
				
				// Two nested loops copy the program: the outer one runs over m_count messages, the
				// inner one over each message's own m_count. For example, messages with 3 and 0
				// levels yield two MessageSlave objects, the second empty.
				for ( int i = 0; i < messages->m_count; i++ ) {
					
					MessageSlave msg = new MessageSlave();
					for ( int j = 0; j < messages->m_msgs[i].m_count; j++ ) {
						
						CNegativeTester.SLevelsSlave* native = &messages->m_msgs[i].m_levels[j];
						LevelsSlave level = new LevelsSlave();
						level.Scl = native->m_scl;
						level.Sda = native->m_sda;
						level.Testpin1 = native->m_testpin1;
						level.Testpin2 = native->m_testpin2;
						level.Time = native->m_time;
						level.DriveSda = native->m_drive_sda;
						msg.Add( level );
						
					}
					m_msgs.Add( msg );
					
				}
				m_restart_after_nack_or_stop = messages->m_restart_after_nack_or_stop;
				m_loop = messages->m_loop;
				m_slave_addr = messages->m_slave_addr;
				m_slave_addr_dc = messages->m_slave_addr_dc;
				
			}
			
			#endregion
			
			#region Properties
			
			public List<MessageSlave> Msgs {
				get {
					return m_msgs;
				}
				set {
					m_msgs = value;
				}
			}

			public bool RestartAfterNackOrStop {
				get {
					return m_restart_after_nack_or_stop;
				}
				set {
					m_restart_after_nack_or_stop = value;
				}
			}

			public bool Loop {
				get {
					return m_loop;
				}
				set {
					m_loop = value;
				}
			}

			public Byte SlaveAddr {
				get {
					return m_slave_addr;
				}
				set {
					m_slave_addr = value;
				}
			}

			public Byte SlaveAddrDc {
				get {
					return m_slave_addr_dc;
				}
				set {
					m_slave_addr_dc = value;
				}
			}

			#endregion
			
		}
		
		#endregion
		
		#endregion
		
		#region Destructor and dispose pattern
		
		#region Methods
		
		unsafe void CheckDisposed() {
			
			if ( m_neg_tester == null ) {
				
				throw new ObjectDisposedException( this.GetType().FullName );
				
			}
			
		}

		/// <summary>
		/// Only a call with disposing true runs Destroy; with false nothing is released.
		/// </summary>
		protected void Dispose( bool disposing ) {
			
			if ( disposing ) {
				
				Destroy();
				
			}
		}
		
		public void Dispose() {
			
			Dispose( true );
			// Nothing is left for a finalizer once Destroy has run, so finalization is suppressed.
			GC.SuppressFinalize( this );
			
		}

		#endregion
		
		#endregion
		
	}

}
