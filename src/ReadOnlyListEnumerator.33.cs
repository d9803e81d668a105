/*
 * Walks an IReadOnlyList<T> by index: MoveNext advances a cursor that starts before the first
 * element, and Current reads the element at that cursor. Reset puts the cursor back, and Dispose
 * drops the list reference.
 */
using System;
using System.Collections.Generic;

namespace brabevex.I2cApi.DotNet
{
    public class ReadOnlyListEnumerator<T> : IEnumerator<T>
    {
        #region Fields

        private IReadOnlyList<T> m_list;
        /// <summary>
        /// Cursor into m_list; -1 means before the first element, so the first MoveNext lands on
        /// index 0.
        /// </summary>
        private int m_pos;
        #endregion

        #region Methods

        #region Initialization
        public ReadOnlyListEnumerator(IReadOnlyList<T> list)
        {
            m_pos = -1;
            m_list = list;
        }

        #endregion // Initialization

        #region Dispose

        private void dispose()
        {
            m_list = null;
        }
        protected virtual void Dispose(bool disposing)
        {
            if(disposing)
            {
                dispose();
            }
        }
        public void Dispose()
        {
            Dispose(true);
            System.GC.SuppressFinalize(this);
        }


        #endregion // Dispose        
        #region IEnumerator<T> Members

        public T Current
        {
            // Indexes the list directly, so reading before the first MoveNext or after MoveNext
            // returns false asks for index -1 or Count.
            get { return m_list[m_pos]; }
        }

        #endregion // IEnumerator<T> Members
        #region IEnumerator Members

        object System.Collections.IEnumerator.Current
        {
            get { return m_list[m_pos]; }
        }

        public virtual bool MoveNext()
        {
            m_pos++;
            // For a list of 3 items, calls return true at 0, 1 and 2, then false at 3 and on every
            // later call.
            return (m_pos < m_list.Count);
        }

        public virtual void Reset()
        {
            m_pos = -1;
        }
        #endregion // IEnumerator Members
        #endregion // Methods
    }
}
