/*
 * Walks an IReadOnlyList<T> by index, keeping the current position in m_pos, which starts just
 * before the first element. Dispose drops the list reference.
 */
namespace brabevex.I2cApi.DotNet
{
    using System;
using System.Collections;
using System.Collections.Generic;

public partial class ReadOnlyListEnumerator<T> : IEnumerator<T>
    {
        public T Current
        {
            get
            {
                // Meaningful only after MoveNext returned true; otherwise index -1 or Count
                // reaches the list indexer.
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
            // With two items, MoveNext yields true, true, then false.
            this.m_pos = -1;
            this.m_list = list;
        }

        private void ReleaseList()
        {
            this.m_list = null;
        }

        public virtual bool MoveNext()
        {
            this.m_pos++;
            // Each further call still increments the position.
            return (this.m_pos < this.m_list.Count);
        }

        public virtual void Reset()
        {
            // The next MoveNext restarts at index 0.
            this.m_pos = -1;
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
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
