/*
 * Walks an IReadOnlyList<T> by index: the constructor and Reset put the position before the first
 * item, MoveNext advances it, Current reads the item there, and Dispose drops the list reference.
 */
using System;
using System.Runtime.InteropServices;
using System.Collections;
using System.Collections.Generic;

namespace brabevex.I2cApi.DotNet {
    public partial class ReadOnlyListEnumerator<T> : IEnumerator<T> {
        public T Current {
            get {
                return m_list[m_pos];
            }
        }

        object IEnumerator.Current {
            get {
                return m_list[m_pos];
            }
        }

        public ReadOnlyListEnumerator(IReadOnlyList<T> list) {
            m_pos = -1;
            m_list = list;
        }

        void ReleaseList() {
            m_list = null;
        }

        public virtual bool MoveNext() {
            // With two items, calls move the position to 0, 1, 2 and return true, true, false.
            m_pos++;
            return m_pos < m_list.Count;
        }

        public virtual void Reset() {
            m_pos = -1;
        }

        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing) {
            // Only a call with disposing true, as the public Dispose makes, releases the list.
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
