using System;
using System.Collections;
using System.Collections.Generic;

namespace brabevex.I2cApi.DotNet
{
    /// <summary>
    /// This class helps to impement type save enumerators for read only lists.
    /// Note: A read only list is a list that is read only in regard of the stored 
    /// elements.
    /// </summary>
    public partial class ReadOnlyListEnumerator<T> : System.Collections.Generic.IEnumerator<T>
    {
        /// <summary>
        /// Valid only after MoveNext has returned true; before the first MoveNext or after Reset
        /// the position is -1, and past the end it equals Count, so the indexer is given an
        /// out-of-range position.
        /// </summary>
        public T Current { get { return m_list[m_pos]; } }

        object IEnumerator.Current {
            get {return m_list[m_pos];}
        }

        /// <summary>
        /// This constructor takes a reference to a read only list and remembers it
        /// in an internal member.
        /// </summary>
        /// <param name="list">The list to enumerate over.</param>
        public ReadOnlyListEnumerator(IReadOnlyList<T> list) {
            // Starting at -1 means the first MoveNext lands on element 0, as IEnumerator requires.
            m_pos = -1;
            m_list = list;
        }

        /// <summary>
        /// The Dispose method releases the reference to the enumerated list.
        /// </summary>
        private void Dispose_() {
            m_list = null;
        }

        /// <summary>
        /// The MoveNext method is used to move to the next element in
        /// the list. It does not return the next element.
        /// </summary>
        /// <returns>True if the operation succeeded, otherwise false.
        /// There most probable is no next element.</returns>
        public virtual bool MoveNext() {
            // The position is incremented even when this returns false, so repeated calls keep
            // moving it further past the end. An empty list returns false at once. After Dispose
            // the list reference is null and this call throws.
            return ++m_pos < m_list.Count;
        }

        /// <summary>
        /// The Reset method puts the current element pointer onto
        /// the head of the list, as if the enumeration had just started.
        /// </summary>
        public virtual void Reset() {
            // Puts the position back to -1, so the next MoveNext starts again at element 0.
            m_pos = -1;
        }

        /// <summary>
        /// The Dispose method will release all used resources.
        /// </summary>
        protected virtual void Dispose(bool disposing) {
            // Only the explicit Dispose path drops the list reference.
            if (disposing) Dispose_();
        }

        /// <summary>
        /// Dispose().
        /// The Dispose method will release all used resources. 
        /// </summary>
        public void Dispose() {
            Dispose(true);
            GC.SuppressFinalize(this);	// don't let GC call Finalize function
        }
    }
}
