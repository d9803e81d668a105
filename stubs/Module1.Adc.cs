// Stand-in for the native layer brabevex.I2cApi.Cpp (not in the tree): the board's ADC (CAdc), its
// sample record (SAdcData) and its completion converters. A capture samples SCL and SDA of the
// board's simulated bus (SimBus); it is triggered by the START of the next bus transfer.
using System;
using System.Runtime.InteropServices;

namespace brabevex.I2cApi.Cpp
{
	/// <summary>
	/// Native ADC of a board: a GCHandle of its SimAdc.
	/// </summary>
	public struct CAdc
	{
		public IntPtr handle;
	}

	/// <summary>
	/// Native sample record of one capture. sampling_rate and pretrigger are asked for on the start
	/// of a capture and hold the values used once it is done; data_scl and data_sda hold count
	/// samples each (0 is low, data_max is high). The timestamps are in µs of the simulated clock,
	/// as AdcData documents them.
	/// </summary>
	public unsafe struct SAdcData
	{
		public ulong timestamp_start;
		public ulong timestamp_stop;
		public byte* data_scl;
		public byte* data_sda;
		public uint count;
		public byte data_max;
		public uint sampling_rate;
		public ushort pretrigger;
	}

	/// <summary>
	/// Native converter of the sampling completion: a GCHandle of the managed Adc at offset 0.
	/// </summary>
	public struct ConvertSamplingCompletion
	{
		public long handle;
	}

	/// <summary>
	/// Native converter of the transmission completion: a GCHandle of the managed Adc at offset 0.
	/// </summary>
	public struct ConvertTransmissionCompletion
	{
		public long handle;
	}

	/// <summary>
	/// The simulated ADC of one board.
	/// </summary>
	public sealed unsafe class SimAdc
	{
		/// <summary>Sampling rates in Hz; the first one is used when none is asked for.</summary>
		public static readonly uint[] SAMPLING_RATES = { 2000000, 1000000, 500000 };
		public const uint SAMPLING_DEPTH = 4096;
		public const uint MAX_PRETRIGGER = 1024;
		/// <summary>Sample value of a high line.</summary>
		public const byte DATA_MAX = 200;

		/// <summary>ConvertSamplingCompletion* / ConvertTransmissionCompletion*, 0 = none</summary>
		public long SamplingConverter;
		public long TransmissionConverter;
		/// <summary>record of the capture waiting for its trigger, null = none</summary>
		public SAdcData* Pending;
		uint m_sampling_rate;
		ushort m_pretrigger;

		public SimAdc(SimBoard board)
		{
			board.Bus.Transferred += OnTransferred;
		}

		public void Start(SAdcData* data)
		{
			if (Pending != null)
				NativeException.Throw(ECppExceptionKind.ADC_BUSY, "The ADC is still waiting for its trigger.");
			uint sampling_rate = (data->sampling_rate == 0) ? SAMPLING_RATES[0] : data->sampling_rate;
			if (Array.IndexOf(SAMPLING_RATES, sampling_rate) < 0)
				NativeException.Throw(ECppExceptionKind.ADC_SAMPLING_RATE, string.Format("The ADC does not sample at {0} Hz.", sampling_rate));
			if (data->pretrigger > MAX_PRETRIGGER)
				NativeException.Throw(ECppExceptionKind.ADC_PRE_TRIGGER, string.Format("The pretrigger is at most {0} samples.", MAX_PRETRIGGER));
			m_sampling_rate = sampling_rate;
			m_pretrigger = data->pretrigger;
			Pending = data;
		}

		/// <summary>
		/// The START of a transfer triggers the waiting capture: pretrigger samples before it, the
		/// rest from it on; the bus is idle (both lines high) outside the transfer.
		/// </summary>
		void OnTransferred(SimTransfer transfer)
		{
			SAdcData* data = Pending;
			if (data == null)
				return;
			Pending = null;
			double period_ns = 1e9 / m_sampling_rate;
			ulong pretrigger = Math.Min(m_pretrigger, (ulong) (transfer.StartNs / period_ns));
			double window_ns = transfer.StartNs - pretrigger * period_ns;
			Module1.st(data);
			data->data_scl = (byte*) Module1.@new(SAMPLING_DEPTH);
			data->data_sda = (byte*) Module1.@new(SAMPLING_DEPTH);
			data->count = SAMPLING_DEPTH;
			data->data_max = DATA_MAX;
			data->sampling_rate = m_sampling_rate;
			data->pretrigger = (ushort) pretrigger;
			data->timestamp_start = (ulong) window_ns / 1000;
			data->timestamp_stop = (ulong) (window_ns + (SAMPLING_DEPTH - 1) * period_ns) / 1000;
			ulong bit_ns = 1000000000UL / transfer.BitrateHz;
			int event_index = 0;
			ulong event_start = transfer.StartNs;
			for (uint i = 0; i < SAMPLING_DEPTH; i++)
			{
				ulong time = (ulong) (window_ns + i * period_ns);
				// Events follow each other without gaps from StartNs on: 9 bit times per byte, 1 else.
				while (event_index < transfer.Events.Count && time >= event_start + Length(transfer.Events[event_index], bit_ns))
					event_start += Length(transfer.Events[event_index++], bit_ns);
				bool scl = true;
				bool sda = true;
				if (time >= transfer.StartNs && event_index < transfer.Events.Count)
					Levels(transfer.Events[event_index], time - event_start, bit_ns, out scl, out sda);
				else if (time >= transfer.StartNs && transfer.Events[transfer.Events.Count - 1].Kind != SimBusEventKind.STOP)
					scl = false; // no STOP: the master keeps SCL low
				data->data_scl[i] = scl ? DATA_MAX : (byte) 0;
				data->data_sda[i] = sda ? DATA_MAX : (byte) 0;
			}
			if (SamplingConverter != 0)
				Module1.ConvertSamplingCompletionCallback((ConvertSamplingCompletion*) SamplingConverter);
			if (TransmissionConverter != 0)
				Module1.ConvertTransmissionCompletionCallback((ConvertTransmissionCompletion*) TransmissionConverter);
		}

		static ulong Length(SimBusEvent bus_event, ulong bit_ns)
		{
			return (bus_event.Kind == SimBusEventKind.BYTE) ? 9 * bit_ns : bit_ns;
		}

		/// <summary>
		/// Line levels at time (ns) into an event. A bit: SDA set while SCL is low, SCL high in the
		/// second half. START, STOP and REPEATED START change SDA while SCL is high.
		/// </summary>
		static void Levels(SimBusEvent bus_event, ulong time, ulong bit_ns, out bool scl, out bool sda)
		{
			ulong quarter = time * 4 / bit_ns;
			switch (bus_event.Kind)
			{
				case SimBusEventKind.START:
					scl = true;
					sda = quarter < 2;
					break;
				case SimBusEventKind.REPEATED_START:
					scl = quarter == 1 || quarter == 2;
					sda = quarter < 2;
					break;
				case SimBusEventKind.STOP:
					scl = quarter >= 1;
					sda = quarter >= 2;
					break;
				default:
					ulong bit = time / bit_ns;
					scl = (time % bit_ns) * 2 >= bit_ns;
					sda = (bit < 8) ? ((bus_event.Value >> (int) (7 - bit)) & 1) != 0 : !bus_event.Ack;
					break;
			}
		}
	}

	public static unsafe partial class Module1
	{
		public static CAdc* BoardGetAdc(CBoard* board)
		{
			return (CAdc*) SimBoard.From(board).Part("adc", sizeof(CAdc), b => new SimAdc(b));
		}

		/// <summary>
		/// Sets (converter and callback not 0) or clears the receiver of the sampling completion.
		/// </summary>
		public static void afs(CAdc* adc, long converter, long callback)
		{
			SimBoard.Sim<SimAdc>(adc).SamplingConverter = (callback != 0) ? converter : 0;
		}

		/// <summary>
		/// Sets or clears the receiver of the transmission completion. Clearing it drops a capture
		/// still waiting for its trigger, since nothing would take its samples.
		/// </summary>
		public static void afu(CAdc* adc, long converter, long callback)
		{
			SimAdc sim = SimBoard.Sim<SimAdc>(adc);
			sim.TransmissionConverter = (callback != 0) ? converter : 0;
			if (sim.TransmissionConverter == 0)
				sim.Pending = null;
		}

		/// <summary>
		/// Starts a capture into data; it completes with the next transfer on the bus.
		/// </summary>
		public static void AdcTransferData(CAdc* adc, SAdcData* data)
		{
			SimBoard.Sim<SimAdc>(adc).Start(data);
		}

		/// <summary>
		/// Destructor of the sample record: frees its samples.
		/// </summary>
		public static void st(SAdcData* data)
		{
			delete(data->data_scl);
			delete(data->data_sda);
			data->data_scl = null;
			data->data_sda = null;
			data->count = 0;
		}

		public static void ConvertSamplingCompletionCallback(ConvertSamplingCompletion* convert)
		{
			GCHandle adc = GCHandle.FromIntPtr(new IntPtr(convert->handle));
			((brabevex.I2cApi.DotNet.Adc) adc.Target).OnSamplingCompletion();
		}

		public static void ConvertTransmissionCompletionCallback(ConvertTransmissionCompletion* convert)
		{
			GCHandle adc = GCHandle.FromIntPtr(new IntPtr(convert->handle));
			((brabevex.I2cApi.DotNet.Adc) adc.Target).OnTransmissionCompletion();
		}
	}
}
