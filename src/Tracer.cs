namespace brabevex.I2cApi.DotNet
{
	using System;
	using brabevex.I2cApi.Cpp;
	
	/// <summary>
	/// interface for tracer functionality
	/// </summary>
	public sealed partial class Tracer : IDisposable
	{
		private unsafe CTracer* m_tracer;
		private InputTestpins m_input_testpins;
		private TracerMessageList m_msgs;

		~Tracer()
		{
			Dispose(false);
		}

		private void NoThrowDispose()
		{
			NoArgNoThrowDispose();
		}
		
		unsafe private void NoArgNoThrowDispose()
		{
			// Only the pointer is dropped. The CTracer is not deleted here. Afterwards
			// CheckDisposed throws ObjectDisposedException.
			m_tracer = null;
			if (m_input_testpins != null)
			{
				m_input_testpins.Dispose();
				m_input_testpins = null;
			}
		}

		/// <summary>
		/// TracerMessageList object this Tracer object will put
		/// received messages into
		/// </summary>
		public TracerMessageList TracerMsgList
		{
			get
			{
				return m_msgs;
			}
			set
			{
				// The new list's write cache is flushed before this tracer starts putting messages
				// into it. Null is accepted.
				if (value != null)
					value.FlushWriteCache();
				m_msgs = value;
			}
		}

		/// <summary>
		/// Reads out the receive buffer and returns all messages in it.
		/// </summary>
		/// <returns>number of messages read from the tracer</returns>
		public int ReceiveMessages()
		{
			// int.MaxValue means there is no limit on the number of messages read.
			return ReceiveMessages(int.MaxValue);
		}

		/// <summary>
		/// Reads up to max messages out of the receive buffer into TracerMsgList; without a
		/// TracerMsgList they are dropped.
		/// </summary>
		/// <returns>number of messages read from the tracer</returns>
		unsafe public int ReceiveMessages(int max)
		{
			CheckDisposed();
			TracerMessageList msgs = m_msgs;
			STracerMessage msg;
			int count = 0;
			while (count < max && Module1.TracerReceiveMessage(m_tracer, &msg))
			{
				if (msgs != null)
					msgs.Add(ConvertMessage.ToManaged(&msg));
				count++;
			}
			if (msgs != null)
				msgs.FlushWriteCache();
			return count;
		}

		/// <summary>
		/// access the input_testpins member
		/// </summary>
		public InputTestpins InputTestpins
		{
			get
			{
				return m_input_testpins;
			}
		}

		/// <param name="tracer">C++ CTracer object to wrap with this C# wrapper object</param>
		unsafe internal Tracer(CTracer * tracer)
		{
			this.m_tracer = tracer;
			if (tracer == null)
				throw new ArgumentNullException("tracer");
			// The testpin wrapper wraps the CTracer's own input testpins.
			m_input_testpins = new InputTestpins(Module1.TracerGetInputTestpins(tracer));
		}

		unsafe private void CheckDisposed()
		{
			if (m_tracer == null)
				throw new System.ObjectDisposedException(this.GetType().FullName);
		}

		/// <summary>
		/// This destructor don't throw exeptions. Never.
		/// </summary>
		protected void Dispose(bool disposing)
		{
			// Both paths run the same cleanup, so finalization also disposes the input testpins.
			if (disposing)
				NoThrowDispose();
			else
				NoArgNoThrowDispose();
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
