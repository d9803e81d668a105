/*
 * Checks that IrdCompiler turns the test IRD file into C# wrapper source with the expected types
 * and conversions, and that this source compiles against the library assembly. It also checks that
 * a compiler used before gives the same output as a fresh one, and that a broken formula fails
 * without writing an output file. The finally block removes every temporary file.
 */
using System;
using System.CodeDom.Compiler;
using System.IO;
using brabevex.I2cApi.DotNet;
using Xunit;

namespace brabevex.I2cApi.DotNet.Tests
{
	public class IrdCompilerTests
	{
		[Fact]
		public void CompiledWrapperClassCompilesAgainstTheLibrary()
		{
			string cs_path = Path.GetTempFileName();
			string dll_path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString() + ".dll");
			string bad_ird = Path.GetTempFileName();
			try
			{
				new IrdCompiler().Compile(IrdTests.TestIrd, cs_path);
				string source = File.ReadAllText(cs_path);
				Assert.Contains("namespace brabevex.Ird.TestSemiconductors", source);
				Assert.Contains("public class Test", source);
				Assert.Contains("public enum TMode : byte", source);
				Assert.Contains("Active = 2,", source);
				Assert.Contains("public TMode Mode", source);
				Assert.Contains("public double TemperatureLimit", source);
				// The two formulas undo each other: a raw 100 reads as 100 / 2.0 - 40.0 = 10.0,
				// and writing 10.0 gives (10.0 + 40.0) * 2.0 = 100.
				Assert.Contains("return (((x / 2.0) - 40.0));", source);
				Assert.Contains("(uint)(((value + 40.0) * 2.0)));", source);
				Assert.Contains("public char Revision", source);
				Assert.Contains("public short Counter", source);
				Assert.Contains("public string DeviceName", source);
				Assert.Contains("public byte[] Data", source);

				CompilerParameters parameters = new CompilerParameters(new string[] { "System.dll", typeof(IrdMap).Assembly.Location }, dll_path);
				CompilerResults results = new Microsoft.CSharp.CSharpCodeProvider().CompileAssemblyFromSource(parameters, source);
				string errors = "";
				foreach (CompilerError error in results.Errors)
				{
					// Warnings are ignored; only errors make the joined text non-empty and fail
					// the comparison.
					errors += error.IsWarning ? "" : error.ToString() + "\n";
				}
				Assert.Equal("", errors);

				// A compiler that compiled another file gives the code a fresh one gives.
				File.WriteAllText(bad_ird, File.ReadAllText(IrdTests.TestIrd).Replace("direction=\"rw\"", "direction=\"ro\""));
				// This compiler first compiles the valid file, so any state it kept would show up
				// as a difference from the fresh compiler's output for the read-only variant.
				IrdCompiler used = new IrdCompiler();
				used.Compile(IrdTests.TestIrd, cs_path);
				used.Compile(bad_ird, cs_path);
				string used_source = File.ReadAllText(cs_path);
				new IrdCompiler().Compile(bad_ird, cs_path);
				Assert.Equal(File.ReadAllText(cs_path), used_source);

				File.WriteAllText(bad_ird, File.ReadAllText(IrdTests.TestIrd).Replace("x / 2 - 40", "x / 2 -"));
				// Deleting the output first lets the last assert show that the failing compile
				// wrote nothing.
				File.Delete(cs_path);
				Assert.Contains("formula", Assert.Throws<ExceptionIrdMap>(() => new IrdCompiler().Compile(bad_ird, cs_path)).Message);
				Assert.False(File.Exists(cs_path));
			}
			finally
			{
				File.Delete(cs_path);
				File.Delete(dll_path);
				File.Delete(bad_ird);
			}
		}
	}
}
