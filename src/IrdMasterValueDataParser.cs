using System;
using System.Collections.Generic;
using System.Text;

namespace brabevex.I2cApi.DotNet
{
	/// <summary>
	/// Cuts a value out of the data of its source registers as the IRD model defines it. Each source
	/// gives the bits from StartBit of StartByte to StopBit of StopByte of its register's data (byte 0
	/// holds the lowest bits, a StopByte past the data means its last byte); the sources are joined
	/// from the lowest bits up. An integer is then BCD decoded or sign extended and shifted by the
	/// value's Offset; strings and arrays are cut into elements of ElementWidth bits.
	/// </summary>
	internal static class IrdMasterValueDataParser
	{
		/// <summary>
		/// The value as a 32-bit pattern; a signed value comes back sign extended (cast it to int).
		/// </summary>
		public static uint ParseUInt32(Dictionary<IrdDevice.Register, byte[]> reg_data, IrdDevice.Value value, IrdDevice ird_device)
		{
			List<bool> bits = GetBits(reg_data, value, ird_device);
			uint result = 0;
			for (int i = Math.Min(bits.Count, 32) - 1; i >= 0; i--)
			{
				result = (result << 1) | (bits[i] ? 1u : 0u);
			}

			if (value.Bcd)
			{
				uint bcd = result;
				result = 0;
				for (uint factor = 1; bcd != 0; bcd >>= 4, factor *= 10)
				{
					result += (bcd & 0xF) * factor;
				}
			}
			else if (IsSigned(value, ird_device) && bits.Count > 0 && bits.Count < 32 && bits[bits.Count - 1])
			{
				result |= uint.MaxValue << bits.Count;
			}

			if (value.Offset >= 0)
			{
				return result << value.Offset;
			}
			return IsSigned(value, ird_device) ? (uint)((int)result >> -value.Offset) : result >> -value.Offset;
		}

		/// <summary>
		/// One character per element; the string ends at the first zero element.
		/// </summary>
		public static string ParseString(Dictionary<IrdDevice.Register, byte[]> reg_data, IrdDevice.Value value, IrdDevice ird_device)
		{
			StringBuilder result = new StringBuilder();
			foreach (byte element in ParseArray(reg_data, value, ird_device))
			{
				if (element == 0)
				{
					break;
				}
				result.Append((char)element);
			}
			return result.ToString();
		}

		/// <summary>
		/// One byte per element of ElementWidth bits; a last element with fewer bits is dropped.
		/// </summary>
		public static byte[] ParseArray(Dictionary<IrdDevice.Register, byte[]> reg_data, IrdDevice.Value value, IrdDevice ird_device)
		{
			List<bool> bits = GetBits(reg_data, value, ird_device);
			int width = value.ElementWidth;
			byte[] result = new byte[width == 0 ? 0 : bits.Count / width];
			for (int i = 0; i < result.Length; i++)
			{
				for (int bit = width - 1; bit >= 0; bit--)
				{
					result[i] = (byte)((result[i] << 1) | (bits[i * width + bit] ? 1 : 0));
				}
			}
			return result;
		}

		private static bool IsSigned(IrdDevice.Value value, IrdDevice ird_device)
		{
			IrdDevice.Type type;
			ird_device.Types.TryGetValue(value.TypeName, out type);
			IrdDevice.TypeInt type_int = type as IrdDevice.TypeInt;
			return value.SignedValue || (type_int != null && type_int.SignedValue);
		}

		/// <summary>
		/// All bits of the value's sources, lowest first.
		/// </summary>
		private static List<bool> GetBits(Dictionary<IrdDevice.Register, byte[]> reg_data, IrdDevice.Value value, IrdDevice ird_device)
		{
			List<bool> bits = new List<bool>();
			foreach (IrdDevice.Value.Source source in value.Sources)
			{
				byte[] data = reg_data[ird_device.Registers[source.Reg]];
				long stop = Math.Min(source.StopByte, data.Length - 1L) * 8 + source.StopBit;
				for (long bit = source.StartByte * 8L + source.StartBit; bit <= stop; bit++)
				{
					bits.Add(((data[bit / 8] >> (int)(bit % 8)) & 1) != 0);
				}
			}
			return bits;
		}

		/// <summary>
		/// The inverse of ParseUInt32: puts data into the bits of the value's sources (Offset and BCD
		/// undone; bits past the value's width are dropped).
		/// </summary>
		public static void ComposeUInt32(Dictionary<IrdDevice.Register, byte[]> reg_data, IrdDevice.Value value, IrdDevice ird_device, uint data)
		{
			if (value.Offset >= 0)
			{
				data = IsSigned(value, ird_device) ? (uint)((int)data >> value.Offset) : data >> value.Offset;
			}
			else
			{
				data <<= -value.Offset;
			}

			if (value.Bcd)
			{
				uint bcd = 0;
				for (int shift = 0; data != 0 && shift < 32; data /= 10, shift += 4)
				{
					bcd |= (data % 10) << shift;
				}
				data = bcd;
			}

			List<bool> bits = new List<bool>();
			for (int i = 0; i < 32; i++)
			{
				bits.Add(((data >> i) & 1) != 0);
			}
			SetBits(reg_data, value, ird_device, bits);
		}

		/// <summary>
		/// The inverse of ParseString: one character per element, the elements left over stay zero.
		/// </summary>
		public static void ComposeString(Dictionary<IrdDevice.Register, byte[]> reg_data, IrdDevice.Value value, IrdDevice ird_device, string data)
		{
			List<byte> elements = new List<byte>();
			foreach (char c in data)
			{
				elements.Add((byte)c);
			}
			ComposeArray(reg_data, value, ird_device, elements);
		}

		/// <summary>
		/// The inverse of ParseArray: ElementWidth bits per element, the elements left over stay zero.
		/// </summary>
		public static void ComposeArray(Dictionary<IrdDevice.Register, byte[]> reg_data, IrdDevice.Value value, IrdDevice ird_device, IList<byte> data)
		{
			List<bool> bits = new List<bool>();
			foreach (byte element in data)
			{
				for (int bit = 0; bit < value.ElementWidth; bit++)
				{
					bits.Add(((element >> bit) & 1) != 0);
				}
			}
			SetBits(reg_data, value, ird_device, bits);
		}

		/// <summary>
		/// Writes bits, lowest first, into the bits of the value's sources that GetBits reads; the
		/// source bits past the given ones are cleared.
		/// </summary>
		private static void SetBits(Dictionary<IrdDevice.Register, byte[]> reg_data, IrdDevice.Value value, IrdDevice ird_device, List<bool> bits)
		{
			int index = 0;
			foreach (IrdDevice.Value.Source source in value.Sources)
			{
				byte[] data = reg_data[ird_device.Registers[source.Reg]];
				long stop = Math.Min(source.StopByte, data.Length - 1L) * 8 + source.StopBit;
				for (long bit = source.StartByte * 8L + source.StartBit; bit <= stop; bit++, index++)
				{
					byte mask = (byte)(1 << (int)(bit % 8));
					data[bit / 8] = (index < bits.Count && bits[index]) ? (byte)(data[bit / 8] | mask) : (byte)(data[bit / 8] & ~mask);
				}
			}
		}
	}
}
