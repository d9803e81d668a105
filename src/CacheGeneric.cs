/*
 * Gives an untyped Cache a typed surface: the indexer casts what GetItem returns to TValue, while
 * Add, AddOrOverwrite and Limit pass straight through. Clear can dispose the held values first,
 * and Dispose only calls Clear.
 */
using System;

namespace brabevex.I2cApi.DotNet
{
	/// <summary>
	/// Typed front of Cache; with DisposeValues set, Clear and Dispose dispose the values still held.
	/// </summary>
	internal sealed class CacheGeneric<TKey, TValue> : IDisposable where TValue : class
	{
		private Cache m_cache = new Cache();

		public int Limit
		{
			get { return m_cache.Limit; }
			set { m_cache.Limit = value; }
		}

		public bool DisposeValues { get; set; }

		public TValue this[TKey key]
		{
			get { return (TValue)m_cache.GetItem(key); }
		}

		public void Add(TKey key, TValue value)
		{
			m_cache.Add(key, value);
		}

		public void AddOrOverwrite(TKey key, TValue value)
		{
			m_cache.AddOrOverwrite(key, value);
		}

		public void Clear()
		{
			// Values that are not IDisposable are skipped, and disposal runs before m_cache.Clear
			// so the values can still be enumerated.
			if (DisposeValues)
			{
				foreach (object value in m_cache.Values)
				{
					IDisposable disposable = value as IDisposable;
					if (disposable != null)
						disposable.Dispose();
				}
			}
			m_cache.Clear();
		}

		public void Dispose()
		{
			Clear();
		}
	}
}
