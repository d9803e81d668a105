/*
 * Enumerates an IReadOnlyList<T> by index: MoveNext advances a position that starts before the
 * first element, and both Current properties read the list at that position. Disposing drops the
 * list reference.
 */
using System.Collections;
using System.Collections.Generic;

namespace brabevex.I2cApi.DotNet
{
    public partial class ReadOnlyListEnumerator<T> : IEnumerator<T>
    {
        public T Current
        {
            get { return m_list[m_pos]; }
        }

        object IEnumerator.Current
        {
            get { return m_list[m_pos]; }
        }

        public ReadOnlyListEnumerator(IReadOnlyList<T> list)
            : base()
        {
            // Start before index 0 so the first MoveNext reaches element 0.
            m_pos = -1;
            m_list = list;
        }

        private void ReleaseList()
        {
            m_list = null;
        }

        public virtual bool MoveNext()
        {
            // With three elements, calls return true at positions 0, 1 and 2, then false at 3.
            m_pos++;
            return m_pos < m_list.Count;
        }

        public virtual void Reset()
        {
            m_pos = -1;
        }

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
            System.GC.SuppressFinalize(this);
        }
    }
}
