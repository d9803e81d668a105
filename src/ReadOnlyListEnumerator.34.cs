/*
 * Walks a read-only list by index, starting at -1 so that the first MoveNext lands on item 0;
 * Reset returns to that start, and Dispose drops the list reference.
 */
using System;
using System.Collections.Generic;

namespace brabevex.I2cApi.DotNet
{
    public partial class ReadOnlyListEnumerator<T> : IEnumerator<T>
    {
        public T Current { get { return m_list[m_pos]; } }

        object System.Collections.IEnumerator.Current { get { return m_list[m_pos]; } }

        public ReadOnlyListEnumerator(IReadOnlyList<T> list) { m_pos = -1; m_list = list; }

        private void ReleaseList() { m_list = null; }

        public virtual bool MoveNext()
        {
            m_pos = m_pos + 1;
            // With 3 items, the fourth call moves to index 3 and returns false; Current is meant
            // for use only after a true result.
            return m_pos < m_list.Count;
        }

        public virtual void Reset() { m_pos = -1; }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                ReleaseList();
            }
        }
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
