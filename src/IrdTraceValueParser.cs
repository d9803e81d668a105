/*
 * Turns the register records of one combined message into decoded values with names, units, range
 * checks and SMBus PEC state. Parse gets the message from the register parser and passes register
 * errors through as value errors. For each data record it walks the TX and RX sides and decodes
 * each value of that register once per direction and address. ParseValue gathers the bytes of all
 * source registers of a value, looking back through earlier combined messages only when
 * CompleteValuesUsingPreviousMessages is set, and then formats them by the value's IRD type.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace brabevex.I2cApi.DotNet
{
	/// <summary>
	/// Decodes the values of one combined message: the register records of IrdTraceRegisterParser,
	/// each register's values (IrdDevice.GetValuesByRegister) cut from their source registers. A value
	/// whose other source registers are not in the message is incomplete, unless
	/// CompleteValuesUsingPreviousMessages takes them from the latest earlier messages.
	/// </summary>
	internal sealed class IrdTraceValueParser
	{
		private readonly IrdTraceRegisterParser m_reg_parser;
		/// <summary>
		/// Off by default. When on, each missing source register costs one register parse per
		/// earlier message until a record is found or message 0 has been tried.
		/// </summary>
		private bool m_complete_values;

		public IrdTraceValueParser(ParsedTracerMessageList msgs, IrdMap ird_map, HardwareInfo hwinfo)
		{
			m_reg_parser = new IrdTraceRegisterParser(msgs, ird_map, hwinfo);
			m_complete_values = false;
		}

		public bool CompleteValuesUsingPreviousMessages
		{
			get { return m_complete_values; }
			set { m_complete_values = value; }
		}

		public HardwareInfo GetHardwareInfo()
		{
			return m_reg_parser.GetHardwareInfo();
		}

		public IrdTraceValueDataContainer Parse(int combined_msg_index)
		{
			IrdTraceRegisterDataContainer regs = m_reg_parser.Parse(combined_msg_index);

			IrdTraceValueDataContainer result = new IrdTraceValueDataContainer();
			result.CombinedMsgIndex = combined_msg_index;
			result.StartTimestamp = regs.StartTimestamp;
			result.StopTimestamp = regs.StopTimestamp;
			result.ParsedRawMsgs = regs.ParsedMsgs;
			result.ParsedRegisters = regs.ParsedRegisters.ToArray();

			List<IrdTraceValueDataBase> values = new List<IrdTraceValueDataBase>();
			// Keys combine direction, address and value id. A value whose sources span several
			// registers in the message is listed by each of those records, but it is decoded only
			// once per direction.
			List<string> done = new List<string>();

			foreach (IrdTraceRegisterDataBase reg in regs.ParsedRegisters)
			{
				IrdTraceRegisterError error = reg as IrdTraceRegisterError;
				if (error != null)
				{
					values.Add(new IrdTraceValueError(error.ErrorReason, error.Address, error.AddressComplete));
					continue;
				}

				IrdTraceRegisterData record = reg as IrdTraceRegisterData;
				IrdDevice ird_device = m_reg_parser.GetIrdMap().GetIrdDevice(record.Address);
				foreach (IrdTraceValueData.Direction direction in new IrdTraceValueData.Direction[] { IrdTraceValueData.Direction.DIRECTION_TX, IrdTraceValueData.Direction.DIRECTION_RX })
				{
					// A record without data for this side yields no values for it; for example, a
					// plain write has no RX data.
					if (GetData(record, direction) == null)
					{
						continue;
					}

					foreach (IrdDevice.Value value in ird_device.GetValuesByRegister(record.RegIrd.Id))
					{
						// The TX side skips read-only values and the RX side skips write-only
						// values.
						IrdDevice.Value.Direction skipped = (direction == IrdTraceValueData.Direction.DIRECTION_TX) ? IrdDevice.Value.Direction.READ_ONLY : IrdDevice.Value.Direction.WRITE_ONLY;
						string key = direction + " " + record.Address + " " + value.Id;
						if (value.DirectionOfValue == skipped || done.Contains(key))
						{
							continue;
						}
						done.Add(key);
						values.Add(ParseValue(regs, combined_msg_index, record, direction, value, ird_device));
					}
				}
			}

			result.ParsedValues = values.ToArray();
			return result;
		}

		/// <summary>
		/// The data a record holds for one direction: a process call (TX/RX) writes Data and reads
		/// Data2nd; null when the record has none for it.
		/// </summary>
		private static byte[] GetData(IrdTraceRegisterData record, IrdTraceValueData.Direction direction)
		{
			if (record.TransferDirection == IrdTraceRegisterData.Direction.DIRECTION_TX_RX)
			{
				return (direction == IrdTraceValueData.Direction.DIRECTION_TX) ? record.Data : record.Data2nd;
			}
			// A non-process-call record gives Data only to its own direction, so an RX record
			// returns null when asked for TX.
			bool is_tx = (record.TransferDirection == IrdTraceRegisterData.Direction.DIRECTION_TX);
			return (is_tx == (direction == IrdTraceValueData.Direction.DIRECTION_TX)) ? record.Data : null;
		}

		/// <summary>
		/// The latest record of the register at the device's address in a message, or null.
		/// </summary>
		private static IrdTraceRegisterData FindRecord(IrdTraceRegisterDataContainer regs, I2cAddress address, IrdDevice.Register register, IrdTraceValueData.Direction direction)
		{
			// Searching from the end means the latest record of a register wins when the message
			// holds several.
			for (int i = regs.ParsedRegisters.Count - 1; i >= 0; i--)
			{
				IrdTraceRegisterData record = regs.ParsedRegisters[i] as IrdTraceRegisterData;
				if (record != null && record.RegIrd == register && record.Address == address && GetData(record, direction) != null)
				{
					return record;
				}
			}
			return null;
		}

		private IrdTraceValueDataBase ParseValue(IrdTraceRegisterDataContainer regs, int combined_msg_index, IrdTraceRegisterData record, IrdTraceValueData.Direction direction, IrdDevice.Value value, IrdDevice ird_device)
		{
			IrdTraceValueData result = new IrdTraceValueData();
			result.Address = record.Address;
			result.AddressComplete = record.AddressComplete;
			result.TransferDirection = direction;
			result.Id = value.Id;
			result.Name = value.Name;
			result.Unit = value.Unit;

			Dictionary<IrdDevice.Register, byte[]> reg_data = new Dictionary<IrdDevice.Register, byte[]>();
			bool pec_ok = false;
			foreach (IrdDevice.Value.Source source in value.Sources)
			{
				IrdDevice.Register register = ird_device.Registers[source.Reg];
				IrdTraceRegisterData source_record = FindRecord(regs, record.Address, register, direction);
				// Walks back from the previous message towards index 0 and stops at the first
				// match; each step parses message i again.
				for (int i = combined_msg_index - 1; source_record == null && m_complete_values && i >= 0; i--)
				{
					source_record = FindRecord(m_reg_parser.Parse(i), record.Address, register, direction);
				}

				byte[] data = (source_record == null) ? null : GetData(source_record, direction);
				// The bytes must reach StartByte, and also StopByte unless StopByte is
				// uint.MaxValue, which is left open and clamped below. For example, 2 bytes with
				// StopByte 2 count as incomplete. One missing source discards the whole value.
				if (data == null || data.Length <= source.StartByte || (source.StopByte < uint.MaxValue && data.Length <= source.StopByte))
				{
					return new IrdTraceValueError(IrdTraceValueError.Error.ERROR_VALUE_INCOMPLETE, record.Address, record.AddressComplete);
				}
				reg_data[register] = data;

				// Any failed source marks the value PEC_ERROR. PEC_OK is set below only if no
				// source failed, at least one reported OK, and the state is still PEC_NA.
				if (source_record.SmBusPec == IrdTraceRegisterData.Pec.PEC_NACK || source_record.SmBusPec == IrdTraceRegisterData.Pec.PEC_CHECKSUM_ERROR)
				{
					result.SmBusPec = IrdTraceValueData.Pec.PEC_ERROR;
				}
				pec_ok |= (source_record.SmBusPec == IrdTraceRegisterData.Pec.PEC_OK);

				IrdTraceValueData.Register reg_info = new IrdTraceValueData.Register();
				reg_info.SubAddress = String.Format("0x{0:X2}", source_record.Reg);
				reg_info.Name = register.Name;
				// Bits is "stop:start" in bit numbers across the register bytes, with an open
				// StopByte clamped to the last received byte. For example, StartByte 0, StartBit
				// 3, StopByte 1 and StopBit 4 give "12:3".
				long stop = Math.Min(source.StopByte, data.Length - 1L) * 8 + source.StopBit;
				reg_info.Bits = String.Format("{0}:{1}", stop, source.StartByte * 8 + source.StartBit);
				result.Registers.Add(reg_info);
			}
			if (pec_ok && result.SmBusPec == IrdTraceValueData.Pec.PEC_NA)
			{
				result.SmBusPec = IrdTraceValueData.Pec.PEC_OK;
			}

			IrdDevice.Type type;
			// An unknown type name leaves type null, which matches none of the checks below and
			// falls to ParseInt, so only the plain number is shown.
			ird_device.Types.TryGetValue(value.TypeName, out type);
			if (type is IrdDevice.TypeString)
			{
				IrdDevice.TypeString type_string = (IrdDevice.TypeString)type;
				string text = IrdMasterValueDataParser.ParseString(reg_data, value, ird_device);
				IrdDevice.Type allowed;
				ird_device.Types.TryGetValue(type_string.AllowedAscii, out allowed);
				result.ValueRaw = text;
				result.ValueString = text;
				// The string is out of range if it is longer than MaxLength or if any character is
				// rejected by its allowed-ASCII type, when that type is a TypeAscii.
				result.ValueOutOfRange = text.Length > type_string.MaxLength;
				foreach (char c in text)
				{
					result.ValueOutOfRange |= (allowed is IrdDevice.TypeAscii) && !((IrdDevice.TypeAscii)allowed).IsValid(c);
				}
			}
			else if (type is IrdDevice.TypeArray)
			{
				byte[] array = IrdMasterValueDataParser.ParseArray(reg_data, value, ird_device);
				result.ValueRaw = array;
				// The bytes are shown as hex separated by spaces, so { 0x01, 0xAB } gives "01 AB".
				result.ValueString = BitConverter.ToString(array).Replace('-', ' ');
			}
			else if (type is IrdDevice.TypeAscii)
			{
				// The cast keeps only the low 16 bits of the parsed value.
				char c = (char)IrdMasterValueDataParser.ParseUInt32(reg_data, value, ird_device);
				result.ValueRaw = c;
				result.ValueString = c.ToString();
				result.ValueOutOfRange = !((IrdDevice.TypeAscii)type).IsValid(c);
			}
			else
			{
				ParseInt(IrdMasterValueDataParser.ParseUInt32(reg_data, value, ird_device), value, type as IrdDevice.TypeInt, result);
			}

			// The unit is appended after a space only when there is one.
			result.ValueComplete = String.IsNullOrEmpty(result.Unit) ? result.ValueString : result.ValueString + " " + result.Unit;
			return result;
		}

		/// <summary>
		/// An integer shows its value name (IrdReader gives a formula's results as value names), else
		/// the raw value divided by the type's divider; it is out of range outside the type's range.
		/// </summary>
		private static void ParseInt(uint raw, IrdDevice.Value value, IrdDevice.TypeInt type_int, IrdTraceValueData result)
		{
			// A value is treated as signed if either the value or its type says so, and the raw
			// bits are read as two's complement: 0xFFFFFFFE becomes -2. The range and name checks
			// below follow only the type's flag.
			bool signed = value.SignedValue || (type_int != null && type_int.SignedValue);
			result.ValueRaw = signed ? (object)(int)raw : (object)raw;
			double number = signed ? (int)raw : (double)raw;
			result.ValueString = number.ToString(CultureInfo.CurrentCulture);
			if (type_int == null)
			{
				return;
			}

			string name;
			if (type_int.SignedValue)
			{
				result.ValueOutOfRange = (int)raw < type_int.StartRangeS || (int)raw > type_int.StopRangeS;
				name = type_int.GetValueName((int)raw);
			}
			else
			{
				result.ValueOutOfRange = raw < type_int.StartRangeU || raw > type_int.StopRangeU;
				name = type_int.GetValueName(raw);
			}

			// GetValueName returns an empty string when the value has no name.
			if (name != "")
			{
				result.ValueString = name;
				return;
			}

			// The number is divided as a double, so raw 250 with divider 10 gives "25" in the
			// current culture.
			result.ValueString = (number / type_int.Divider).ToString(CultureInfo.CurrentCulture);
		}
	}
}
