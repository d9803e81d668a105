using System.Collections.Generic;

namespace brabevex.I2cApi.DotNet {
    /// <summary>
    /// Enumerates the elements of a read-only list.
    /// </summary>
    public partial class ReadOnlyListEnumerator<T> : System.Collections.Generic.IEnumerator<T> {
    
        /// <summary>
        /// Returns the current element in the list.
        /// </summary>
        /// <returns>
        /// Current element in the list.
        /// </returns>
        public T Current_Generic {
            get {
                // No bounds check: valid only after a MoveNext that returned true.
                return m_list[m_pos];
            }
        }
        
        /// <summary>
        /// Returns the current element in the list.
        /// </summary>
        /// <returns>
        /// Current element in the list.
        /// </returns>
        public object Current_NonGeneric {
            get {
                return m_list[m_pos];
            }
        }

        T System.Collections.Generic.IEnumerator<T>.Current {
            get {
                return Current_Generic;
            }
        }

        object System.Collections.IEnumerator.Current {
            get {
                return Current_NonGeneric;
            }
        }
        
        /// <summary>
        /// Constructs a new instance of brabevex.I2cApi.DotNet.ReadOnlyListEnumerator.
        /// </summary>
        /// <param name="list">
        /// List of elements to iterate.
        /// </param>
        public ReadOnlyListEnumerator(IReadOnlyList<T> list) {
            // Starts before the first element, so the first MoveNext lands on index 0. Reading
            // Current before that indexes -1.
            m_pos = -1;
            m_list = list;
        }
        
        /// <summary>
        /// Releases the reference to the enumerated list.
        /// </summary>
        private void ReleaseList() {
            m_list = null;
        }
        
        /// <summary>
        /// Returns true if our list has any more elements.
        /// </summary>
        /// <returns>
        /// True if more elements are remaining in our list, false if not.
        /// </returns>
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        public virtual bool MoveNext() {
            m_pos = m_pos + 1;
            // Keeps counting past the end; once this returns false, further calls keep returning
            // false but Current then indexes out of range. Throws after Dispose because the list
            // reference is null.
            return m_pos < m_list.Count;
        }
        
        /// <summary>
        /// Resets our list to iterate back to the first element.
        /// </summary>
        public virtual void Reset() {
            // Back to before the first element, the same as after construction; fails nothing
            // after Dispose until MoveNext reads the count.
            m_pos = -1;
        }
        
        /// <summary>
        /// Releases the enumerated list when called from Dispose().
        /// </summary>
        protected virtual void Dispose([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool disposing) {
            if (disposing) {
                // Only the list reference is dropped, so the list itself is left untouched for
                // other holders.
                ReleaseList();
            }
        }
        
        /// <summary>
        /// Public method, dispose underlying ReadOnlyListEnumerator contents and prepare for destruction.
        /// </summary>
        public void Dispose() {
            Dispose(true);
            // The class declares no finalizer here, so this only keeps a finalizer in a partial or
            // derived part from running a second cleanup.
            System.GC.SuppressFinalize(this);
        }
    }
}
