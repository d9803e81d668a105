/*
 * Walks an IReadOnlyList<T> by index: the position starts at -1, MoveNext advances it and checks
 * it against Count, Current reads that item, and Reset rewinds it.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace brabevex.I2cApi.DotNet
{
    /// <summary>
    /// Class describing ReadOnlyListEnumerator
    /// </summary>
    public partial class ReadOnlyListEnumerator<T> : IEnumerator<T>
    {
        /// <summary>
        /// Meaningful only after MoveNext has returned true.
        /// </summary>
        public T Current => m_list[m_pos];
        object IEnumerator.Current => m_list[m_pos];

        public ReadOnlyListEnumerator(IReadOnlyList<T> list)
        {
            m_pos = -1;
            m_list = list;
        }

        private void ClearList()
        {
            m_list = null;
        }

        public virtual bool MoveNext()
        {
            m_pos += 1;
            // With two items, successive calls reach positions 0, 1 and 2 and return true, true,
            // false.
            return (m_pos < m_list.Count);
        }

        public virtual void Reset()
        {
            // Back to -1 so the next MoveNext lands on index 0.
            m_pos = -1;
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                ClearList();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
