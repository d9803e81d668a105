/*
 * Checks the value behavior of small helper types: content equality and cloning of ArrayListByte,
 * how ParsedTimestamp splits a tick count and turns it into text, the ServiceContracts marker
 * checks, equality and text of find rules and their containers, and least-recently-used eviction
 * in Cache. Each test builds its own objects.
 */
using System;
using System.Collections.Generic;
using brabevex.I2cApi.DotNet;
using Xunit;

namespace brabevex.I2cApi.DotNet.Tests
{
	public class ValueTests
	{
		[Fact]
		public void ArrayListByteComparesByValue()
		{
			ArrayListByte a = new ArrayListByte(new byte[] { 1, 2, 3 });
			ArrayListByte b = new ArrayListByte(new byte[] { 1, 2, 3 });
			// == compares contents, not references.
			Assert.True(a == b);
			Assert.Equal(a.GetHashCode(), b.GetHashCode());
			b.Add(4);
			Assert.True(a != b);
			// The clone is changed on its own: removing the fourth byte, 4, from c makes it equal
			// to a.
			ArrayListByte c = (ArrayListByte)b.Clone();
			c.RemoveAt(3);
			Assert.Equal(a, c);
		}

		[Fact]
		public void ParsedTimestampSplitsTicksAndFormats()
		{
			// 3723456789 ticks at 1000000 per second are 3723 s, which is 1 h 2 min 3 s, with
			// 456789 µs left over, which is 456 ms 789 µs.
			ParsedTimestamp t = new ParsedTimestamp(3723456789UL, 1000000);
			Assert.Equal(1u, t.Hours);
			Assert.Equal(2u, t.Minutes);
			Assert.Equal(3u, t.Seconds);
			Assert.Equal(456u, t.MilliSeconds);
			Assert.Equal(789u, t.MicroSeconds);
			// The text shows only the largest units: "1:02 h" past an hour, "2.50 s" for 2.5 s,
			// and an empty string for zero.
			Assert.Equal("1:02 h", t.ToString());
			Assert.Equal("2.50 s", new ParsedTimestamp(2500000UL, 1000000).ToString());
			Assert.Equal("", new ParsedTimestamp(0UL, 1000000).ToString());
			// The frequency is the reciprocal: 1 / 2.5 s = 0.4 Hz, written as 400.00 mHz.
			Assert.Equal("400.00 mHz", new ParsedTimestamp(2500000UL, 1000000).ToStringFrequency());
		}

		[Fact]
		public void ServiceContractMarkerDates()
		{
			Assert.True(ServiceContracts.IsNotAvailable(new DateTime(2000, 1, 31)));
			Assert.False(ServiceContracts.IsNotAvailable(new DateTime(2020, 1, 31)));
			Assert.True(ServiceContracts.IsUnlimited(new DateTime(4730, 8, 31)));
			Assert.False(ServiceContracts.IsUnlimited(new DateTime(2030, 7, 31)));
		}

		[Fact]
		public void FindRulesCompareInOrder()
		{
			// Containers a and b hold the same two rule objects in the same order.
			FindRuleIdleTime idle = new FindRuleIdleTime { MinimumTime = 1, MaximumTime = 5 };
			FindRuleMessageTime time = new FindRuleMessageTime { MinimumTime = 2, MaximumTime = 9 };
			FindLogicContainerMessage a = new FindLogicContainerMessage { LogicOperation = FindLogicContainerMessage.Logic.OR, Rules = new List<FindRuleMessage> { idle, time } };
			FindLogicContainerMessage b = new FindLogicContainerMessage { LogicOperation = FindLogicContainerMessage.Logic.OR, Rules = new List<FindRuleMessage> { idle, time } };
			FindLogicContainerMessage reversed = new FindLogicContainerMessage { LogicOperation = FindLogicContainerMessage.Logic.OR, Rules = new List<FindRuleMessage> { time, idle } };
			// Equality and hash code depend on the operation and on the rules in order: reversed
			// rules or no rules differ, while two empty containers are equal.
			Assert.Equal(a, b);
			Assert.Equal(a.GetHashCode(), b.GetHashCode());
			Assert.NotEqual(a, reversed);
			Assert.NotEqual(a, new FindLogicContainerMessage { LogicOperation = FindLogicContainerMessage.Logic.OR });
			Assert.Equal(new FindLogicContainerMessage(), new FindLogicContainerMessage());
			// ToString names each property and indexes the rules.
			Assert.Contains("LogicOperation=OR", a.ToString());
			Assert.Contains("Rules[1]", a.ToString());
			Assert.Contains("SubMessage", new FindRuleSubMessageContainerAnyPos().ToString());

			FindRuleIrdValue low = new FindRuleIrdValue { Id = "temp", ValueRawMin = 1u, ValueRawMax = 5u };
			// Rules with the same Id still differ when one raw bound differs.
			Assert.NotEqual(low, new FindRuleIrdValue { Id = "temp", ValueRawMin = 1u, ValueRawMax = 9u });
		}

		[Fact]
		public void AFullCacheEvictsTheLeastRecentlyUsedEntries()
		{
			Cache cache = new Cache();
			// With a limit of 4, the four keys fill the cache exactly.
			cache.Limit = 4;
			for (int key = 0; key < 4; key++)
				cache.Add(key, key);
			// Read in the order the table lists them, but the first one last: it is the newest,
			// the second one the oldest.
			List<object> order = new List<object>(cache.Values);
			order.Add(order[0]);
			order.RemoveAt(0);
			order.ForEach(key => cache.GetItem(key));
			// Adding a fifth key evicts the least recently read entry, order[0], while the entry
			// read last stays.
			cache.Add(4, 4);
			Assert.Equal(order[order.Count - 1], cache.GetItem(order[order.Count - 1]));
			Assert.Null(cache.GetItem(order[0]));
			Assert.Equal(4, cache.GetItem(4));
		}
	}
}
