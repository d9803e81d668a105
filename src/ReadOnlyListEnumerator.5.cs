using System;
using System.Collections;
using System.Collections.Generic;

namespace brabevex.I2cApi.DotNet
{
    /// <summary>
    /// Class to implement the enumerator for the IReadOnlyList interface.
    /// </summary>
    public class ReadOnlyListEnumerator<T> : IEnumerator<T>
    {
        /// <summary>
        /// Gets the element in the collection at the current position of the enumerator.
        /// </summary>
        public T Current
        {
            get
            {
                // The list's own indexer decides what happens before the first MoveNext or after
                // the last item, as no bounds check is made here.
                return _list[_pos];
            }
        }

        /// <summary>
        /// Gets the current element in the collection.
        /// </summary>
        object IEnumerator.Current
        {
            get
            {
                return _list[_pos];
            }
        }

        /// <summary>
        /// Constructor for the enumerator
        /// </summary>
        /// <param name="list">
        /// The reference to the list to be iterated
        /// </param>
        public ReadOnlyListEnumerator(IReadOnlyList<T> list)
        {
            // Start one before the first item, so the first MoveNext lands on index 0, or returns
            // false at once for an empty list.
            _pos = -1;
            _list = list;
        }

        /// <summary>
        /// Clean up after the enumeration is done
        /// </summary>
        private void ReleaseList()
        {
            _list = null;
        }

        /// <summary>
        /// Whether to move the position of enumeration
        /// </summary>
        public virtual bool MoveNext()
        {
            _pos++;
            // The position advances on every call, so once past the end this stays false until
            // Reset.
            return (_pos < _list.Count);
        }

        /// <summary>
        /// Reset the enumeartion
        /// </summary>
        public virtual void Reset()
        {
            // Same starting point as the constructor, so the next MoveNext returns index 0 again.
            _pos = -1;
        }

        /// <summary>
        /// Position of the iteration
        /// </summary>
        private int _pos;
        /// <summary>
        /// Reference to the list being iterated
        /// </summary>
        private IReadOnlyList<T> _list;



        #region Implementation of IEnumerator<T>

        protected virtual void Dispose(bool disposing)
        {
            // Only the explicit Dispose path drops the list reference.
            if (disposing)
            {
                ReleaseList();
            }
        }

        /// <summary>
        /// Release managed and unmanaged resources associated with the ReadOnlyListEnumerator
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion Implementation

    }
}
