/*
 * Wraps a native ADC so managed code can capture SCL and SDA. The constructor allocates an
 * unmanaged SAdcData buffer and two completion objects, each carrying a GCHandle to this wrapper,
 * and passes the objects to Module1.afs and Module1.afu. TransferData writes the requested rate
 * and pretrigger into the shared buffer, starts the native transfer and remembers the caller's
 * AdcData. OnTransmissionCompletion later reads that same buffer back into the AdcData, appends it
 * to the result list if one is set, and raises TransmissionCompletion. Destroy reverses the
 * constructor step by step.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using brabevex.I2cApi.Cpp;


namespace brabevex.I2cApi.DotNet {
	
	public sealed partial class Adc: IDisposable {
		
		#region Internals
		
		#region Fields
		
		/// <summary>
		/// Native ADC supplied by the board; Destroy sets it to null, and that null is the disposed
		/// flag CheckDisposed tests.
		/// </summary>
		unsafe CAdc* m_adc;
		/// <summary>
		/// Shared exchange buffer: TransferData writes the sampling rate and pretrigger into it
		/// before the native call, and OnTransmissionCompletion reads the finished capture out of
		/// the same memory.
		/// </summary>
		unsafe SAdcData* m_adc_data_unmanaged;
		unsafe ConvertSamplingCompletion* m_convert_sampling_completion;
		unsafe ConvertTransmissionCompletion* m_convert_transmission_completion;
		
		EventHandler m_convert_sampling_completion_event_handlers;
		EventHandler m_convert_transmission_completion_event_handlers;
		
		AdcDataList m_adc_data_list;
		/// <summary>
		/// AdcData from the last TransferData that returned without an exception;
		/// OnTransmissionCompletion writes the capture into this same object.
		/// </summary>
		AdcData m_adc_data;
		
		#endregion
		
		#region Methods

		/// <summary>
		/// Each block checks its pointer and then nulls it, so a second call does nothing.
		/// Module1.afs and Module1.afu get zeros first, mirroring the constructor's calls with the
		/// completion objects and 1, before those objects are deleted.
		/// </summary>
		unsafe void Destroy() {
			
			if ( m_adc != null ) {
				
				Module1.afs( m_adc, 0, 0 );
				Module1.afu( m_adc, 0, 0 );
				m_adc =  null;
				
			}
			
			if ( m_adc_data_unmanaged != null ) {
				
				Module1.st( m_adc_data_unmanaged );
				Module1.delete( m_adc_data_unmanaged );
				
			}
			m_adc_data_unmanaged = null;
			
			if ( m_convert_sampling_completion != null ) {
				
				// Rebuilds the handle from the first eight bytes, where the constructor stored it.
				// Freeing it drops the reference that kept this wrapper reachable, and the slot is
				// zeroed before the block is deleted.
				GCHandle h = (GCHandle) new IntPtr( *(long*) m_convert_sampling_completion );
				h.Free();
				*(long*) m_convert_sampling_completion = 0;
				Module1.delete( m_convert_sampling_completion );
				
			}
			m_convert_sampling_completion = null;
			
			if ( m_convert_transmission_completion != null ) {
				
				GCHandle h = (GCHandle) new IntPtr( *(long*) m_convert_transmission_completion );
				h.Free();
				*(long*) m_convert_transmission_completion = 0;
				Module1.delete( m_convert_transmission_completion );
				
			}
			m_convert_transmission_completion = null;
			
		}
		
		#endregion
		
		#region Properties

		public AdcDataList AdcDataResultList {
			set {
				CheckDisposed();
				m_adc_data_list = value;
			}
		}
		
		#endregion
		
		#endregion
		
		#region Externals
		
		#region Methods
		
		/// <summary>
		/// Wraps the ADC of a board; the board owns the CAdc.
		/// </summary>
		internal unsafe Adc( CAdc* adc ) {
			
			m_adc = adc;
			m_adc_data_unmanaged = (SAdcData*) Module1.@new( (ulong) sizeof( SAdcData ) );
			
			// The first 8 bytes of each completion object hold a GCHandle of this wrapper.
			m_convert_sampling_completion = (ConvertSamplingCompletion*) Module1.@new( (ulong) sizeof( ConvertSamplingCompletion ) );
			*(long*) m_convert_sampling_completion = GCHandle.ToIntPtr( GCHandle.Alloc( this ) ).ToInt64();
			Module1.afs( m_adc, (long) m_convert_sampling_completion, 1 );
			
			m_convert_transmission_completion = (ConvertTransmissionCompletion*) Module1.@new( (ulong) sizeof( ConvertTransmissionCompletion ) );
			*(long*) m_convert_transmission_completion = GCHandle.ToIntPtr( GCHandle.Alloc( this ) ).ToInt64();
			Module1.afu( m_adc, (long) m_convert_transmission_completion, 1 );
			
		}
		
		/// <summary>
		/// Starts a capture of SCL and SDA at the SamplingRate (0: the board's first rate) with the
		/// Pretrigger of adc_data. Once done, adc_data holds the capture, which is also added to
		/// AdcDataResultList, and SamplingCompletion and TransmissionCompletion are raised.
		/// </summary>
		public unsafe void TransferData( AdcData adc_data ) {
			
			CheckDisposed();
			m_adc_data_unmanaged->sampling_rate = adc_data.SamplingRate;
			m_adc_data_unmanaged->pretrigger = adc_data.Pretrigger;
			try {
				
				// A NativeException is rethrown as the managed exception from
				// ExceptionMapping.ToManaged. In that case m_adc_data is not replaced and still
				// refers to the previous call's AdcData.
				Module1.AdcTransferData( m_adc, m_adc_data_unmanaged );
				
			} catch ( NativeException e ) {
				
				throw ExceptionMapping.ToManaged( e );
				
			}
			m_adc_data = adc_data;
			
		}
		
		public void TransferData() {
			
			this.TransferData( new AdcData() );
			
		}
		
		#endregion
		
		#region Events
		
		public void OnSamplingCompletion() {
			
			EventArgs e = EventArgs.Empty;
			
			// Copying the delegate to a local first means a handler removed on another thread
			// after the null check cannot make this call hit null.
			var eh = m_convert_sampling_completion_event_handlers;
			if ( eh != null ) {
				
				eh( this, e );
				
			}
			
		}
		
		public event EventHandler SamplingCompletion {
			
			[MethodImpl( MethodImplOptions.Synchronized )]
			add {
				m_convert_sampling_completion_event_handlers = (EventHandler) Delegate.Combine( m_convert_sampling_completion_event_handlers, value );
			}
			
			[MethodImpl( MethodImplOptions.Synchronized )]
			remove {
				m_convert_sampling_completion_event_handlers = (EventHandler) Delegate.Remove( m_convert_sampling_completion_event_handlers, value );
			}
			
		}
		
		protected void raise_SamplingCompletion( object value0, EventArgs value1 ) {
			
			var eh = m_convert_sampling_completion_event_handlers;
			if ( eh != null ) {
				
				eh( value0, value1 );
				
			}
			
		}
		
		/// <summary>
		/// The capture has reached the host: it is copied into the AdcData of TransferData and
		/// into AdcDataResultList, then TransmissionCompletion is raised.
		/// </summary>
		internal unsafe void OnTransmissionCompletion() {
			
			SAdcData* data = m_adc_data_unmanaged;
			m_adc_data.TimestampStart = data->timestamp_start;
			m_adc_data.TimestampStop = data->timestamp_stop;
			m_adc_data.DataMax = data->data_max;
			m_adc_data.SamplingRate = data->sampling_rate;
			m_adc_data.Pretrigger = data->pretrigger;
			// Both arrays are sized by count. For a count of 4096, each becomes a 4096-byte array,
			// and Marshal.Copy reads 4096 bytes from each native pointer.
			m_adc_data.DataScl = new byte[ data->count ];
			m_adc_data.DataSda = new byte[ data->count ];
			Marshal.Copy( new IntPtr( data->data_scl ), m_adc_data.DataScl, 0, (int) data->count );
			Marshal.Copy( new IntPtr( data->data_sda ), m_adc_data.DataSda, 0, (int) data->count );
			if ( m_adc_data_list != null ) {
				
				m_adc_data_list.Add( m_adc_data );
				
			}
			// Raised only after m_adc_data and the list are updated, so handlers see the finished
			// capture.
			raise_TransmissionCompletion( this, EventArgs.Empty );
			
		}
		
		public event EventHandler TransmissionCompletion {
			
			[MethodImpl( MethodImplOptions.Synchronized )]
			add {
				m_convert_transmission_completion_event_handlers = (EventHandler) Delegate.Combine( m_convert_transmission_completion_event_handlers, value );
			}
			
			[MethodImpl( MethodImplOptions.Synchronized )]
			remove {
				m_convert_transmission_completion_event_handlers = (EventHandler) Delegate.Remove( m_convert_transmission_completion_event_handlers, value );
			}
			
		}
		
		protected void raise_TransmissionCompletion( object value0, EventArgs value1 ) {
			
			var eh = m_convert_transmission_completion_event_handlers;
			if ( eh != null ) {
				
				eh( value0, value1 );
				
			}
			
		}
		
		#endregion
		
		#endregion
		
		#region Destructor and dispose pattern
		
		#region Methods
		
		unsafe void CheckDisposed() {
			
			if ( m_adc == null ) {
				
				throw new ObjectDisposedException( this.GetType().FullName );
				
			}
			
		}

		protected void Dispose( bool disposing ) {
			
			if ( disposing ) {
				
				Destroy();
				
			} else {
				
				Destroy();
				
			}
		}
		
		public void Dispose() {
			
			Dispose( true );
			GC.SuppressFinalize( this );
			
		}

		#endregion
		
		#endregion
		
	}

}
