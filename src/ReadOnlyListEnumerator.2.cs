/*
 * Walks an IReadOnlyList by index, starting before the first element, and drops its reference to
 * the list when disposed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace brabevex.I2cApi.DotNet
{
    public partial class ReadOnlyListEnumerator<T> : IEnumerator<T>
    {
        public T Current
        {
            get
            {
                return m_list[m_pos];
            }
        }

        object IEnumerator.Current
        {
            get
            {
                return m_list[m_pos];
            }
        }

        public ReadOnlyListEnumerator(IReadOnlyList<T> list)
        {
            // Setting -1 puts the cursor before the first element, so the first MoveNext lands on
            // index 0; Reset restores this same state.
            this.m_pos = -1;
            this.m_list = list;
        }

        private void ReleaseList()
        {
            m_list = null;
        }

        public virtual bool MoveNext()
        {
            m_pos++;
            // For a three-item list, successive calls return true at positions 0, 1 and 2, then
            // false at 3.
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
                // The list is released only when disposal is explicit.
                ReleaseList();
            }
        }

        public void Dispose()
        {
            Dispose(true); // as a service to those who might inherit from us
            System.GC.SuppressFinalize(this);
        }

    }
}
