/*
 * Walks an IReadOnlyList<T> by index from before its first element, with MoveNext advancing and
 * Current reading the list at that index.
 */
using System.Collections;
using System.Collections.Generic;

namespace brabevex.I2cApi.DotNet
{
    public partial class ReadOnlyListEnumerator<T> : IEnumerator<T>
    {
        public ReadOnlyListEnumerator(IReadOnlyList<T> list)
        {
            // Starting at -1 means the first MoveNext lands on index 0.
            m_pos = -1;
            m_list = list;
        }

        private void ReleaseList()
        {
            m_list = null;
        }

        public virtual bool MoveNext()
        {
            m_pos++;
            // For a three-item list this returns true at 0, 1 and 2, then false at 3.
            return (m_pos < m_list.Count);
        }
        public virtual void Reset()
        {
            m_pos = -1;
        }

        public T Current
        {
            get
            {
                // At -1 or Count, the list indexer receives an out-of-range index.
                return m_list[m_pos];
            }
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing) {
                // The list reference is dropped only on an explicit Dispose.
                ReleaseList();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            System.GC.SuppressFinalize(this);
        }

        object System.Collections.IEnumerator.Current
        {
            get
            {
                return m_list[m_pos];
            }
        }
    }
}
