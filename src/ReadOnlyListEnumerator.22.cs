/*
 * Walks a read-only list by index. The position starts before the first element, MoveNext advances
 * it and reports whether it is still in range, and Current reads the element at that position.
 * Disposing drops the list reference.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Resources;
using System.Runtime.InteropServices;
using System.Security;
using System.Windows.Forms;
using brabevex.I2cApi.DotNet;

#pragma warning disable 1591

namespace brabevex.I2cApi.DotNet
{
    #region ReadOnlyListEnumerator Class

    public partial class ReadOnlyListEnumerator<T> : IEnumerator<T>
    {
        public ReadOnlyListEnumerator(IReadOnlyList<T> list)
        {
            // Starting at -1 means the first MoveNext lands on index 0.
            m_pos = -1;
            m_list = list;
        }

        public T Current
        {
            get { return m_list[m_pos]; }
        }

        Object IEnumerator.Current
        {
            get { return m_list[m_pos]; }
        }

        private void ReleaseList()
        {
            m_list = null;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool MoveNext()
        {
            m_pos++;
            // For a list of 3, successive calls return true at positions 0, 1 and 2, then false at
            // 3.
            return (m_pos < m_list.Count);
        }

        public virtual void Reset()
        {
            m_pos = -1;
        }

        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] Boolean disposing)
        {
            if (disposing)
            {
                ReleaseList();
            }
        }

        public void Dispose()
        {
            Dispose((bool)true);
            GC.SuppressFinalize((object)this);
        }
    }
    #endregion
}
