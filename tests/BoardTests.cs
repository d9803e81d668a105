/*
 * Tests Board against the simulated DUMMY board: what an open board reports, how Dispose clears
 * it, how plug changes reach BoardAddedRemoved, which thread may use it, how failed opens surface,
 * how SlaveRam holds the tiny-i2c CPU, how long WaitForData waits, and how the language reaches
 * the native layer.
 */
using System;
using System.Diagnostics;
using System.Threading;
using brabevex.I2cApi.Cpp;
using brabevex.I2cApi.DotNet;
using Xunit;

namespace brabevex.I2cApi.DotNet.Tests
{
	public class BoardTests
	{
		[Fact]
		public void OpenBoardReportsItsHardwareAndPartsUntilDisposed()
		{
			Board board = new Board();
			HardwareInfo info = board.HardwareInfoOfOpenBoard;
			Assert.Equal(BoardType.DUMMY, info.BoardType);
			Assert.True(info.Tracer && info.Master && info.Adc && info.NegativeTester);
			Assert.False(info.SoftwareLicenses.Ird || info.SoftwareLicenses.Flasher || info.SoftwareLicenses.Labview);
			Assert.True(ServiceContracts.IsNotAvailable(info.ServiceContract.Ird));
			Assert.NotNull(board.Tracer);
			Assert.NotNull(board.Adc);
			Assert.NotNull(board.Master);
			Assert.NotNull(board.NegativeTester);
			Assert.NotNull(board.SlaveRamEnhanced);

			// A second Dispose must not throw, and after disposal the part getters give null while
			// hardware info throws.
			board.Dispose();
			board.Dispose();
			Assert.Null(board.Master);
			Assert.Throws<ObjectDisposedException>(() => board.HardwareInfoOfOpenBoard);
		}

		[Fact]
		public void PluggingTheBoardRaisesBoardAddedRemovedUntilDisposed()
		{
			Board board = new Board();
			int raised = 0;
			board.BoardAddedRemoved += (sender, e) => { Assert.Same(board, sender); raised++; };
			// The simulated server calls back only when the plugged state really changes, and it
			// starts out plugged; unplugging and then replugging makes two changes and leaves that
			// shared static state as it was.
			Module1.SimulateBoardPlugged(false);
			Module1.SimulateBoardPlugged(true);
			Assert.Equal(2, raised);
			board.Dispose();
			// After Dispose the same two changes must no longer reach the handler.
			Module1.SimulateBoardPlugged(false);
			Module1.SimulateBoardPlugged(true);
			Assert.Equal(2, raised);
		}

		[Fact]
		public void OnlyTheCreatingThreadUsesAndDisposesTheBoard()
		{
			Board board = new Board();
			System.Exception part_error = null;
			System.Exception dispose_error = null;
			// The other thread tries a part getter and Dispose; each must throw instead of acting,
			// and the board stays usable on its creating thread.
			Thread other = new Thread(() =>
			{
				try { Master master = board.Master; } catch (System.Exception e) { part_error = e; }
				try { board.Dispose(); } catch (System.Exception e) { dispose_error = e; }
			});
			other.Start();
			other.Join();
			Assert.IsType<ExceptionThreading>(part_error);
			Assert.IsType<ExceptionThreading>(dispose_error);
			Assert.NotNull(board.Master);
			board.Dispose();
		}

		[Fact]
		public void FailedOpenArrivesAsTheManagedExceptionWithTheNativeDescription()
		{
			ExceptionAuthentication authentication = Assert.Throws<ExceptionAuthentication>(
				() => new Board("localhost", Board.GetSchedulerIpPort(), "secret"));
			Assert.Contains("rejected the password", authentication.Message);
			ExceptionOpen open = Assert.Throws<ExceptionOpen>(
				() => new Board("localhost", (ushort) (Board.GetSchedulerIpPort() + 1), ""));
			Assert.Contains("No scheduler answers", open.Message);
		}

		[Fact]
		public void SlaveRamKeepsTheTinyI2cCpuUntilDisposed()
		{
			Board board = new Board();
			SlaveRam slave_ram = new SlaveRam(board);
			// A second SlaveRam fails as busy while the first holds the CPU. Once that one is
			// disposed (twice is allowed), the CPU is free for a new one.
			Assert.Throws<ExceptionTraciiCpuBusy>(() => new SlaveRam(board));
			slave_ram.Dispose();
			slave_ram.Dispose();
			new SlaveRam(board).Dispose();
			board.Dispose();
		}

		[Fact]
		public void WaitForDataWaitsTheTimeoutWithoutData()
		{
			Board board = new Board();
			Stopwatch watch = Stopwatch.StartNew();
			// No transfer runs on this fresh board, so nothing signals data and the wait runs to
			// its end; the lower bound of 90 ms leaves room for coarse timers.
			board.WaitForData(TimeSpan.FromMilliseconds(100));
			Assert.InRange(watch.ElapsedMilliseconds, 90, 5000);
			board.Dispose();
		}

		[Fact]
		public void LanguageIsSetInTheNativeLayer()
		{
			// The language is process-wide state, so the test checks the native setting for each
			// value and ends on English.
			Language.LangId = LanguageId.GERMAN;
			Assert.Equal(ELanguageId.LANGUAGE_GERMAN, Module1.GetLanguage());
			Assert.Equal(LanguageId.GERMAN, Language.LangId);
			Language.LangId = LanguageId.ENGLISH;
			Assert.Equal(ELanguageId.LANGUAGE_ENGLISH, Module1.GetLanguage());
		}
	}
}
