using System;
using System.Collections;
using System.Collections.Generic;

namespace brabevex.I2cApi.DotNet {
	/// <summary>
	/// Enumerator that wraps read-only list.
	/// </summary>
	public partial class ReadOnlyListEnumerator<T> : IEnumerator<T> {

		/// <summary>
		/// Returns the element at the current position of the enumerator.
		/// </summary>
		///
		/// <returns>
		/// The element at the current position.
		/// </returns>
		public T Current_Generic {
			// Valid only after MoveNext has returned true: at the starting position of -1 or after
			// the last element the index is out of range for the list, and after Dispose the list
			// is null.
			get {
				return this.m_list[m_pos];
			}
		} // Current_Generic

		T IEnumerator<T>.Current {
			get { return Current_Generic; }
		}


		/// <summary>
		/// Returns the element at the current position of the enumerator
		/// as an object.
		/// </summary>
		///
		/// <returns>
		/// The element at the current position.
		/// </returns>
		public object Current_NonGeneric {
			get {
				return (object)this.m_list[m_pos];
			}
		} // Current_NonGeneric

		object IEnumerator.Current {
			get { return Current_NonGeneric; }
		}


		/// <summary>
		/// Constructor
		/// </summary>
		///
		/// <param name="list">
		/// List to enumerate.
		/// </param>
		public ReadOnlyListEnumerator(IReadOnlyList<T> list) {
			// Starting at -1 makes the first MoveNext land on index 0, so an empty list yields no
			// elements.
			this.m_pos = -1; // set before first element
			this.m_list = list; // initialize enumeration list
		} // ReadOnlyListEnumerator(IReadOnlyList)

		#region IEnumerator Members
		private void ReleaseList() {
			this.m_list = null;
		}

		public virtual bool MoveNext() {
			// Calling this again after the end keeps advancing the position past Count and keeps
			// returning false.
			this.m_pos++;
			return m_pos < m_list.Count;
		} // MoveNext()


		/// <summary>
		/// Sets the enumerator to its initial position, which is before
		/// the first element in the collection.
		/// </summary>
		public virtual void Reset() {
			// Only the position is reset; after Dispose the list stays released and MoveNext will
			// fail.
			this.m_pos = -1;
		} // Reset()


		/// <summary>
		/// Releases the list attached to this enumerator.
		/// </summary>
		///
		/// <param name="disposing">
		/// flag to tell whether dispose resource or not.
		/// </param>
		protected virtual void Dispose(bool disposing) {

			if(disposing)
				ReleaseList(); // discard the list
		} // Dispose()

		#region IDisposable Members
		/// <summary>
		/// Dispose the list attached with this
		/// </summary>
		public void Dispose() {
			
			Dispose(true);
			// Suppressing finalization is harmless even though this class declares no finalizer.
			GC.SuppressFinalize(this);
		} // Dispose()
		#endregion IDisposable Members
		#endregion IEnumerator Members
	} // ReadOnlyListEnumerator<T>
} // brabevex.I2cApi.DotNet
