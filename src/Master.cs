namespace brabevex.I2cApi.DotNet
{
	using System;
	using System.Collections.Generic;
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
		/// Runs the messages as one transfer in list order: a repeated start before every message
		/// but the first, and one stop at the end unless the last message asks for weak termination.
		/// A MasterMessageTx gets BytesTransferred, a MasterMessageRx gets the bytes it received.
		/// </summary>
		/// <param name="msgs">messages of the transfer</param>
		/// <param name="sync_root">the caller's object (list or message), locked while the transfer runs</param>
		unsafe private void TransferData(MasterMessageList msgs, object sync_root)
		{
			CheckDisposed();
			lock (sync_root)
			{
				List<SimSegment> segments = new List<SimSegment>(msgs.Count);
				foreach (MasterMessage msg in msgs)
				{
					SimSegment segment = new SimSegment();
					segment.Address = msg.Address.Address;
					segment.TenBit = msg.Address.IsTenBitAddress;
					MasterMessageRx msg_rx = msg as MasterMessageRx;
					segment.Read = (msg_rx != null);
					if (msg_rx != null)
						segment.RxCount = (int) msg_rx.NumberOfBytes;
					else
						segment.TxData = msg.Data.ToArray();
					segments.Add(segment);
				}
				bool stop = (msgs.Count == 0) || !msgs[msgs.Count - 1].WeakTermination;
				try
				{
					Module1.MasterTransferData(m_master, segments, stop);
				}
				catch (NativeException e)
				{
					throw ExceptionMapping.ToManaged(e);
				}
				finally
				{
					// What was transferred before an error or a stop is handed back as well.
					for (int i = 0; i < msgs.Count; i++)
					{
						MasterMessageTx msg_tx = msgs[i] as MasterMessageTx;
						if (msg_tx != null)
							msg_tx.BytesTransferred = (uint) segments[i].BytesTransferred;
						else if (segments[i].RxData != null)
						{
							msgs[i].Data.Clear();
							msgs[i].Data.AddRange(segments[i].RxData);
						}
					}
				}
			}
		}

		/// <summary>
		/// Probes every address from first to last (reserved addresses skipped).
		/// </summary>
		/// <returns>(sorted array of) the addresses that answered</returns>
		unsafe private I2cAddress[] ScanAddresses(I2cAddress first, I2cAddress last, int busy_timeout)
		{
			CheckDisposed();
			List<I2cAddress> found = new List<I2cAddress>();
			// The range lists its addresses in ascending order, so the result is sorted.
			foreach (I2cAddress addr in new I2cAddressRange(first, last).I2cAddressesAsArray)
			{
				try
				{
					if (Module1.MasterProbeAddress(m_master, addr.Address, addr.IsTenBitAddress, busy_timeout))
						found.Add(addr);
				}
				catch (NativeException e)
				{
					throw ExceptionMapping.ToManaged(e);
				}
			}
			return found.ToArray();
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


		/// <param name="master">C++ CMaster object (owned by its board) to wrap with this C# wrapper object</param>
		unsafe internal Master(CMaster* master)
		{
			if (master == null)
				throw new ArgumentNullException("master");
			m_master = master;
			// The converter's first 8 bytes hold a GCHandle to this wrapper; the native master
			// reports the progress of a transfer through it to OnTransferDataStatus.
			m_convert_transfer_data_status = (ConvertTransferDataStatus*) Module1.@new((ulong) sizeof(ConvertTransferDataStatus));
			*((long*) m_convert_transfer_data_status) = ((IntPtr) System.Runtime.InteropServices.GCHandle.Alloc(this)).ToInt64();
			Module1.MasterSetTransferDataStatusCallback(master, (long) m_convert_transfer_data_status, (long) (delegate*<ConvertTransferDataStatus*, uint, uint, bool>) &ConvertTransferDataStatus.TransferDataStatus);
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
