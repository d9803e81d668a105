/*
 * Walks an IReadOnlyList<T> by index, starting one slot before the first element so that the first
 * MoveNext lands on index zero; Dispose drops the list reference.
 */
using System;
using System.Collections.Generic;

namespace brabevex.I2cApi.DotNet
{
    public partial class ReadOnlyListEnumerator<T> : System.Collections.Generic.IEnumerator<T>
    {
        /// <summary>
        /// Only meaningful after MoveNext has returned true, while m_pos lies within 0..Count-1.
        /// </summary>
        public T Current { get { return m_list[m_pos]; } }
        object System.Collections.IEnumerator.Current { get { return m_list[m_pos]; } }
        public ReadOnlyListEnumerator(IReadOnlyList<T> list) { m_pos = -1; m_list = list; }
        private void ReleaseList() { m_list = null; }
        /// <summary>
        /// Increments before comparing; with Count 2, successive calls reach positions 0, 1 and 2,
        /// returning true, true, false.
        /// </summary>
        public virtual bool MoveNext() { m_pos++; return m_pos < m_list.Count; }
        public virtual void Reset() { m_pos = -1; }
        /// <summary>
        /// Releases the list when disposing.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        { if (disposing) { ReleaseList(); } }
        /// <summary>
        /// Releases managed object resources.
        /// </summary>
        public void Dispose() { Dispose(true); System.GC.SuppressFinalize(this); }
    }
}
