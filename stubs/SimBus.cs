// Stand-in for the board's I2C bus and the slave on it (hardware, not in the tree): one
// simulated bus with a 256-byte memory slave, a simulated clock, and the events every transfer
// puts on the bus, which the tracer and the ADC stand-ins record.
namespace brabevex.I2cApi.Cpp
{
	using System;
	using System.Collections.Generic;

	/// <summary>
	/// Kinds of bus conditions a transfer puts on the simulated bus.
	/// </summary>
	public enum SimBusEventKind
	{
		START,
		REPEATED_START,
		BYTE,
		STOP
	}

	/// <summary>
	/// One bus condition or byte (with its acknowledge bit) at a time of the simulated clock: a
	/// condition when it begins, a byte when its acknowledge bit ends (it has been received).
	/// </summary>
	public struct SimBusEvent
	{
		public SimBusEventKind Kind;
		public ulong TimeNs;
		public byte Value;
		public bool Ack;
		public bool IsAddress;
	}

	/// <summary>
	/// One segment of a transfer: the addressed slave, the direction and the data; the results
	/// are written back by SimBus.Transfer.
	/// </summary>
	public class SimSegment
	{
		public ushort Address;
		public bool TenBit;
		public bool Read;
		public byte[] TxData;
		public int RxCount;
		public bool TxPec;
		public bool RxPec;
		/// <summary>
		/// SMBus block read: the first byte read is the count N, then N bytes (and the PEC with
		/// RxPec) follow; RxCount is not used.
		/// </summary>
		public bool RxBlock;
		public bool AddressAck;
		public int BytesTransferred;
		public byte[] RxData;
	}

	/// <summary>
	/// Everything one transfer put on the bus.
	/// </summary>
	public sealed class SimTransfer
	{
		public List<SimBusEvent> Events = new List<SimBusEvent>();
		public ulong StartNs, StopNs;
		public uint BitrateHz;
		public bool Aborted;
	}

	/// <summary>
	/// The one simulated I2C bus of the board.
	/// </summary>
	public sealed class SimBus
	{
		/// <summary>
		/// 7 bit address of the memory slave; every other address is NACKed.
		/// </summary>
		public const ushort MEMORY_SLAVE_ADDRESS = 0x50;

		public byte[] Memory = new byte[256];
		public ulong NowNs;
		public uint BitrateHz = 100000;

		/// <summary>
		/// Raised after every transfer.
		/// </summary>
		public event Action<SimTransfer> Transferred;

		private byte m_pointer;
		private byte m_pec;
		private SimTransfer m_transfer;
		/// <summary>
		/// A START is on the bus and no STOP since: a transfer after one without STOP begins with a
		/// REPEATED START.
		/// </summary>
		private bool m_busy;
		/// <summary>
		/// The memory slave: addressed by the last address byte, for reading when its R/W bit is
		/// set; the first byte written to it sets its pointer.
		/// </summary>
		private bool m_addressed, m_read, m_pointer_next;

		/// <summary>
		/// Runs one transfer (START, the segments with a REPEATED START between them, STOP when
		/// stop is set). A NACK, or progress(current_data_bytes, max_data_bytes) returning false,
		/// ends it with a STOP.
		/// </summary>
		public SimTransfer Transfer(List<SimSegment> segments, bool stop, Func<uint, uint, bool> progress)
		{
			lock (this)
			{
				Begin();
				uint max_bytes = 0;
				uint current_bytes = 0;
				foreach (SimSegment segment in segments)
				{
					if (!segment.RxBlock)
						max_bytes += (uint) (segment.Read ? segment.RxCount : segment.TxData.Length);
				}
				bool ended = false;
				for (int i = 0; i < segments.Count && !ended; i++)
				{
					SimSegment segment = segments[i];
					Condition(i == 0 ? SimBusEventKind.START : SimBusEventKind.REPEATED_START);
					// A 10 bit address starts with 11110xx; no 10 bit slave is on the bus.
					byte address_byte = segment.TenBit
						? (byte) (0xF0 | ((segment.Address >> 7) & 0x06) | (segment.Read ? 1 : 0))
						: (byte) ((segment.Address << 1) | (segment.Read ? 1 : 0));
					segment.AddressAck = SlaveTakes(address_byte, true);
					segment.BytesTransferred = 0;
					segment.RxData = new byte[0];
					Byte(address_byte, segment.AddressAck, true);
					if (!segment.AddressAck)
					{
						ended = true;
						continue;
					}
					int count = segment.Read ? segment.RxCount : segment.TxData.Length;
					if (segment.Read && segment.RxBlock)
					{
						// The slave sends the byte at its pointer as the block count.
						count = 1 + Memory[m_pointer] + (segment.RxPec ? 1 : 0);
						max_bytes += (uint) count;
					}
					List<byte> rx_data = new List<byte>();
					for (int n = 0; n < count && !ended; n++)
					{
						bool last = n == count - 1;
						bool ack;
						byte value;
						if (segment.Read)
						{
							value = segment.RxPec && last ? m_pec : SlaveSends();
							rx_data.Add(value);
							ack = !last;
						}
						else
						{
							value = segment.TxData[n];
							ack = segment.TxPec && last ? value == m_pec : SlaveTakes(value, false);
						}
						Byte(value, ack, false);
						segment.BytesTransferred++;
						current_bytes++;
						if (!ack && !segment.Read)
							ended = true;
						if (progress != null && !progress(current_bytes, max_bytes))
							ended = m_transfer.Aborted = true;
					}
					segment.RxData = rx_data.ToArray();
				}
				if (stop || ended)
					Condition(SimBusEventKind.STOP);
				return End();
			}
		}

		/// <summary>
		/// Runs one transfer that drive puts on the bus itself (the negative tester): through
		/// Record, SlaveTakes and SlaveSends, and NowNs set to the time it ends.
		/// </summary>
		public SimTransfer Transfer(Action drive)
		{
			lock (this)
			{
				Begin();
				drive();
				return End();
			}
		}

		private void Begin()
		{
			m_transfer = new SimTransfer();
			m_transfer.StartNs = NowNs;
			m_transfer.BitrateHz = BitrateHz;
			m_pec = 0;
		}

		private SimTransfer End()
		{
			m_transfer.StopNs = NowNs;
			SimTransfer transfer = m_transfer;
			Action<SimTransfer> handler = Transferred;
			if (handler != null)
				handler(transfer);
			return transfer;
		}

		/// <summary>
		/// The memory slave takes a byte the master sent (its address byte after a START, when
		/// is_address is set) and answers with its ACK: true when it is addressed.
		/// </summary>
		public bool SlaveTakes(byte value, bool is_address)
		{
			if (is_address)
			{
				// A 10 bit address byte (11110xx) never matches: no 10 bit slave is on the bus.
				m_addressed = (value >> 1) == MEMORY_SLAVE_ADDRESS;
				m_read = (value & 1) != 0;
				m_pointer_next = true;
			}
			else if (m_addressed && !m_read && m_pointer_next)
			{
				m_pointer = value;
				m_pointer_next = false;
			}
			else if (m_addressed && !m_read)
			{
				Memory[m_pointer++] = value;
			}
			return m_addressed;
		}

		/// <summary>
		/// True when the memory slave is addressed for reading: it sends the bytes at its pointer.
		/// </summary>
		public bool SlaveTransmits
		{
			get { return m_addressed && m_read; }
		}

		public byte SlaveSends()
		{
			return Memory[m_pointer++];
		}

		private ulong BitNs
		{
			get { return 1000000000UL / BitrateHz; }
		}

		private void Condition(SimBusEventKind kind)
		{
			Record(kind, 0, false, false, NowNs);
			NowNs += BitNs;
		}

		private void Byte(byte value, bool ack, bool is_address)
		{
			NowNs += 9 * BitNs;
			Record(SimBusEventKind.BYTE, value, ack, is_address, NowNs);
			// SMBus PEC: CRC-8, polynomial x^8 + x^2 + x + 1, over every byte of the transfer.
			m_pec ^= value;
			for (int bit = 0; bit < 8; bit++)
				m_pec = (byte) ((m_pec & 0x80) != 0 ? (m_pec << 1) ^ 0x07 : m_pec << 1);
		}

		/// <summary>
		/// Records a condition, or a byte with its ACK bit, at its time. A START on a busy bus is a
		/// REPEATED START.
		/// </summary>
		public void Record(SimBusEventKind kind, byte value, bool ack, bool is_address, ulong time_ns)
		{
			if (kind == SimBusEventKind.START && m_busy)
				kind = SimBusEventKind.REPEATED_START;
			if (kind != SimBusEventKind.BYTE)
				m_busy = kind != SimBusEventKind.STOP;
			SimBusEvent bus_event = new SimBusEvent();
			bus_event.Kind = kind;
			bus_event.TimeNs = time_ns;
			bus_event.Value = value;
			bus_event.Ack = ack;
			bus_event.IsAddress = is_address;
			m_transfer.Events.Add(bus_event);
		}
	}
}
