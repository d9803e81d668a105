/*
 * Walks an IReadOnlyList<T> by index: both Current properties read the element at the position
 * that MoveNext advances, and Dispose drops the list reference.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace brabevex.I2cApi.DotNet
{
	public partial class ReadOnlyListEnumerator<T> : IEnumerator<T>
	{
		public T Current_Generic
		{
			get
			{
				return this.m_list[this.m_pos];
			}
		}

		public object Current_NonGeneric
		{
			get
			{
				return this.m_list[this.m_pos];
			}
		}

		T IEnumerator<T>.Current
		{
			get
			{
				return this.Current_Generic;
			}
		}

		object IEnumerator.Current
		{
			get
			{
				return this.Current_NonGeneric;
			}
		}

		public ReadOnlyListEnumerator(IReadOnlyList<T> list)
		{
			// Starts one before the first element, so the first MoveNext lands on index 0.
			this.m_pos = -1;
			this.m_list = list;
		}

		private void ReleaseList()
		{
			this.m_list = null;
		}

		public virtual bool MoveNext()
		{
			int pos = this.m_pos + 1;
			this.m_pos = pos;
			// For a two-item list, calls yield positions 0 and 1 (true), then 2 (false).
			return pos < this.m_list.Count;
		}

		public virtual void Reset()
		{
			this.m_pos = -1;
		}

		protected virtual void Dispose(bool disposing)
		{
			if (disposing)
			{
				this.ReleaseList();
			}
		}

		public void Dispose()
		{
			this.Dispose(true);
			GC.SuppressFinalize(this);
		}
	}
}
