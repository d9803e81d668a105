/*
 * Walks an IReadOnlyList<T> by index: the position starts before the first element, MoveNext
 * advances it, Current reads the element there, and Reset rewinds it to the start.
 */
namespace brabevex.I2cApi.DotNet
{
	using System;
	using System.Collections;
	using System.Collections.Generic;

	public partial class ReadOnlyListEnumerator<T> : IEnumerator<T>
	{
		public T Current_Generic { get { return m_list[m_pos]; } }
		public object Current_NonGeneric { get { return m_list[m_pos]; } }

		T IEnumerator<T>.Current { get { return Current_Generic; } }
		object IEnumerator.Current { get { return Current_NonGeneric; } }

		public ReadOnlyListEnumerator(IReadOnlyList<T> list)
		{
			m_pos = -1;
			m_list = list;
		}

		private void Unmanaged_Resource_Release()
		{
			m_list = null;
		}

		public virtual bool MoveNext()
		{
			// The position grows even past the end, so each further call after the last element
			// still returns false.
			++m_pos;
			return m_pos < m_list.Count;
		}

		public virtual void Reset()
		{
			m_pos = -1;
		}

		protected virtual void Dispose(bool disposing)
		{
			if (disposing)
			{
				// Only clears the list reference held by the enumerator.
				Unmanaged_Resource_Release();
			}
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
	}
}
