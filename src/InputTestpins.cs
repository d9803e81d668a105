namespace brabevex.I2cApi.DotNet
{
	using System;
	using brabevex.I2cApi.Cpp;

	/// <summary>
	/// Interface for the input testpins of the tracer; disposed with its Tracer.
	/// </summary>
	public sealed class InputTestpins : IDisposable
	{
		private unsafe CInputTestpins* m_input_testpins;

		/// <param name="input_testpins">C++ CInputTestpins object of the tracer</param>
		unsafe internal InputTestpins(CInputTestpins* input_testpins)
		{
			m_input_testpins = input_testpins;
		}

		/// <summary>
		/// Reads the current levels of the input testpins.
		/// </summary>
		/// <returns>levels, time of reading and whether the levels could be read</returns>
		unsafe public InputTestpinsMessage ReadStatus()
		{
			if (m_input_testpins == null)
				throw new ObjectDisposedException(GetType().FullName);
			byte status;
			ulong timestamp;
			InputTestpinsMessage msg = new InputTestpinsMessage();
			msg.StatusAvailable = Module1.InputTestpinsGetStatus(m_input_testpins, &status, &timestamp);
			msg.Status = status;
			msg.Timestamp = timestamp;
			return msg;
		}

		/// <summary>
		/// Only the pointer is dropped; the CInputTestpins belongs to the CTracer.
		/// </summary>
		unsafe public void Dispose()
		{
			m_input_testpins = null;
		}
	}
}
