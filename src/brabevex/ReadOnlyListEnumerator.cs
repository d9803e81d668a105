using System;
using System.Runtime.InteropServices;
using System.Collections.Generic;


namespace brabevex {
	namespace I2cApi {
		namespace DotNet {
			//--------------------------------------------------------------------------------------------------
			/// <summary>
			/// This class enumerates the elements of a read-only list, starting before
			/// the first element.
			/// </summary>
			/// <typeparam name="T">The managed return type for each element.</typeparam>

			public partial class ReadOnlyListEnumerator<T> : System.Collections.Generic.IEnumerator<T> {
				//------------------------------------------------------------------------
				/// <summary>
				/// Implementation of method IEnumerator&lt;T&gt;.get_Current_Generic, gets the element at the current position.
				/// </summary>
				/// <returns>The element at the current position of the enumeration</returns>
				//------------------------------------------------------------------------
				public
				T get_Current_Generic() {
					// The index is not checked, so this is only valid after MoveNext has returned
					// true; at -1 or at Count the list's own indexer decides what happens.
					return m_list[m_pos];
				}//get_Current_Generic
				//------------------------------------------------------------------------
				/// <summary>
				/// Implementation of method IEnumerator.get_Current_NonGeneric, gets the element at the current position.
				/// </summary>
				/// <returns>The element at the current position of the enumeration</returns>
				//------------------------------------------------------------------------
				public
				object get_Current_NonGeneric() {
					return m_list[m_pos];
				}//get_Current_NonGeneric

				T System.Collections.Generic.IEnumerator<T>.Current {
					get { return get_Current_Generic(); }
				}

				object System.Collections.IEnumerator.Current {
					get { return get_Current_NonGeneric(); }
				}

				/// <summary>
				/// A ReadOnlyListEnumerator for a read-only list.
				/// </summary>
				/// <param name="list">The underlying collection.</param>
				//------------------------------------------------------------------------
				public ReadOnlyListEnumerator(IReadOnlyList<T> list) {
					// -1 means before the first element, so the first MoveNext lands on index 0.
					this.m_pos = -1;
					this.m_list = list;
				}//constructor

				private void ReleaseList() {
					// After this, MoveNext and Current must not be called, since both read the
					// list.
					m_list = null;
				}//ReleaseList

				//------------------------------------
				// Implements IEnumerator.MoveNext, the current position of the enumerator to the
				// next element of the collection.
				//------------------------------------
				[return: MarshalAs(UnmanagedType.U1)]
				public virtual
				bool MoveNext() {
					m_pos++;
					// Each call advances even past the end, so the result stays false once the
					// list is exhausted; on an empty list the first call moves to 0 and returns
					// false because 0 is not below a Count of 0.
					return (m_pos < m_list.Count);
				}//MoveNext
				//------------------------------------
				// Implements IEnumerator.Reset, sets the enumerator to its initial position, which is before the first element in the collection.
				//------------------------------------
				public virtual void Reset() {
					// The next MoveNext starts again at index 0.
					m_pos = -1;
				}//Reset

				/// <summary>
				/// Release all the resources associated with this object.
				/// </summary>
				//------------------------------------
				protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool Disposing) {
					// The list is released only on an explicit Dispose call, not on the finalizer
					// path.
					if (Disposing) {
						//release the reference to the list.
						ReleaseList();
					}
				}//Dispose - stage 1
				public void Dispose() {
					Dispose(true);
					// Cleanup is already done here, so the garbage collector need not finalize
					// this object.
					GC.SuppressFinalize(this);
				}//Dispose	- stage 0
			}//class ReadOnlyListEnumerator
		} //end namespace DotNet
	} //end namespace I2cApi
} //end namespace brabevex
