/*
 * Unit tests pin down how I2cAddress validates, steps and formats addresses, how SMBus
 * verification rejects 10 bit addresses, and how I2cAddressRange lists its addresses and guards
 * its bounds.
 */
using System.Collections.Generic;
using brabevex.I2cApi.DotNet;
using Xunit;

namespace brabevex.I2cApi.DotNet.Tests
{
	public class AddressTests
	{
		[Fact]
		public void ReservedAddressesAreInvalidAndSkipped()
		{
			Assert.False(I2cAddress.IsValidI2cAddress(0x05, false));
			Assert.False(I2cAddress.IsValidI2cAddress(0x7A, false));
			Assert.True(I2cAddress.IsValidI2cAddress(0x3FF, true));
			Assert.Throws<ExceptionI2cAddress>(() => new I2cAddress(0x04, false));

			// 0x03 is valid and 0x04 is not, so incrementing jumps over the reserved block: 0x03 +
			// 1 lands on 0x08, and decrementing goes back to 0x03.
			I2cAddress addr = new I2cAddress(0x03, false);
			addr++;
			Assert.Equal(new I2cAddress(0x08, false), addr);
			addr--;
			Assert.Equal(new I2cAddress(0x03, false), addr);
			// Stepping past the last 7 bit address carries on at the first 10 bit address, 0x000.
			I2cAddress last = new I2cAddress(0x7F, false);
			last++;
			Assert.Equal(new I2cAddress(0x000, true), last);
			Assert.Equal("0x050 (10 bit)", new I2cAddress(0x50, true).ToString());
		}

		[Fact]
		public void SmbusAcceptsSevenBitAddressesOnly()
		{
			new I2cAddress(0x50, false).VerifySMBAddress();
			Assert.Throws<ExceptionSmbI2cAddress>(() => new I2cAddress(0x50, true).VerifySMBAddress());
		}

		[Fact]
		public void RangeListsItsAddressesAndRefusesReversedBounds()
		{
			I2cAddressRange range = new I2cAddressRange(new I2cAddress(0x02, false), new I2cAddress(0x09, false));
			Assert.True(range.IsInRange(new I2cAddress(0x08, false)));
			Assert.False(range.IsInRange(new I2cAddress(0x0A, false)));
			// The list leaves out the reserved 0x04 to 0x07, so only four of the eight numbers
			// from 0x02 to 0x09 come back.
			List<I2cAddress> addresses = range.I2cAddressesAsArray;
			Assert.Equal(new ushort[] { 0x02, 0x03, 0x08, 0x09 }, addresses.ConvertAll(a => a.Address).ToArray());
			Assert.True(range.IsOverlapping(new I2cAddressRange(new I2cAddress(0x09, false), new I2cAddress(0x20, false))));
			Assert.Throws<ExceptionI2cAddressRange>(() => new I2cAddressRange(new I2cAddress(0x20, false), new I2cAddress(0x10, false)));
			// The setter checks the bounds too: a First of 0x10 would lie above Last, which is
			// 0x09.
			Assert.Throws<ExceptionI2cAddressRange>(() => range.First = new I2cAddress(0x10, false));
		}
	}
}
