/*
 * Checks the IRD device-description code against a fixture file copied beside the test assembly.
 * The reader turns the fixture into an IrdDevice, the writer saves it plain or with a key, and a
 * re-read must compare equal. Corrupted copies are built by string replacement and must fail with
 * specific messages. WriteTemp records every temp file in a shared static list, which the tests
 * clear in their finally blocks. The remaining tests cover MathExpression on its own and IrdMap,
 * which resolves a bare file name through its directories and raises a change event.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using brabevex.I2cApi.DotNet;
using Xunit;

namespace brabevex.I2cApi.DotNet.Tests
{
	public class IrdTests
	{
		/// <summary>The test IRD file: a 256 byte memory slave at 0x50 (7 bit) with a register map.</summary>
		public static readonly string TestIrd = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", "test.ird");

		/// <summary>
		/// The same 24 bytes go to IrdWriter.Write and to IrdReader.CryptKey; the encrypted round
		/// trip only needs both sides to use equal keys.
		/// </summary>
		static readonly byte[] Key = new byte[24] { 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15, 16, 17, 18, 19, 20, 21, 22, 23, 24 };

		/// <summary>
		/// Shared by the tests of this class and never cleared, so later finally blocks delete
		/// paths again; File.Delete does not throw for a file that no longer exists.
		/// </summary>
		static readonly List<string> TempFiles = new List<string>();

		static string WriteTemp(string text)
		{
			// GetTempFileName already creates an empty file. The path is recorded before writing,
			// so a failed write still leaves it in the cleanup list.
			string path = Path.GetTempFileName();
			TempFiles.Add(path);
			File.WriteAllText(path, text);
			return path;
		}

		[Fact]
		public void ReadFindWriteAndReadAgain()
		{
			IrdDevice device = new IrdReader().Read(TestIrd);
			Assert.Equal("TM256", device.Name);
			Assert.Equal(new I2cAddress(0x50, false), device.I2cAddresses[0]);
			Assert.Equal("reg_temp", device.GetRegisterBySubAddrRead(0x01).Id);
			// Read and write lookups by sub address are separate: 0x02 has no writable register,
			// while 0x04 resolves to reg_counter for writing.
			Assert.Null(device.GetRegisterBySubAddrWrite(0x02));
			Assert.Equal("reg_counter", device.GetRegisterBySubAddrWrite(0x04).Id);
			Assert.Equal("Active", ((IrdDevice.TypeInt)device.Types["t_mode"]).GetValueName(2u));
			IrdDevice.TypeInt temp = (IrdDevice.TypeInt)device.Types["t_temp"];
			// t_temp carries one name per raw byte value, which gives 256 entries. Raw 1 through
			// the fixture formula x / 2 - 40 gives 1 / 2 - 40 = -39.5, formatted with "f1" so the
			// decimal separator follows the current culture.
			Assert.Equal(256, temp.ValueNames.Count);
			Assert.Equal((-39.5).ToString("f1"), temp.GetValueName(1u));
			Assert.Equal("Device name", device.GetValuesByRegister("reg_name")[0].Name);

			string plain = Path.GetTempFileName();
			string crypted = Path.GetTempFileName();
			try
			{
				// A null key writes the plain form. Equality then covers the whole device, not
				// just the fields checked above.
				new IrdWriter().Write(plain, null, device);
				Assert.Equal(device, new IrdReader().Read(plain));

				new IrdWriter().Write(crypted, Key, device);
				Assert.Equal("IRD_V2", System.Text.Encoding.ASCII.GetString(File.ReadAllBytes(crypted), 0, 6));
				IrdReader reader = new IrdReader();
				reader.CryptKey = Key;
				Assert.Equal(device, reader.Read(crypted));
				// A reader with no CryptKey must refuse the encrypted file rather than return
				// garbage, and its message names the missing decryption key.
				Assert.Contains("decryption key", Assert.Throws<ExceptionIrdReader>(() => new IrdReader().Read(crypted)).Message);

				// A register without a sub address is written first, the others by sub address.
				List<IrdDevice.Register> registers = new List<IrdDevice.Register>(device.Registers.Values);
				// Reversing the registers and inserting reg_empty at index 1 makes dictionary
				// order differ from the expected output order. The writer therefore has to sort: a
				// register with no sub address comes first, then the rest by sub address.
				registers.Reverse();
				registers.Insert(1, new IrdDevice.Register { Id = "reg_empty", Name = "Empty", FormatOfRegister = IrdDevice.Register.Format.EMPTY });
				device.Registers.Clear();
				registers.ForEach(reg => device.Registers.Add(reg.Id, reg));
				new IrdWriter().Write(plain, null, device);
				string written = File.ReadAllText(plain);
				string[] ids = { "reg_empty", "reg_config", "reg_temp", "reg_revision", "reg_counter", "reg_name", "reg_data" };
				// Sorting the ids by where their quoted form first appears in the file reproduces
				// the expected array only if they were written in exactly that order.
				Assert.Equal(ids, ids.OrderBy(id => written.IndexOf("\"" + id + "\"")));
			}
			finally
			{
				File.Delete(plain);
				File.Delete(crypted);
			}
		}

		[Fact]
		public void BrokenFilesAreRefusedAndHeaderIsReadAlone()
		{
			string text = File.ReadAllText(TestIrd);
			// Each variant breaks one layer: an unknown attribute fails schema validation, an
			// unknown register reference fails the verifier, and an unbalanced parenthesis fails
			// formula parsing.
			string schema_broken = WriteTemp(text.Replace("<type name=\"t_mode\" />", "<type name=\"t_mode\" colour=\"red\" />"));
			string verifier_broken = WriteTemp(text.Replace("<source register=\"reg_temp\" />", "<source register=\"reg_missing\" />"));
			string formula_broken = WriteTemp(text.Replace("x / 2 - 40", "x / (2 - 40"));
			// The namespaced root element is swapped for a DOCTYPE, so the same content is
			// validated against a DTD instead of the schema.
			string dtd = WriteTemp(text.Replace("<device xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xsi:schemaLocation=\"http://www.brabevex.de/namespace/ird ird.xsd\" xmlns=\"http://www.brabevex.de/namespace/ird\">",
				"<!DOCTYPE device SYSTEM \"ird.dtd\">\n<device>"));
			try
			{
				string msg = Assert.Throws<ExceptionIrdReader>(() => new IrdReader().Read(schema_broken)).Message;
				// Schema errors carry the line of the offending element and the attribute name.
				Assert.Contains("line 35", msg);
				Assert.Contains("colour", msg);
				// A bad hex digit in a power-on value fails with its line number.
				msg = Assert.Throws<ExceptionIrdReader>(() => new IrdReader().Read(WriteTemp(text.Replace("por=\"0x00\"", "por=\"0x0G\"")))).Message;
				Assert.Contains("line 14", msg);
				msg = Assert.Throws<ExceptionIrdReader>(() => new IrdReader().Read(verifier_broken)).Message;
				Assert.Contains("IrdDevice::Registers does not contain an object with the ID \"reg_missing\"", msg);
				msg = Assert.Throws<ExceptionIrdReader>(() => new IrdReader().Read(WriteTemp(text.Replace("<type name=\"t_temp\" unit=\"degC\" />", "<type name=\"t_missing\" bcd=\"true\" />")))).Message;
				Assert.Contains("ID \"t_missing\"", msg);
				msg = Assert.Throws<ExceptionIrdReader>(() => new IrdReader().Read(formula_broken)).Message;
				Assert.Contains("invalid formula", msg);

				// ReadHeader succeeds on the file the verifier rejects, because it reads only the
				// header and leaves Registers and Values empty.
				IrdDevice header = new IrdReader().ReadHeader(verifier_broken);
				Assert.Equal("Test Semiconductors", header.Manufacturer);
				Assert.Empty(header.Registers);
				Assert.Empty(header.Values);

				Assert.Equal(new IrdReader().Read(TestIrd), new IrdReader().Read(dtd));
				// Dropping bus_type from the DTD variant must fail validation, which shows the DTD
				// is checked and not merely tolerated.
				msg = Assert.Throws<ExceptionIrdReader>(() => new IrdReader().Read(WriteTemp(File.ReadAllText(dtd).Replace("<bus_type type=\"i2c\" />", "")))).Message;
				Assert.Contains("line", msg);

				string not_xml = WriteTemp("not an IRD file");
				Assert.Contains(not_xml, Assert.Throws<ExceptionIrdReader>(() => new IrdReader().Read(not_xml)).Message);
				IrdMap map = new IrdMap();
				// SetIrdFile accepts a file that is not XML. The parse error appears only when
				// GetIrdDevice loads it, wrapped as ExceptionIrdMap and still naming the path.
				map.SetIrdFile(new I2cAddress(0x50, false), not_xml);
				Assert.Contains(not_xml, Assert.Throws<ExceptionIrdMap>(() => map.GetIrdDevice(new I2cAddress(0x50, false))).Message);
			}
			finally
			{
				TempFiles.ForEach(File.Delete);
			}
		}

		[Fact]
		public void FormulaValueNamesEndWithTheRangeOfA32BitType()
		{
			// Two 32-bit types are added after t_array to check the end of the value-name list for
			// very wide ranges.
			string text = File.ReadAllText(TestIrd).Replace("<type_array id=\"t_array\" length=\"4\" />", "<type_array id=\"t_array\" length=\"4\" />"
				+ "<type_int id=\"t_dword\" width=\"dword\" signed=\"false\" formula=\"x\" />"
				+ "<type_int id=\"t_top\" width=\"dword\" start_range=\"2147483645\" signed=\"true\" formula=\"x\" />");
			try
			{
				IrdDevice device = new IrdReader().Read(WriteTemp(text));
				// A full unsigned dword does not get one name per value; its list holds 100001
				// entries.
				Assert.Equal(100001, ((IrdDevice.TypeInt)device.Types["t_dword"]).ValueNames.Count);
				// Starting at 2147483645, the signed type gets 2147483645, 2147483646 and
				// 2147483647, so the list stops at the top of the 32-bit signed range with three
				// names.
				Assert.Equal(3, ((IrdDevice.TypeInt)device.Types["t_top"]).ValueNames.Count);
			}
			finally
			{
				TempFiles.ForEach(File.Delete);
			}
		}

		[Fact]
		public void FormulaIsCalculatedSolvedAndWrittenAsCSharp()
		{
			MathExpression exp = new MathExpression();
			exp.VariableNames = new string[] { "x" };
			// With x = 8: 8 * 0.5 = 4, 4 - 40 = -36, negated to 36, divided by 2 gives 18, and 2 ^
			// 3 (a power) adds 8, giving 26.
			MathExpression.INode node = exp.Parse("-(x * 0.5 - 40) / 2 + 2 ^ 3");
			Assert.Equal(26.0, node.Calculate(new Dictionary<string, double> { { "x", 8.0 } }));
			// Solve rewrites the tree to give x in terms of value; feeding 26 back returns 8 to
			// nine decimal places.
			MathExpression.INode solved = exp.Solve(node, "x", "value");
			Assert.Equal(8.0, solved.Calculate(new Dictionary<string, double> { { "value", 26.0 } }), 9);
			// ToCSharpCode brackets every operation, writes constants as doubles and turns ^ into
			// System.Math.Pow.
			Assert.Equal("(((-((x * 0.5) - 40.0)) / 2.0) + System.Math.Pow(2.0, 3.0))", node.ToCSharpCode());
			// Solve returns null rather than throwing when x cannot be isolated: here x appears
			// twice, and in the next case it is an exponent.
			Assert.Null(exp.Solve(exp.Parse("x * x"), "x", "value"));
			Assert.Null(exp.Solve(exp.Parse("2 ^ x"), "x", "value"));
			// Parse rejects a variable that is not in VariableNames, and it rejects unbalanced
			// parentheses.
			Assert.Throws<ExceptionMathExpression>(() => exp.Parse("x * y"));
			Assert.Throws<ExceptionMathExpression>(() => exp.Parse("(x + 1"));
		}

		[Fact]
		public void IrdMapFindsTheDeviceOfItsAddress()
		{
			IrdMap map = new IrdMap();
			int changes = 0;
			// The handler counts MappingChanged events: a successful SetIrdFile raises one, and a
			// failed one must raise none.
			map.MappingChanged += delegate { changes++; };
			map.IrdDirectories.Add(Path.GetDirectoryName(TestIrd));
			I2cAddress addr = new I2cAddress(0x50, false);
			I2cAddress other = new I2cAddress(0x51, false);

			map.SetIrdFile(addr, "test.ird");
			Assert.Equal(1, changes);
			Assert.True(map.Contains(addr));
			Assert.False(map.Contains(other));
			IrdDevice device = map.GetIrdDevice(addr);
			Assert.Equal("TM256", device.Name);
			// The loaded device is cached per address, so a second lookup returns the same
			// instance.
			Assert.Same(device, map.GetIrdDevice(addr));
			Assert.Null(map.GetIrdDevice(other));
			Assert.Equal("TM256", map.GetAlias(addr));
			// An unmapped address gives a null device and an empty alias instead of an exception.
			Assert.Equal("", map.GetAlias(other));
			// GetIrdFileDescription returns the header form, so its Registers are empty.
			Assert.Empty(map.GetIrdFileDescription(addr).Registers);
			// The second argument must match the manufacturer's hash code; the device is returned
			// for a match, and 0 throws.
			Assert.Same(device, map.GetIrdDevice(addr, "Test Semiconductors".GetHashCode()));
			Assert.Throws<ExceptionIrdMap>(() => map.GetIrdDevice(addr, 0));
			// A file missing from every IRD directory is rejected when it is set, and the change
			// counter stays at 1.
			Assert.Throws<ExceptionIrdMap>(() => map.SetIrdFile(other, "missing.ird"));
			Assert.Equal(1, changes);
		}
	}
}
