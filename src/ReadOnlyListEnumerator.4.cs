/*
 * Walks an IReadOnlyList by index, starting before the first element so the first MoveNext lands
 * on index zero; Dispose drops the list reference.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace brabevex.I2cApi.DotNet
{
    public class ReadOnlyListEnumerator<T> : IEnumerator<T>
    {
        IReadOnlyList<T> m_list;
        int m_pos;

        public ReadOnlyListEnumerator(IReadOnlyList<T> list)
        {
            m_list = list;
            // Minus one puts the cursor before the first item, as Reset does.
            m_pos = -1;
        }

        public T Current          { get { return m_list[m_pos]; } }
        object IEnumerator.Current { get { return m_list[m_pos]; } }

        private void ReleaseList()
        {
            m_list = null;
        }

        public virtual bool MoveNext()
        {
            // On an empty list the first call moves to zero and returns false.
            return ++m_pos < m_list.Count;
        }

        public virtual void Reset()
        {
            m_pos = -1;
        }

        protected virtual void Dispose(bool safe)
        {
            // Only the true path releases the list.
            if (safe)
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
