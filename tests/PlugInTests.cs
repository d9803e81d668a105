/*
 * Loads plug-ins through PlugInManager and decodes traced messages with one. A plug-in DLL is
 * compiled once, on first use, from source into a sub-directory of a unique temp directory, next
 * to a text file with a .dll name. The listing test checks that both files are found, one as a
 * device and one as an error. The loading test resolves a bare file name. The trace test maps the
 * plug-in to the slave address through IrdMap.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.IO;
using Microsoft.CSharp;
using brabevex.I2cApi.DotNet;
using Xunit;

namespace brabevex.I2cApi.DotNet.Tests
{
	public class PlugInTests
	{
		static readonly I2cAddress SLAVE = new I2cAddress(0x50, false);

		/// <summary>
		/// A plug-in directory holding the test plug-in in a sub-directory and a DLL that is no
		/// plug-in; built once, at test time, against the library under test.
		/// </summary>
		static readonly Lazy<string> s_plugin_dir = new Lazy<string>(() =>
		{
			// A fresh directory per run keeps an earlier run's DLL from being picked up.
			string dir = Path.Combine(Path.GetTempPath(), "plugin-tests-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(Path.Combine(dir, "sub"));
			File.WriteAllText(Path.Combine(dir, "NoPlugIn.dll"), "no assembly");
			// The library under test is referenced by its assembly location, so the compiled class
			// derives from the same PlugInInterface type that the manager looks for.
			CompilerParameters options = new CompilerParameters(new[] { "System.dll", typeof(PlugInInterface).Assembly.Location },
				Path.Combine(dir, "sub", "TestPlugIn.dll"));
			CompilerResults results = new CSharpCodeProvider().CompileAssemblyFromSource(options,
				@"using brabevex.I2cApi.DotNet;
				public class PlugIn : PlugInInterface {
					public override Device SupportedDevice { get { return new Device(""TestMaker"", ""TestChip"", ""a test chip"",
						new[] { new I2cAddressRange(new I2cAddress(0x50, false), new I2cAddress(0x50, false)) }); } }
					public override string InterpretData(PlugInRawTraceData data, int index) {
						return ""bytes "" + System.BitConverter.ToString(data[index][0].Data); }
				}");
			// Compilation must succeed; otherwise every test using the directory would fail for an
			// unrelated reason.
			Assert.Empty(results.Errors);
			return dir;
		});

		[Fact]
		public void PlugInFilesAreListedFromSubDirectoriesAndOtherDllsReported()
		{
			PlugInManager manager = new PlugInManager();
			manager.PlugInDirectories = new List<string> { s_plugin_dir.Value };
			List<string> errors = new List<string>();

			// The search goes into sub-directories. Only the compiled plug-in counts as a device,
			// and the non-assembly file is reported once in errors instead of throwing.
			PlugInManager.Device device = Assert.Single(manager.GetPlugInFiles(errors));
			Assert.Equal("TestMaker", device.Manufacturer);
			Assert.Equal("TestChip", device.Name);
			Assert.Equal(new[] { new I2cAddressRange(SLAVE, SLAVE) }, device.I2cAddresses);
			Assert.Equal(Path.Combine(s_plugin_dir.Value, "sub", "TestPlugIn.dll"), device.Filename);
			Assert.Contains("NoPlugIn.dll", Assert.Single(errors));
		}

		[Fact]
		public void ABareFileNameIsLoadedFromThePlugInDirectories()
		{
			PlugInManager manager = new PlugInManager();
			manager.PlugInDirectories = new List<string> { s_plugin_dir.Value };

			Assert.Equal("TestChip", manager.LoadAssembly("TestPlugIn.dll").SupportedDevice.Name);
			// A name not found in any plug-in directory throws ExceptionPlugInManager.
			Assert.Throws<ExceptionPlugInManager>(() => manager.LoadAssembly("OtherPlugIn.dll"));
		}

		[Fact]
		public void TracedMessagesAreDecodedByThePlugInMappedToTheirAddress()
		{
			using (Board board = new Board())
			{
				TracerMessageList trace = new TracerMessageList();
				board.Tracer.TracerMsgList = trace;
				board.Master.TransferData(new MasterMessageTx(SLAVE, new byte[] { 0x10, 0xA1 }));
				// The second message goes to an unanswered address; it throws, but it is still
				// traced.
				Assert.Throws<ExceptionMasterAddress>(() => board.Master.TransferData(new MasterMessageTx(new I2cAddress(0x51, false), new byte[] { 0x00 })));
				board.Master.TransferData(new MasterMessageTx(SLAVE, new byte[] { 0x20 }));
				// 5 + 3 + 4 records: the last one, the stop of the third message, is left unread.
				Assert.Equal(11, board.Tracer.ReceiveMessages(11));

				// A caller replaying a saved trace gives the hardware info of the board that took it.
				HardwareInfo hwinfo = new HardwareInfo();
				hwinfo.SoftwareLicenses.Ird = true;
				IrdMap map = new IrdMap();
				map.IrdDirectories.Add(Path.Combine(s_plugin_dir.Value, "sub"));
				using (ParsedTracerMessageList parsed = new ParsedTracerMessageList(trace, 100))
				using (IrdTraceValueList values = new IrdTraceValueList(parsed, map, hwinfo, 100))
				using (IrdTraceFormatter formatter = new IrdTraceFormatter(values, 100))
				{
					// With nothing mapped the first message is unknown. After SetIrdFile the same
					// formatter decodes it, so the mapping is looked up when each message is
					// requested.
					Assert.Equal("Unknown IC", ErrorOf(formatter.GetPlugInMsg(0)));
					map.SetIrdFile(SLAVE, "TestPlugIn.dll");
					IrdTraceFormatter.PlugInMessage msg = Assert.IsType<IrdTraceFormatter.PlugInMessage>(Assert.Single(formatter.GetPlugInMsg(0)));
					// BitConverter.ToString joins the bytes with hyphens, so 10 A1 appears as
					// "10-A1".
					Assert.Equal("bytes 10-A1", msg.Value);
					Assert.Equal("0x50", msg.I2cAddr);
					Assert.Equal("I2C Address: NACK", ErrorOf(formatter.GetPlugInMsg(1)));
					// The third message lacks its final record, so the plug-in is not given it.
					Assert.Equal("Message Incomplete", ErrorOf(formatter.GetPlugInMsg(2)));
				}
			}
		}

		static string ErrorOf(IrdTraceFormatter.PlugInMessageBase[] msgs)
		{
			return Assert.IsType<IrdTraceFormatter.PlugInMessageError>(Assert.Single(msgs)).ErrorDescription;
		}
	}
}
