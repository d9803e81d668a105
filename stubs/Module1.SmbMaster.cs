// Stand-in for the native layer brabevex.I2cApi.Cpp (not in the tree): the SMBus master
// (CSmbMaster). It runs each SMBus/PMBus message as one transfer on the board's simulated bus
// (SimBus): the message's byte layout, the PEC (CRC-8, polynomial 7, over the address bytes and
// all bytes of the transfer) and the block limit of 255 bytes.
using System;
using System.Collections.Generic;

namespace brabevex.I2cApi.Cpp
{
	/// <summary>
	/// Native SMBus master of a board. Words and longer values go on the bus low byte first.
	/// </summary>
	public sealed unsafe class CSmbMaster : IDisposable
	{
		private const int BLOCK_SIZE_MAX = 255;
		private SimBus m_bus;

		public CSmbMaster(CBoard* board)
		{
			m_bus = SimBoard.From(board).Bus;
		}

		public void Dispose()
		{
			m_bus = null;
		}

		public void QuickCommand(ushort address, bool tx_direction)
		{
			// The direction bit alone is the message: an empty write or an empty read.
			if (tx_direction)
				Run(address, new byte[0], -1, false, false);
			else
				Run(address, null, 0, false, false);
		}

		public void SendByte(ushort address, byte data, bool with_pec)
		{
			Run(address, new byte[] { data }, -1, with_pec, false);
		}

		public byte ReceiveByte(ushort address, bool with_pec)
		{
			return Run(address, null, 1, with_pec, false)[0];
		}

		/// <summary>
		/// Write byte/word/32/64: the command byte(s) (PMBus: extension, command), then size bytes of data.
		/// </summary>
		public void WriteCommand(ushort address, byte[] command, ulong data, int size, bool with_pec)
		{
			List<byte> tx = new List<byte>(command);
			for (int i = 0; i < size; i++)
				tx.Add((byte) (data >> (8 * i)));
			Run(address, tx.ToArray(), -1, with_pec, false);
		}

		/// <summary>
		/// Read byte/word/32/64: the command byte(s), a repeated start, then size bytes of data.
		/// </summary>
		public ulong ReadCommand(ushort address, byte[] command, int size, bool with_pec)
		{
			byte[] rx = Run(address, command, size, with_pec, false);
			ulong data = 0;
			for (int i = 0; i < size; i++)
				data |= (ulong) rx[i] << (8 * i);
			return data;
		}

		public ushort ProcessCall(ushort address, byte command, ushort data, bool with_pec)
		{
			return (ushort) ReadCommand(address, new byte[] { command, (byte) data, (byte) (data >> 8) }, 2, with_pec);
		}

		/// <summary>
		/// Command, byte count, data.
		/// </summary>
		public void BlockWrite(ushort address, byte command, byte[] data, bool with_pec)
		{
			Run(address, BlockHead(command, data), -1, with_pec, false);
		}

		/// <summary>
		/// Command, repeated start, then the byte count and that many bytes from the slave.
		/// </summary>
		public byte[] BlockRead(ushort address, byte command, bool with_pec)
		{
			return Run(address, new byte[] { command }, 0, with_pec, true);
		}

		/// <summary>
		/// Block write and block read in one transfer; both blocks together hold at most 255 bytes.
		/// </summary>
		public byte[] BlockWriteRead(ushort address, byte command, byte[] data, bool with_pec)
		{
			byte[] rx = Run(address, BlockHead(command, data), 0, with_pec, true);
			if (data.Length + rx.Length > BLOCK_SIZE_MAX)
				NativeException.Throw(ECppExceptionKind.MASTER_SMB_INVALID_SIZE, string.Format(
					"The SMBus blocks hold {0} bytes together, more than {1}.", data.Length + rx.Length, BLOCK_SIZE_MAX));
			return rx;
		}

		/// <summary>
		/// The device tells the SMBus host its address (bits 7..1 of the first byte) and a word.
		/// </summary>
		public void HostNotify(ushort address, ushort data)
		{
			const ushort SMBUS_HOST = 0x08;
			WriteCommand(SMBUS_HOST, new byte[] { (byte) (address << 1) }, data, 2, false);
		}

		private static byte[] BlockHead(byte command, byte[] data)
		{
			if (data.Length > BLOCK_SIZE_MAX)
				NativeException.Throw(ECppExceptionKind.MASTER_SMB_INVALID_SIZE, string.Format(
					"An SMBus block holds at most {0} bytes, not {1}.", BLOCK_SIZE_MAX, data.Length));
			List<byte> tx = new List<byte>();
			tx.Add(command);
			tx.Add((byte) data.Length);
			tx.AddRange(data);
			return tx.ToArray();
		}

		/// <summary>
		/// One transfer: a write of tx (none if null), then, when rx_count is 0 or more, a read of
		/// rx_count bytes (block: of the count byte and the bytes it gives). With PEC the last
		/// phase ends in a PEC byte, sent or received and checked. Returns the data read.
		/// </summary>
		private byte[] Run(ushort address, byte[] tx, int rx_count, bool with_pec, bool rx_block)
		{
			if (m_bus == null)
				throw new ObjectDisposedException(GetType().FullName);
			List<SimSegment> segments = new List<SimSegment>();
			SimSegment write = null;
			SimSegment read = null;
			if (tx != null)
			{
				write = new SimSegment();
				write.Address = address;
				write.TxData = tx;
				if (with_pec && rx_count < 0)
				{
					write.TxPec = true;
					write.TxData = new byte[tx.Length + 1];
					tx.CopyTo(write.TxData, 0);
					write.TxData[tx.Length] = Crc8(0, (byte) (address << 1), tx, tx.Length);
				}
				segments.Add(write);
			}
			if (rx_count >= 0)
			{
				read = new SimSegment();
				read.Address = address;
				read.Read = true;
				read.RxCount = rx_count + (with_pec ? 1 : 0);
				read.RxPec = with_pec;
				read.RxBlock = rx_block;
				segments.Add(read);
			}
			m_bus.Transfer(segments, true, null);

			foreach (SimSegment segment in segments)
				if (!segment.AddressAck)
					NativeException.Throw(ECppExceptionKind.MASTER_ADDRESS, string.Format(
						"No slave acknowledged the SMBus address 0x{0:X2}.", address));
			if (write != null && write.TxPec && write.BytesTransferred < write.TxData.Length)
				NativeException.Throw(ECppExceptionKind.MASTER_SMB_PEC_FAILED, "The slave refused the PEC byte.");
			if (read == null)
				return null;
			byte[] rx = read.RxData;
			int rx_length = rx.Length;
			if (with_pec)
			{
				rx_length--;
				byte pec = 0;
				if (write != null)
					pec = Crc8(pec, (byte) (address << 1), write.TxData, write.TxData.Length);
				pec = Crc8(pec, (byte) ((address << 1) | 1), rx, rx_length);
				if (pec != rx[rx_length])
					NativeException.Throw(ECppExceptionKind.MASTER_SMB_PEC_FAILED, string.Format(
						"Received PEC 0x{0:X2}, calculated 0x{1:X2}.", rx[rx_length], pec));
			}
			// A block starts with its byte count, which is not part of the data.
			int skip = rx_block ? 1 : 0;
			byte[] data = new byte[rx_length - skip];
			Array.Copy(rx, skip, data, 0, data.Length);
			return data;
		}

		/// <summary>
		/// CRC-8 (polynomial x8 + x2 + x1 + 1) continued from crc over the address byte and the
		/// first count bytes.
		/// </summary>
		private static byte Crc8(byte crc, byte address_byte, byte[] bytes, int count)
		{
			for (int i = -1; i < count; i++)
			{
				crc ^= (i < 0) ? address_byte : bytes[i];
				for (int bit = 0; bit < 8; bit++)
					crc = (byte) (((crc & 0x80) != 0) ? ((crc << 1) ^ 0x07) : (crc << 1));
			}
			return crc;
		}
	}
}
