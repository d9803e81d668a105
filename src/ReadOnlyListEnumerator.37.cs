/*
 * Enumerates an IReadOnlyList<T> by index: MoveNext advances a shared position and both Current
 * properties read the element there.
 */
using System;
using System.Collections;
using System.Collections.Generic;
namespace brabevex.I2cApi.DotNet
{
	public partial class ReadOnlyListEnumerator<T> : System.Collections.Generic.IEnumerator<T>
	{
		public T Current
		{
			get
			{
				return m_list[m_pos];
			}
		}

		object IEnumerator.Current
		{
			get
			{
				return m_list[m_pos];
			}
		}

		public ReadOnlyListEnumerator(IReadOnlyList<T> list)
		{
			// Starts before the first element, so the first MoveNext lands on index 0.
			m_pos = -1;
			m_list = list;
		}

		private void ReleaseList()
		{
			m_list = null;
		}

		public virtual bool MoveNext()
		{
			m_pos++;
			// For an empty list, the first call already returns false.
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
				ReleaseList();
			}
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
	}
}
