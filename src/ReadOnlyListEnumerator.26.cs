/*
 * Walks an IReadOnlyList<T> by index: the position starts before the first item, MoveNext advances
 * it and reports whether it is below Count, and Current reads that item.
 */
using System.Collections;
using System.Collections.Generic;

namespace brabevex.I2cApi.DotNet {

    public partial class ReadOnlyListEnumerator<T>
        : IEnumerator<T>
    {
        public T Current
        {
            get { return m_list[m_pos]; }
        }
        object IEnumerator.Current
        {
            get { return m_list[m_pos]; }
        }
        public ReadOnlyListEnumerator(IReadOnlyList<T> list) {
            m_pos = -1 ;
            m_list = list ;
        }
        private void ReleaseList()
        {
            m_list = null ;
        }
        public virtual bool MoveNext()
        {
            // Incrementing before the check makes the first call land on index 0; with two items,
            // calls return true, true, false.
            this.m_pos = this.m_pos + 1 ;

            return (this.m_pos < this.m_list.Count) ;
        }
        public virtual void Reset()
        {
            m_pos = -1 ;
        }
        protected virtual void Dispose(bool disposing)
        {
            if( disposing ) {
                // Only explicit disposal drops the list reference.
                this.ReleaseList() ;
            }
        }
        public void Dispose()
        {
            Dispose(true) ;
            System.GC.SuppressFinalize(this) ;
        }
    }
}
