/*
 * Walks an IReadOnlyList<T> by index as an IEnumerator<T>, keeping a position that starts just
 * before the first element and moves one step per MoveNext; disposing drops the list reference.
 */
using System;
using System.Collections.Generic;
using System.Collections;

namespace brabevex.I2cApi.DotNet
{
    public partial class ReadOnlyListEnumerator<T> : IEnumerator<T>
    {
        public T Current
        {
            get
            {
                // Meaningful only after MoveNext returned true; before that m_pos is -1 and is
                // passed to the indexer as is.
                return this.m_list[this.m_pos];
            }
        }

        object IEnumerator.Current
        {
            get
            {
                return this.m_list[this.m_pos];
            }
        }

        public ReadOnlyListEnumerator(IReadOnlyList<T> list)
        {
            this.m_pos  = -1;
            this.m_list = list;
        }

        private void ReleaseList()
        {
            this.m_list = null;
        }

        public virtual bool MoveNext()
        {
            // With two items, successive calls return true, true, false, and m_pos keeps growing
            // on further calls.
            this.m_pos = this.m_pos + 1;
            return this.m_pos < this.m_list.Count;
        }

        public virtual void Reset()
        {
            // Restores the constructor's start state, so the next MoveNext lands on index 0.
            this.m_pos = -1;
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Once m_list is null, MoveNext and Current have no list to read, so the
                // enumerator cannot be used after Dispose.
                this.ReleaseList();
            }
        }

        public void Dispose()
        {
            this.Dispose(true);
            System.GC.SuppressFinalize(this);
        }
    }
}
