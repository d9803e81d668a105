/*
 * Walks a read-only list by index: the position starts before the first item, MoveNext advances
 * it, Current reads the item there, and Dispose drops the list reference.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace brabevex.I2cApi.DotNet
{
    public partial class ReadOnlyListEnumerator<T> : System.Collections.Generic.IEnumerator<T>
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
            m_pos = m_pos + 1;
            // Returns false once the position reaches Count; for a two-item list, successive calls
            // yield true, true, false.
            return m_pos < m_list.Count;
        }

        public virtual void Reset()
        {
            m_pos = -1;
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
                ReleaseList();
        }

        public void Dispose()
        {
            Dispose(true);
            System.GC.SuppressFinalize(this);
        }
    }
}
