#if !I2CAPI_NET20
using System.Diagnostics.CodeAnalysis;
#endif // !I2CAPI_NET20
using System.Runtime.InteropServices;
using System;
using System.Collections.Generic;

namespace brabevex.I2cApi.DotNet
{
    /// <summary>
    /// An enumerator for a read-only list.
    /// </summary>
    public partial class ReadOnlyListEnumerator<T> : System.Collections.Generic.IEnumerator<T>
    {
#if !I2CAPI_NET20
        [ExcludeFromCodeCoverage]
#endif // !I2CAPI_NET20
        public T get_Current_Generic() { return m_list[m_pos]; }
#if !I2CAPI_NET20
        [ExcludeFromCodeCoverage]
#endif // !I2CAPI_NET20
        public object get_Current_NonGeneric() { return m_list[m_pos]; }

        T IEnumerator<T>.Current { get { return get_Current_Generic(); } }

        object System.Collections.IEnumerator.Current { get { return get_Current_NonGeneric(); } }

        /// <summary>
        /// Initializes a new instance of the ReadOnlyListEnumerator class.
        /// </summary> 
        /// <param name="list">The list to enumerate.</param> 
        public ReadOnlyListEnumerator(IReadOnlyList<T> list)
        {
            m_pos = -1;
            m_list = list;
        }

        private void ReleaseList() { m_list = null; }

        /// <summary>
        /// Advances the enumerator to the next element of the list.
        /// </summary> 
        /// <returns>true if the enumerator points to an element; false if the end of the list has been passed.</returns>
        [return:MarshalAs(UnmanagedType.U1)]
        public virtual bool MoveNext()
        {
            m_pos = m_pos + 1;
            return m_pos < m_list.Count;
        }

        /// <summary>
        /// Resets the internal enumerator state to the beginning of the list.
        /// </summary> 
        public virtual void Reset()
        {
            m_pos = -1;
        }

        /// <summary>
        /// The Dispose function. Can be overwritten by extending classes. Releases the reference to the list when disposing.
        /// </summary> 
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            { ReleaseList(); }
        }
        /// <summary>
        /// Sets the object to be done with cleanup.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            System.GC.SuppressFinalize(this);
        }
    }
}
