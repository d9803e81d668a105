using System;
using System.IO;
using System.Linq;
using brabevex.I2cApi.DotNet;
using Xunit;

namespace brabevex.I2cApi.DotNet.Tests
{
	public class AdcTests
	{
		[Fact]
		public void CapturesOfMasterTransfersGoIntoTheList()
		{
			using (Board board = new Board())
			using (AdcDataList list = new AdcDataList())
			{
				Adc adc = board.Adc;
				adc.AdcDataResultList = list;
				int sampled = 0;
				int transmitted = 0;
				adc.SamplingCompletion += (sender, e) => sampled++;
				adc.TransmissionCompletion += (sender, e) => transmitted++;
				MasterMessageTx msg = new MasterMessageTx(new I2cAddress(0x50, false), new byte[] { 0x10, 0xA5 });

				// The list keeps its captures in GetTempFileName files; other names (e.g. the named
				// pipes of running .NET processes, whose read blocks) are not the list's.
				string[] temp_files = Directory.GetFiles(Path.GetTempPath(), "tmp*.tmp");
				adc.TransferData();
				board.Master.TransferData(msg);
				string[] first_new_files = Directory.GetFiles(Path.GetTempPath(), "tmp*.tmp").Except(temp_files).ToArray();
				// 30 bytes read take 2.8 ms: the second capture begins after the first one ends.
				board.Master.TransferData(new MasterMessageRx(msg.Address, 30));
				AdcData asked = new AdcData();
				asked.SamplingRate = 1000000;
				asked.Pretrigger = 100;
				adc.TransferData(asked);
				Assert.Throws<ExceptionAdcBusy>(() => adc.TransferData());
				board.Master.TransferData(msg);

				Assert.Equal(2, sampled);
				Assert.Equal(2, transmitted);
				Assert.Equal(2, list.Count);
				AdcData first = list.get_Item(0);
				AdcData second = list.get_Item(1);
				Assert.True(first.TimestampStart < second.TimestampStart);
				Assert.Equal(1000000u, list.get_SamplingRate(1));
				Assert.Equal(100, list[1]);
				Assert.Equal(asked.DataScl, second.DataScl);
				foreach (AdcData capture in new[] { first, second })
				{
					Assert.Contains((byte) 0, capture.DataScl);
					Assert.Contains(capture.DataMax, capture.DataScl);
					Assert.Contains((byte) 0, capture.DataSda);
					Assert.Contains(capture.DataMax, capture.DataSda);
				}
				// before the trigger the bus is idle: both lines high
				Assert.Equal(second.DataMax, second.DataScl[0]);
				Assert.Equal(second.DataMax, second.DataSda[0]);

				Assert.Same(first, list.GetAdcDataByTimestamp(first.TimestampStart));
				Assert.Equal(second.TimestampStop, list.GetAdcDataByTimestamp(second.TimestampStop).TimestampStop);
				Assert.Null(list.GetAdcDataByTimestamp(second.TimestampStop + 1));
				AdcData[] found = list.GetAdcDataByTimestampRange(first.TimestampStop + 1, second.TimestampStop);
				Assert.Equal(new[] { second.TimestampStart }, found.Select(data => data.TimestampStart));
				// A range that ends before a capture starts, and one in the gap between two captures.
				Assert.Equal(new[] { 0 }, list.GetIndicesByTimestampRange(first.TimestampStart, second.TimestampStart - 1));
				Assert.Empty(list.GetAdcDataByTimestampRange(first.TimestampStop + 1, second.TimestampStart - 1));

				string[] first_files = first_new_files.Where(file => Holds(file, first.DataScl) || Holds(file, first.DataSda)).ToArray();
				Assert.Equal(2, first_files.Length);
				list.RemoveOlderThanTimestamp(first.TimestampStop + 1);
				Assert.Single(list);
				Assert.DoesNotContain(first_files, File.Exists);
				Assert.Equal(second.TimestampStart, list.get_Item(0).TimestampStart);
				Assert.Equal(second.DataSda, list.get_Item(0).DataSda);
				// the using disposes the list a second time
				list.Dispose();
			}
		}

		/// <summary>
		/// Other tests and programs create and delete files in the temp directory meanwhile: one
		/// gone or not readable is not the list's.
		/// </summary>
		static bool Holds(string file, byte[] data)
		{
			try
			{
				return File.ReadAllBytes(file).SequenceEqual(data);
			}
			catch (IOException)
			{
				return false;
			}
			catch (UnauthorizedAccessException)
			{
				return false;
			}
		}
	}
}
