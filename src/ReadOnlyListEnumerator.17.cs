/*
 * Walks an IReadOnlyList<T> by index, starting before the first element at -1. MoveNext advances
 * and reports whether the index is still below Count, and both Current properties read the list at
 * that index. Dispose drops the list reference.
 */
using System;
using System.Collections.Generic;

namespace brabevex.I2cApi.DotNet
{
	public partial class ReadOnlyListEnumerator<T> : IEnumerator<T>
	{
		#region IEnumerator
		public T Current_Generic
		{
			// Only meaningful after MoveNext returned true; at -1 or Count the list indexer gets
			// an out-of-range index.
			get { return m_list[m_pos]; }
		}
		public object Current_NonGeneric
		{
			get { return m_list[m_pos]; }
		}
		T IEnumerator<T>.Current
		{
			get { return Current_Generic; }
		}
		object System.Collections.IEnumerator.Current
		{
			get { return Current_NonGeneric; }
		}
		#endregion IEnumerator

		public ReadOnlyListEnumerator(IReadOnlyList<T> list)
		{
			m_pos = -1;
			m_list = list;
		}

		private void Empty()
		{
			m_list = null;
		}
		public virtual bool MoveNext()
		{
			m_pos = m_pos + 1;
			// For example, with Count 2, calls return true, true, false, then keep returning false
			// as m_pos grows.
			return (m_pos < m_list.Count);
		}
		public virtual void Reset()
		{
			m_pos = -1;
		}

		protected virtual void Dispose(bool disposing)
		{
			if (disposing)
			{
				// After this, MoveNext dereferences a null m_list.
				Empty();
			}
		}

		public void Dispose()
		{
			Dispose(true);
			System.GC.SuppressFinalize(this);
		}
	}
}
