using System;
using System.Collections.Generic;

namespace brabevex.I2cApi.DotNet
{
	/// <summary>
	/// Parses the raw records of a TracerMessageList into one ParsedTraceData per start
	/// condition: the records from one start reference up to the next.
	/// </summary>
	internal sealed class TracerDataParser
	{
		private TracerMessageList m_msgs;

		public TracerDataParser(TracerMessageList msgs)
		{
			m_msgs = msgs;
		}

		/// <summary>
		/// Parses the message that begins at StartReferences[index]. Records after its stop
		/// condition make it a ParsedTraceDataError (I2C_PROTOCOL_ERROR).
		/// </summary>
		public ParsedTraceDataBase Parse(int index)
		{
			TracerStartReferencesList start_references = m_msgs.StartReferences;
			long first = start_references[index];
			long last = index + 1 < start_references.Count ? start_references[index + 1] - 1 : m_msgs.LastElementIndex;
			ParsedTraceData result = new ParsedTraceData();
			TracerMessage msg = m_msgs.GetElement(first);
			result.StartTimestamp = msg.Timestamp;
			result.StopTimestamp = m_msgs.GetElement(last).Timestamp;
			// A front moved by RemoveFront may begin behind the start condition.
			result.StartCond = msg.Type == TracerMessageType.START || msg.Type == TracerMessageType.REPEATED_START;

			List<byte> bytes = new List<byte>();
			List<TracerMessageDataConfirmation> confirmations = new List<TracerMessageDataConfirmation>();
			ulong last_byte_ts = 0;
			result.MinTimestampDiff = ulong.MaxValue;
			for (long i = result.StartCond ? first + 1 : first; i <= last; i++)
			{
				msg = m_msgs.GetElement(i);
				if (result.StopCond)
				{
					ParsedTraceDataError error = new ParsedTraceDataError();
					error.Error = ParsedTraceDataError.ErrorType.I2C_PROTOCOL_ERROR;
					error.StartTimestamp = result.StartTimestamp;
					error.StopTimestamp = result.StopTimestamp;
					return error;
				}
				if (msg.Type == TracerMessageType.STOP)
				{
					result.StopCond = true;
					continue;
				}
				if (bytes.Count > 0)
				{
					result.MinTimestampDiff = Math.Min(result.MinTimestampDiff, msg.Timestamp - last_byte_ts);
					result.MaxTimestampDiff = Math.Max(result.MaxTimestampDiff, msg.Timestamp - last_byte_ts);
				}
				last_byte_ts = msg.Timestamp;
				bytes.Add(msg.Data);
				confirmations.Add(msg.Confirmation);
			}
			if (bytes.Count < 2)
				result.MinTimestampDiff = 0;

			int address_bytes = ParseAddress(index, result, bytes, confirmations);
			result.Speed = IsHighSpeed(index) ? ParsedTraceData.BusSpeed.HIGH_SPEED : ParsedTraceData.BusSpeed.FULL_SPEED;
			result.FirstDataByteIndex = address_bytes;
			result.Data = bytes.GetRange(address_bytes, bytes.Count - address_bytes).ToArray();
			// The NACK of the last byte read is how a master ends a read, so it is no NACK position.
			List<int> nack_pos = new List<int>();
			for (int i = 0; i < result.Data.Length; i++)
			{
				bool last_rx = result.Direction == ParsedTraceData.DataDirection.DIRECTION_RX && i == result.Data.Length - 1;
				if (confirmations[i + address_bytes] == TracerMessageDataConfirmation.DATA_CONFIRMATION_NACK && !last_rx)
					nack_pos.Add(i);
			}
			result.NackPos = nack_pos.ToArray();
			return result;
		}

		/// <summary>
		/// Sets address, its status and completeness, and direction; returns the number of address
		/// bytes. A master code (00001xxx) is no address.
		/// </summary>
		private int ParseAddress(int index, ParsedTraceData result, List<byte> bytes, List<TracerMessageDataConfirmation> confirmations)
		{
			result.Address = new I2cAddress(0, false);
			result.AddressStatus = ParsedTraceData.I2cAddressStatus.I2C_ADDRESS_NOT_AVAILABLE;
			result.AddressComplete = ParsedTraceData.I2cAddressComplete.I2C_ADDRESS_MISSING;
			result.Direction = ParsedTraceData.DataDirection.DIRECTION_UNKNOWN;
			if (!result.StartCond || bytes.Count == 0 || (bytes[0] & 0xF8) == 0x08)
				return 0;

			int address_bytes = 1;
			result.Direction = (bytes[0] & 1) != 0 ? ParsedTraceData.DataDirection.DIRECTION_RX : ParsedTraceData.DataDirection.DIRECTION_TX;
			result.AddressComplete = ParsedTraceData.I2cAddressComplete.I2C_ADDRESS_COMPLETE;
			if ((bytes[0] & 0xF8) != 0xF0)
			{
				result.Address = new I2cAddress((ushort) (bytes[0] >> 1), false);
			}
			else if (result.Direction == ParsedTraceData.DataDirection.DIRECTION_TX && bytes.Count > 1)
			{
				// 10 bit address: 11110xx plus its low byte.
				result.Address = new I2cAddress((ushort) (((bytes[0] & 0x06) << 7) | bytes[1]), true);
				address_bytes = 2;
			}
			else
			{
				// A 10 bit read names only the high bits; the low byte comes from the write to the
				// same high bits right before its repeated start.
				result.Address = new I2cAddress((ushort) ((bytes[0] & 0x06) << 7), true);
				result.AddressComplete = ParsedTraceData.I2cAddressComplete.I2C_ADDRESS_MISSING_10BIT_LSB;
				ParsedTraceData previous = index > 0 && m_msgs.GetElement(m_msgs.StartReferences[index]).Type == TracerMessageType.REPEATED_START
					? Parse(index - 1) as ParsedTraceData : null;
				if (previous != null && previous.AddressComplete == ParsedTraceData.I2cAddressComplete.I2C_ADDRESS_COMPLETE &&
					previous.Address.IsTenBitAddress && (previous.Address.Address & 0x300) == result.Address.Address)
				{
					result.Address = previous.Address;
					result.AddressComplete = ParsedTraceData.I2cAddressComplete.I2C_ADDRESS_COMPLETE;
				}
			}

			result.AddressStatus = ParsedTraceData.I2cAddressStatus.I2C_ADDRESS_OK;
			for (int i = 0; i < address_bytes; i++)
			{
				if (confirmations[i] == TracerMessageDataConfirmation.DATA_CONFIRMATION_NACK)
					result.AddressStatus = ParsedTraceData.I2cAddressStatus.I2C_ADDRESS_NACK;
				else if (confirmations[i] == TracerMessageDataConfirmation.DATA_CONFIRMATION_NONE)
					result.AddressStatus = ParsedTraceData.I2cAddressStatus.I2C_ADDRESS_NO_CONFIRMATION;
			}
			return address_bytes;
		}

		/// <summary>
		/// A message is high speed when an earlier message of its complete message (after the
		/// same start condition) sent a master code.
		/// </summary>
		private bool IsHighSpeed(int index)
		{
			TracerStartReferencesList start_references = m_msgs.StartReferences;
			for (int i = index; i > 0; i--)
			{
				TracerMessage start = m_msgs.GetElement(start_references[i]);
				if (start.Type != TracerMessageType.REPEATED_START)
					return false;
				long first = start_references[i - 1];
				if (first + 1 < start_references[i])
				{
					TracerMessage msg = m_msgs.GetElement(first + 1);
					if (msg.Type == TracerMessageType.DATA && (msg.Data & 0xF8) == 0x08)
						return true;
				}
			}
			return false;
		}
	}
}
