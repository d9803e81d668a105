namespace brabevex.I2cApi.DotNet
{
	using System;
	using brabevex.I2cApi.Cpp;
	
	/// <summary>
	/// Master interface for communication with master devices
	/// </summary>
	public sealed partial class Master : IDisposable
	{
		private unsafe CMaster* m_master;
		private unsafe ConvertTransferDataStatus* m_convert_transfer_data_status;

		/// <summary>
		/// Wrapper for CBoard->CMaster->TransferData (MasterMessageList()).
		/// </summary>
		public void TransferData(MasterMessageList msgs)
		{
			// The same list is passed as both arguments.
			TransferData(msgs, msgs);
		}

		/// <summary>
		/// Wrapper for CBoard->CMaster->TransferData (MasterMessage()).
		/// </summary>
		public void TransferData(MasterMessage msg)
		{
			// A single message is wrapped in a one-element list, and the message itself is passed
			// as the second argument.
			MasterMessageList msgs = new MasterMessageList();
			msgs.Add(msg);
			TransferData(msgs, msg);
		}

		/// <summary>
		/// Wrapper for CBoard->CMaster->ScanAddresses()
		/// </summary>
		/// <param name="addr_range">Range of possible I2C addresses</param>
		/// <param name="busy_timeout">Timeout in (ns) - how long to wait for a response until the bus is considered busy</param>
		/// <returns>(sorted array of) available addresses</returns>
		public I2cAddress[] ScanAddresses(I2cAddressRange addr_range, int busy_timeout)
		{
			// Delegates with the range's First and Last addresses.
			return ScanAddresses(addr_range.First, addr_range.Last, busy_timeout);
		}

		/// <summary>
		/// event that gets fired to report the progress of a transaction
		/// </summary>
		public event System.EventHandler<TransferDataStatusEventArgs> TransferDataStatus;

		public class TransferDataStatusEventArgs : EventArgs
		{
			uint m_current_pos;
			uint m_max_pos;
			bool m_continuing;

			/// <summary>
			/// Accessor method for CMaster-TransferDataStatus-current_pos
			/// </summary>
			public uint CurrentPosition
			{
				get
				{
					return m_current_pos;
				}
				set
				{
					m_current_pos = value;
				}
			}

			/// <summary>
			/// Accessor method for CMaster-TransferDataStatus-max_pos
			/// </summary>
			public uint MaximumPosition
			{
				get
				{
					return m_max_pos;
				}
				set
				{
					m_max_pos = value;
				}
			}

			/// <summary>
			/// Whether the currently executed transaction is continued
			/// </summary>
			public bool ContinueMaster
			{
				get
				{
					return m_continuing;
				}
				set
				{
					m_continuing = value;
				}
			}
		}

		/// <summary>
		/// Raises TransferDataStatus
		/// </summary>
		/// <param name="current_pos">current bytes send/received</param>
		/// <param name="max_pos">total number of bytes to receive/send</param>
		/// <returns>whether to continue the currently executed transaction</returns>
		internal bool OnTransferDataStatus(uint current_pos, uint max_pos)
		{
			TransferDataStatusEventArgs e = new TransferDataStatusEventArgs();
			e.CurrentPosition = current_pos;
			e.MaximumPosition = max_pos;
			// Defaults to true, so with no subscriber the transaction continues. All handlers
			// share one args object, and the value left after the last handler is returned.
			e.ContinueMaster = true;
			EventHandler<TransferDataStatusEventArgs> handler = TransferDataStatus;
			if (handler != null)
				handler(this, e);
			return e.ContinueMaster;
		}


		unsafe private void NoThrowDispose()
		{
			if (m_master != null)
			{
				// The native callback is cleared before its GCHandle is freed, so the driver
				// cannot call a delegate whose target is gone. The CMaster itself is not deleted
				// here.
				Module1.MasterSetTransferDataStatusCallback((CMaster *) m_master, 0, 0);
				m_master = null;
			}
			
			if (m_convert_transfer_data_status != null)
			{
				// no more need for delegates since the C++ object will die right now
				IntPtr ptr_to_object = new System.IntPtr(*((long*) m_convert_transfer_data_status));
				// The first 8 bytes of the converter hold the GCHandle. The slot is zeroed after
				// Free() and before the converter is deleted.
				System.Runtime.InteropServices.GCHandle gc_handle = (System.Runtime.InteropServices.GCHandle) ptr_to_object;
				gc_handle.Free();
				*((long*) m_convert_transfer_data_status) = 0;
				Module1.delete(m_convert_transfer_data_status);
			}
			m_convert_transfer_data_status = null;
		}
		
		unsafe private void CheckDisposed()
		{
			if (m_master == null)
				throw new System.ObjectDisposedException(this.GetType().FullName);
		}

		/// <summary>
		/// This destructor don't throw exeptions. Never.
		/// </summary>
		protected void Dispose(bool disposing)
		{
			// A finalizer call does nothing, so native memory is released only through Dispose().
			if (disposing)
				NoThrowDispose();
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
