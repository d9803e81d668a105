/*
 * Keeps an object-keyed Hashtable of values under a least-recently-used policy. A shared counter
 * goes up on every add, overwrite and lookup, and the entry touched takes the new count as its
 * stamp, so a smaller stamp means older use. Before an insert, LimitSize removes the two
 * lowest-stamped entries once the count reaches Limit. When the counter reaches int.MaxValue the
 * whole table is emptied and counting restarts at zero, so stamps stay unique and ordered.
 */
using System;
using System.Collections;

namespace brabevex.I2cApi.DotNet
{
    internal class Cache
    {
        /// <summary>
        /// Pairs a cached object with the counter value from its last add, overwrite or lookup;
        /// LimitSize evicts by the smallest live_cnt.
        /// </summary>
        public sealed class Value
        {
            public object value;
            public int live_cnt;
        }

        private int m_limit;
        private Hashtable m_values;
        private int m_live_cnt;

        public Cache()
        {
            m_limit = 100;
            m_values = new Hashtable();
            m_live_cnt = 0;
        }

        public int Limit
        {
            get
            {
                return m_limit;
            }
            set
            {
                // A limit under 2 throws and leaves the previous limit unchanged.
                if (value < 2)
                {
                    throw new ArgumentOutOfRangeException();
                }

                m_limit = value;
                // Shrinking the limit evicts at most the two least recently used entries here, so
                // the count may stay above the new limit.
                LimitSize();
            }
        }

        public void Add(object key, object value)
        {
            Value cache_entry;

            ++m_live_cnt;
            // Reaching int.MaxValue drops every entry instead of evicting, so old stamps never
            // compete with counts restarted at zero; the new entry then gets stamp 0.
            if (m_live_cnt == int.MaxValue)
            {
                m_live_cnt = 0;
                m_values.Clear();
            }
            else
            {
                // Eviction runs before insertion: with limit 3 and stamps A=1, B=2, C=3, adding D
                // removes A and B, and D gets stamp 4, leaving two entries.
                LimitSize();
            }

            cache_entry = new Value();
            cache_entry.live_cnt = m_live_cnt;
            cache_entry.value = value;

            // Hashtable.Add throws ArgumentException for a key already present, after the counter
            // and any eviction have already changed; AddOrOverwrite handles existing keys.
            m_values.Add(key, cache_entry);
        }

        public void AddOrOverwrite(object key, object value)
        {
            ++m_live_cnt;
            if (m_live_cnt == int.MaxValue)
            {
                m_live_cnt = 0;
                m_values.Clear();
            }
            else
            {
                LimitSize();
            }

            // The Hashtable indexer yields null for a missing key, which selects the insert
            // branch.
            Value cache_entry = m_values[key] as Value;
            if (cache_entry == null)
            {
                cache_entry = new Value();
                cache_entry.live_cnt = m_live_cnt;
                cache_entry.value = value;

                m_values.Add(key, cache_entry);
            }
            else
            {
                cache_entry.live_cnt = m_live_cnt;
                cache_entry.value = value;
                m_values[key] = cache_entry;
            }
        }

        public object GetItem(object key)
        {
            // Even a miss advances the counter, while a hit restamps the entry as the most
            // recently used.
            ++m_live_cnt;
            if (m_live_cnt == int.MaxValue)
            {
                m_live_cnt = 0;
                m_values.Clear();
            }

            Value cached_value = (Value)m_values[key];
            if (cached_value == null)
            {
                return null;
            }

            cached_value.live_cnt = m_live_cnt;
            return cached_value.value;
        }

        public System.Collections.Generic.IEnumerable<object> Values
        {
            get
            {
                // Copying into an ArrayList when enumeration starts lets callers add or evict
                // during the loop without invalidating the Hashtable enumerator.
                foreach (Value cached_value in new ArrayList(m_values.Values))
                    yield return cached_value.value;
            }
        }

        public void Clear()
        {
            m_values.Clear();
            // Restarting the counter here is consistent because no stamps remain to compare
            // against.
            m_live_cnt = 0;
        }

        private void LimitSize()
        {
            if (m_values.Count < m_limit)
            {
                // We don't have to delete anything.
                return;
            }

            // We want to make room for one more entry.

            object lru_entry = null;
            object lru_entry_prev = null;
            // int.MaxValue works as a starting minimum because stored stamps are always below it.
            int oldest_cnt = int.MaxValue;
            int oldest_cnt_prev = int.MaxValue;
            int min_cnt;

            IDictionaryEnumerator iter = m_values.GetEnumerator();
            if (iter.MoveNext() == true)
            {
                do
                {
                    // Each new minimum moves the previous minimum into lru_entry_prev, and an entry
                    // between the two becomes lru_entry_prev, so the two least recently used
                    // entries are removed below.
                    min_cnt = ((Value)iter.Value).live_cnt;
                    if (min_cnt < oldest_cnt)
                    {
                        oldest_cnt_prev = oldest_cnt;
                        oldest_cnt = min_cnt;
                        lru_entry_prev = lru_entry;
                        lru_entry = iter.Key;
                    }
                    else if (min_cnt < oldest_cnt_prev)
                    {
                        oldest_cnt_prev = min_cnt;
                        lru_entry_prev = iter.Key;
                    }
                }
                while (iter.MoveNext() == true);
            }

            // LimitSize only reaches this point with at least Limit entries, which is at least 2,
            // so both keys are normally found.
            if (lru_entry != null)
            {
                m_values.Remove(lru_entry);
            }

            if (lru_entry_prev != null)
            {
                m_values.Remove(lru_entry_prev);
            }
        }
    }
}
