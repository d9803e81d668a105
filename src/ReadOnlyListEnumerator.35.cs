/*
 * Walks an IReadOnlyList<T> by index: MoveNext advances a position and checks it against Count,
 * Current reads the list there, and Dispose drops the list reference.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace brabevex.I2cApi.DotNet
{
    public partial class ReadOnlyListEnumerator<T> : IEnumerator<T>
    {
        public T Current
        {
            get { return m_list[m_pos]; }
        }
        
        object IEnumerator.Current
        {
            get { return (object)m_list[m_pos]; }
        }

        public ReadOnlyListEnumerator(IReadOnlyList<T> list)
        {
            // -1 puts the cursor before the first element, so the first MoveNext lands on index 0.
            this.m_pos = -1;
            this.m_list = list;
        }
        
        private void ReleaseList()
        {
            this.m_list = null;
        }
        
        public virtual bool MoveNext()
        {
            this.m_pos = this.m_pos + 1;
            // With three items, calls return true at positions 0, 1 and 2, then false at 3.
            return this.m_pos < this.m_list.Count;
        }

        public virtual void Reset()
        {
            this.m_pos = -1;
        }
        
        protected virtual void Dispose(bool disposing)
        {
            if (disposing) {
                this.ReleaseList();
            }
        }
        
        public void Dispose() {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
    
}
