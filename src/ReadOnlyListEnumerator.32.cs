using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

namespace brabevex.I2cApi.DotNet
{
    /// <summary>
    /// Read-only enumerator class that facilitates
    /// enumeration of list-type objects.
    /// </summary>
    /// <typeparam name="T">The object type that the list contains.</typeparam>
    public partial class ReadOnlyListEnumerator<T>: IEnumerator<T>
    {
        #region IEnumerator<T> Members

        /// <summary>
        /// Gets an object of type T in the unenumerated collection
        /// that is being enumerated.
        /// </summary>
        /// <value>
        /// The current element in the collection being enumerated.
        /// </value>
        public T Current_Generic
        {
            get { return m_list[m_pos]; }
        }

        /// <summary>
        /// Returns an object from the unenumerated collection that is being enumerated.
        /// </summary>
        /// <value>The current element in the collection in non-generic form.</value>
        public object Current_NonGeneric
        {
            get { return m_list[m_pos]; }
        }

        /// <summary>
        /// Explicit implementations forward to the public properties so both interface forms read
        /// the same element.
        /// </summary>
        T IEnumerator<T>.Current
        {
            get { return Current_Generic; }
        }

        object IEnumerator.Current
        {
            get { return Current_NonGeneric; }
        }

        /// <summary>
        /// Constructs a list enumerator from a specified list.
        /// </summary>
        /// <param name="list">
        /// An object that implements <see cref="IReadOnlyList{T}"/> that contains the 
        /// list objects to be enumerated.
        /// </param>
        public ReadOnlyListEnumerator(IReadOnlyList<T> list)
        {
            // Starts one before the first element, so the first MoveNext lands on index 0; reading
            // Current before that call indexes the list at -1.
            m_pos = -1;
            m_list=list;
        }

        /// <summary>
        /// Disposes of the enumerator by deallocating the internal
        /// reference to the source list.
        /// </summary>
        private void Dispose_Provider()
        {
            // After this, MoveNext dereferences a null list, so the enumerator cannot be used once
            // disposed.
            m_list = null;
        }

        /// <summary>
        /// Moves to the next element in the enumeration.
        /// </summary>
        /// <returns>
        /// <see langword="true"/> if the method successfully moved to the next
        /// collection member; otherwise <see langword="false"/> if there
        /// are no more members of the collection to be enumerated.
        /// </returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool MoveNext()
        {
            m_pos++;
            // The position keeps advancing past the end on repeated calls, so for a list of 3
            // items a fourth call leaves m_pos at 3 and returns false, and later calls keep
            // returning false.
            return (m_pos < m_list.Count);
        }

        /// <summary>
        /// Resets the enumeration.
        /// </summary>
        public virtual void Reset()
        {
            // Restores the constructor's starting state so enumeration can run again over the same
            // list.
            m_pos = -1;
        }


        /// <summary>
        /// Disposes of the enumerator.
        /// </summary>
        /// <param name="disposing">
        /// A value signifying whether the class user requests lower-level disposal
        /// support on top of managed deallocation.
        /// </param>
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)]bool disposing)
        {
            // Releasing the list reference only happens on an explicit Dispose call, not from a
            // finalizer path.
            if (disposing)
            {
                this.Dispose_Provider();
            }
        }

        /// <summary>
        /// Disposes of the enumerator.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            // The shown code defines no finalizer, so this call only stops finalization that a
            // derived class might add.
            GC.SuppressFinalize(this);
        }

        #endregion
    }
}
