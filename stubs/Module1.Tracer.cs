// Stand-in for the tracer of the native layer brabevex.I2cApi.Cpp (not in the tree): CTracer,
// its input testpins and its receive buffer of raw tracer records. It records every transfer of
// the simulated bus (SimBus) as raw records with the times of the simulated clock.
namespace brabevex.I2cApi.Cpp
{
	using System;
	using System.Collections.Generic;

	/// <summary>
	/// Confirmation of a traced byte.
	/// </summary>
	public enum ETracerMessageDataConfirmation
	{
		DATA_CONFIRMATION_NONE,
		DATA_CONFIRMATION_ACK,
		DATA_CONFIRMATION_NACK
	}

	/// <summary>
	/// Kind of a raw tracer record.
	/// </summary>
	public enum ETracerMessageType
	{
		START,
		REPEATED_START,
		DATA,
		STOP
	}

	/// <summary>
	/// One raw tracer record: a start, repeated start or stop condition, or a byte (address or
	/// data) with its confirmation; timestamp in ticks of SimTracer.TIMESTAMP_TIMEBASE.
	/// </summary>
	public struct STracerMessage
	{
		public ETracerMessageType type;
		public ulong timestamp;
		public byte data;
		public ETracerMessageDataConfirmation confirmation;
	}

	/// <summary>
	/// The tracer of a board; its CInputTestpins follows it in the same memory block.
	/// </summary>
	public struct CTracer
	{
		public IntPtr handle;
	}

	public struct CInputTestpins
	{
		public IntPtr handle;
	}

	/// <summary>
	/// Simulated tracer: a receive buffer filled with the records of every bus transfer.
	/// </summary>
	public sealed class SimTracer
	{
		/// <summary>
		/// Timestamps are nanoseconds of the simulated clock (SimBus.NowNs).
		/// </summary>
		public const uint TIMESTAMP_TIMEBASE = 1000000000;

		/// <summary>
		/// Levels of the input testpins (bit n = pin n); nothing drives them on the stand-in board.
		/// </summary>
		public byte InputTestpinLevels;

		private readonly SimBus m_bus;
		private readonly Queue<STracerMessage> m_records = new Queue<STracerMessage>();

		public SimTracer(SimBoard board)
		{
			m_bus = board.Bus;
			m_bus.Transferred += Record;
		}

		private void Record(SimTransfer transfer)
		{
			lock (m_records)
			{
				foreach (SimBusEvent bus_event in transfer.Events)
				{
					STracerMessage record = new STracerMessage();
					record.timestamp = bus_event.TimeNs;
					switch (bus_event.Kind)
					{
						case SimBusEventKind.START: record.type = ETracerMessageType.START; break;
						case SimBusEventKind.REPEATED_START: record.type = ETracerMessageType.REPEATED_START; break;
						case SimBusEventKind.STOP: record.type = ETracerMessageType.STOP; break;
						default:
							record.type = ETracerMessageType.DATA;
							record.data = bus_event.Value;
							record.confirmation = bus_event.Ack ? ETracerMessageDataConfirmation.DATA_CONFIRMATION_ACK
								: ETracerMessageDataConfirmation.DATA_CONFIRMATION_NACK;
							break;
					}
					m_records.Enqueue(record);
				}
			}
		}

		public bool Receive(out STracerMessage record)
		{
			lock (m_records)
			{
				if (m_records.Count == 0)
				{
					record = new STracerMessage();
					return false;
				}
				record = m_records.Dequeue();
				return true;
			}
		}

		public ulong NowNs
		{
			get { return m_bus.NowNs; }
		}
	}

	public static unsafe partial class Module1
	{
		public static CTracer* BoardGetTracer(CBoard* board)
		{
			return (CTracer*) SimBoard.From(board).Part("tracer", sizeof(CTracer) + sizeof(CInputTestpins), b => new SimTracer(b));
		}

		public static CInputTestpins* TracerGetInputTestpins(CTracer* tracer)
		{
			CInputTestpins* input_testpins = (CInputTestpins*) (tracer + 1);
			input_testpins->handle = tracer->handle;
			return input_testpins;
		}

		/// <summary>
		/// Takes the oldest record out of the receive buffer; false when it is empty.
		/// </summary>
		public static bool TracerReceiveMessage(CTracer* tracer, STracerMessage* message)
		{
			return SimBoard.Sim<SimTracer>(tracer).Receive(out *message);
		}

		/// <summary>
		/// Reads the levels of the input testpins and the time they were read at.
		/// </summary>
		public static bool InputTestpinsGetStatus(CInputTestpins* input_testpins, byte* status, ulong* timestamp)
		{
			SimTracer tracer = SimBoard.Sim<SimTracer>(input_testpins);
			*status = tracer.InputTestpinLevels;
			*timestamp = tracer.NowNs;
			return true;
		}
	}
}
