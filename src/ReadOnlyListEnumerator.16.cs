using System;
using System.Collections.Generic;

namespace brabevex.I2cApi.DotNet
{
    /// <summary>
    /// An enumerator over the elements of an ~IReadOnlyList.
    /// 
    /// The ~Dispose() method should be called when the iteration loop is
    /// exited, which releases the reference to the list:
    /// <pre>
    ///  using (ReadOnlyListEnumerator)
    ///  {
    ///      // use it
    ///  }
    /// </pre>
    /// </summary>
    /// <typeparam name="T">The type of value being represented by the list data source.</typeparam>
    public class ReadOnlyListEnumerator<T>: IEnumerator<T>
    {
        #region Constructor

        protected int m_pos;
        protected IReadOnlyList<T> m_list;
        /// <summary>
        /// Constructor for the ~ReadOnlyListEnumerator<T> class.
        /// </summary>
        /// <param name="list">The ~IReadOnlyList to enumerate over.</param>
        public ReadOnlyListEnumerator(IReadOnlyList<T> list)
        {
            // Start one before the first item, so the first MoveNext lands on index 0 and a list
            // of zero items ends at once.
            this.m_pos = -1;
            this.m_list = list;
        }

        #endregion

        #region IEnumerator Implementation

        ///////////////////////////////////////////////////////////////////////////
        /// <summary>
        /// Clears the reference to the ~IReadOnlyList. This is used by
        /// ~Dispose() only. The ~m_list reference is a shared reference and
        /// doesn't need to be disposed, just severed.
        /// </summary>
        private
         void ClearList()
        {
            m_list = null;
        }

        /// <summary>
        /// Advances the iterator to the next element of the list.
        /// </summary>
        /// <returns>True while the new position is within the list.</returns>
        public virtual bool MoveNext()
        {
            // Increments first, then compares; the position keeps growing past Count on repeated
            // calls, so a call after the end still returns false. Throws if called after Dispose,
            // since the list is null then.
            return ((this.m_pos = m_pos + 1) < m_list.Count);
        }

        /// <summary>
        /// Resets the index (the position state) of the iterator.
        /// </summary>
        public virtual void Reset()
        {
            // Back to -1, so the next MoveNext restarts at index 0.
            this.m_pos = -1;
        }

        /// <summary>
        /// The current value of the element that the iterator references. This
        /// property only works after the ~MoveNext() method has been called.
        /// </summary>
        /// <returns>Returns the element at the current index of the iterator</returns>
        public T Current
        {
            get
            {
                // No range check: reading before MoveNext (index -1) or after the end is passed
                // straight to the list indexer.
                return this.m_list[m_pos];
            }
        }

        Object System.Collections.IEnumerator.Current
        {
            get
            {
                return this.m_list[m_pos];
            }
        }
        #endregion

        #region IDisposable Implementation

        /// <summary>
        /// Releases the reference to the list.
        /// </summary>
        /// <param name="disposing">
        /// True when called by the IDisposable.Dispose() method.
        /// </param>
        protected
         virtual void Dispose(bool disposing)
        {
            // The list is only cleared when disposing is true.
            if (disposing)
            {
                this.ClearList();
            }
        }

        public
         void Dispose()
        { 
            Dispose(true);
            // Only managed state is released; this tells the runtime not to finalize an instance
            // already disposed.
            System.GC.SuppressFinalize(this);
        }

        #endregion
    }
}
