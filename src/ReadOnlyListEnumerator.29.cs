/*
 * Walks an IReadOnlyList by index, sharing one position field among its members. MoveNext advances
 * the position and checks it against the list's Count, Current reads the element at that position,
 * Reset rewinds it, and Dispose drops the list reference.
 */
using System;
using System.Runtime;
using System.Runtime.CompilerServices;
using System.Collections.Generic;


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

        object System.Collections.IEnumerator.Current
        {
            get
            {
                return m_list[m_pos];
            }
        }

        public ReadOnlyListEnumerator(IReadOnlyList<T> list)
        {
            // Starting at -1 puts the position before the first element, so the first MoveNext
            // lands on index 0.
            this.m_pos = -1;
            this.m_list = list;
        }

        private void ReleaseList()
        {
            this.m_list = null;
        }

        public virtual bool MoveNext()
        {
            this.m_pos = (this.m_pos + 1);
            // With Count 3, successive calls return true at 0, 1 and 2, then false at 3.
            return this.m_pos < this.m_list.Count;
        }

        public virtual void Reset()
        {
            this.m_pos = -1;
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The list reference is cleared only on the disposing path.
                this.ReleaseList();
            }
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
