/*
 * Walks an IReadOnlyList<T> by index: MoveNext advances a position, Current reads the list there,
 * and Dispose drops the list reference.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace brabevex.I2cApi.DotNet {
    public partial class ReadOnlyListEnumerator<T> : IEnumerator<T> {
        public ReadOnlyListEnumerator(IReadOnlyList<T> list) {
            // Starting at -1 means the first MoveNext lands on index 0.
            m_pos = -1;
            m_list = list;
        }

        public T Current {
            get { return m_list[m_pos]; }
        }

        object IEnumerator.Current {
            get { return m_list[m_pos]; }
        }

        private void ReleaseList() { m_list = null; }

        public virtual bool MoveNext() {
            m_pos += 1;
            // For an empty list, the first call returns false.
            return (m_pos < m_list.Count);
        }

        public virtual void Reset() {
            m_pos = -1;
        }

        protected virtual void Dispose(bool disposing) {
            if (disposing) {
                ReleaseList();
            }
        }

        public void Dispose() {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
