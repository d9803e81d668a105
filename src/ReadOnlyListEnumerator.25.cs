using System;
using System.Collections.Generic;


namespace brabevex.I2cApi.DotNet
{
    /// <summary>
    /// Helper class, used for traversing IReadOnlyList exposed by I2cApi.DotNet library.
    /// </summary>
    /// <typeparam name="T">Type of the list items</typeparam>
    public partial class ReadOnlyListEnumerator<T> : IEnumerator<T>
    {
        /// <summary>
        /// Gets the current element in the collection.
        /// </summary>
        /// <returns>
        /// The current element in the collection.
        /// </returns>
        T IEnumerator<T>.Current
        {
            get { return m_list[m_pos]; }
        }
    
        /// <summary>
        /// Gets the current element in the collection.
        /// </summary>
        /// <returns>
        /// The current element in the collection.
        /// </returns>
        object System.Collections.IEnumerator.Current
        {
            get { return m_list[m_pos]; }
        }
    
    /// <summary>
        /// Initializes a new instance of the <see cref="ReadOnlyListEnumerator{T}"/> class.
        /// </summary>
        /// <param name="list">The collection that should be traversed.</param>
        public ReadOnlyListEnumerator(IReadOnlyList<T> list)
        {
            // Starting at -1 places the enumerator before the first item, so the first MoveNext
            // lands on index 0; reading Current before that call indexes -1 and fails in the
            // list's indexer.
            m_pos = -1;
            m_list = list;
        }
    
        private void Dispose_Internal()
        {
            // Dropping the reference lets the list be collected; any later MoveNext or Current
            // call then dereferences null.
            m_list = null;
        }
    
        /// <summary>
        /// Advances the enumerator to the next element of the collection.
        /// </summary>
        /// <returns>
        /// true if the enumerator was successfully advanced to the next element; false if the enumerator has passed the end of the collection.
        /// </returns>
        public virtual bool MoveNext()
        {
            ++m_pos;
            // Returns false once m_pos reaches Count; an empty list gives false on the first call,
            // and further calls keep incrementing m_pos, so Current is not valid after false.
            return m_pos < m_list.Count;
        }
    
        /// <summary>
        /// Sets the enumerator to its initial position, which is before the first element in the collection.
        /// </summary>
        public virtual void Reset()
        {
            m_pos = -1;
        }
    
        /// <summary>
        /// Called when client calls Dispose() method.
        /// </summary>
        /// <param name="disposing"><code>true</code> if called because of Dispose() method call; <code>false</code> if called by the garbage collector.</param>
        protected virtual void Dispose(bool disposing)
        {
            // The list is a managed object, so it is released only on an explicit Dispose, not
            // from a finalizer.
            if (disposing)
                this.Dispose_Internal();
        }
    
        /// <summary>
        /// Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            // Nothing is left for a finalizer to do once Dispose has run.
            GC.SuppressFinalize(this);
        }
    }
}
