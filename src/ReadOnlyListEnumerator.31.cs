/*
 * Enumerates an IReadOnlyList<T> by index: the position starts at -1, MoveNext advances it and
 * reports whether it is still below Count, and Dispose drops the list reference.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace brabevex.I2cApi.DotNet
{
    public class ReadOnlyListEnumerator<T> : IEnumerator<T>
    {
        private IReadOnlyList<T> m_list;
        /// <summary>
        /// Index into m_list: -1 before the first MoveNext, and Count or above once past the end.
        /// </summary>
        private int m_pos;

        public T Current { get { return m_list[m_pos]; } }
        object IEnumerator.Current { get { return m_list[m_pos]; } }
        public ReadOnlyListEnumerator(IReadOnlyList<T> list) { m_pos = -1; m_list = list; }
        private void ReleaseList() { m_list = null; }
        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool MoveNext() { return (++m_pos) < m_list.Count; }
        public virtual void Reset() { m_pos = -1; }
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing) { if (disposing) { ReleaseList(); } }
        public void Dispose() { Dispose(true); GC.SuppressFinalize(this); }
    }
}
