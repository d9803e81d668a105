/*
 * Walks an IReadOnlyList by index from a position that starts before the first element, and drops
 * the list reference when disposed.
 */
using System;
using System.Collections.Generic;

namespace brabevex.I2cApi.DotNet
{
    public partial class ReadOnlyListEnumerator<T> : System.Collections.Generic.IEnumerator<T>
    {
        public T Current { get { return m_list[m_pos]; } }
        object System.Collections.IEnumerator.Current { get { return m_list[m_pos]; } }
        public ReadOnlyListEnumerator(IReadOnlyList<T> list) : base()
        {
            // Starting at -1 makes the first MoveNext land on index 0.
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
            // For an empty list the first call returns false, since 0 < 0 fails.
            return m_pos < m_list.Count;
        }

        public virtual void Reset()
        {
            m_pos = -1;
        }

        protected virtual void Dispose(bool disposing) { if (disposing) { ReleaseList(); } }
        public void Dispose() { Dispose(true); global::System.GC.SuppressFinalize(this); }
    }
}
