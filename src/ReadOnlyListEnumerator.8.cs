/*
 * Enumerates an IReadOnlyList<T> by index, with the position starting one before the first
 * element. MoveNext advances the position and reports whether it is still below Count, and Current
 * reads the element at that position. Disposing drops the list reference.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace brabevex.I2cApi.DotNet
{
	public partial class
		ReadOnlyListEnumerator<T> :
		IEnumerator<T>
	{
		#region constructor - from_list

		public ReadOnlyListEnumerator(IReadOnlyList<T> list)
		{
			// Starting at -1 makes the first MoveNext land on index 0.
			m_pos = -1;
			m_list = list;
		}

		#endregion

		#region IEnumerator<T>

		public T
		Current
		{
			get { return m_list[m_pos]; }
		}

		#endregion

		#region IEnumerator

		object IEnumerator.Current
		{
			get { return m_list[m_pos]; }
		}

		#endregion

		#region private

		private void
		ReleaseList()
		{
			m_list = null;
		}

		#endregion
		#region enumeration

		public virtual bool
		MoveNext()
		{
			m_pos++;
			// With three items, the fourth call sets the position to 3 and returns false.
			return (m_pos < m_list.Count) ;
		}

		public virtual void
		Reset()
		{
			m_pos = -1;
		}

		#endregion
		#region IDisposable

		protected virtual void
		Dispose(bool disposing)
		{
			if(disposing) {
				ReleaseList();
			}
		}

		public void
		Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		} 

		#endregion
	} // ReadOnlyListEnumerator<T>
} // brabevex.I2cApi.DotNet
