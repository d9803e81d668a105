using System;
using System.Collections;
using System.Collections.Generic;

namespace brabevex.I2cApi.DotNet
{
    public class ReadOnlyListEnumerator<T> : IEnumerator<T>
    {
        IReadOnlyList<T> m_list;
        int m_pos;

        #region IEnumerator Members

        /// <summary>
        /// Valid only after MoveNext has returned true; before that the index is -1.
        /// </summary>
        public T Current => m_list[m_pos];
        object IEnumerator.Current => (object)(m_list[m_pos]);

        /// <summary>
        /// Constructor. Initialize index to -1.
        /// </summary>
        /// <param name="list"></param>
        public ReadOnlyListEnumerator(IReadOnlyList<T> list)
        {
            // Starts before the first item so the first MoveNext lands on index 0.
            m_pos = -1;
            m_list = list;
        }
        void deleteme()
        {
            m_list = null;
        }

        public virtual bool MoveNext()
        {
            m_pos = m_pos + 1;
            // An empty list makes the first call return false.
            return m_pos < m_list.Count;
        }

        public virtual void Reset()
        {
            m_pos = -1;
        }

        #endregion

        #region IDisposable Members

        /// <summary>
        /// Only the true path drops the list reference; after that, MoveNext and Current cannot
        /// read the list.
        /// </summary>
        protected virtual void Dispose(bool deleteme)
        {
            if (deleteme)
                this.deleteme();
        }

        public void Dispose()
        {
            this.Dispose(true);
            /*to tell CLRthat GC doesn' have to call the destructor of the object , sort of re-iterating that you've already done it.*/
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
