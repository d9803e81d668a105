/*
 * Walks an IReadOnlyList<T> by index, starting one position before the first element. MoveNext
 * advances the index and reports whether it is still below Count, both Current properties read the
 * element at that index, and Dispose drops the list reference.
 */
using System;
using System.Collections.Generic;
using System.Collections;

namespace brabevex.I2cApi.DotNet
{
    public partial class ReadOnlyListEnumerator<T> : System.Collections.Generic.IEnumerator<T>
    {
        public T Current_Generic
        {
            get
            {
                // Valid only after MoveNext has returned true; index -1 or Count goes straight to
                // the list's indexer.
                return m_list[m_pos];
            }
        }
        public object Current_NonGeneric
        {
            get
            {
                return m_list[m_pos];
            }
        }

        T IEnumerator<T>.Current
        {
            get { return Current_Generic; }
        }

        object IEnumerator.Current
        {
            get { return Current_NonGeneric; }
        }

        // constructors
        public ReadOnlyListEnumerator(IReadOnlyList<T> list)
        {
            m_pos = -1;
            m_list = list;
        }

        private void ReleaseList()
        {
            m_list = null;
        }

        // public methods
        public virtual bool MoveNext()
        {
            // For a two-element list, successive calls give indices 0, 1, 2 and return true, true,
            // false.
            m_pos += 1;
            return m_pos < m_list.Count;
        }

        public virtual void Reset()
        {
            // Back to -1 so the next MoveNext lands on index 0.
            m_pos = -1;
        }

        // protected methods
        protected virtual void Dispose(bool b)
        {
            // Releases the list only when called through the public Dispose.
            if (b)
            {
                ReleaseList();
            }
        }

        // public methods
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
