/*
 * Walks an IReadOnlyList by index, yielding elements in order through Current; MoveNext advances a
 * position that starts before the first element, Reset rewinds it, and Dispose drops the list
 * reference.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Xml.Serialization;

namespace brabevex.I2cApi.DotNet
{
	/// <summary>
	/// Summary description for ReadOnlyListEnumerator.
	/// </summary>
	public partial class ReadOnlyListEnumerator<T> : IEnumerator<T>
	{
		private IReadOnlyList<T> m_list;
		/// <summary>
		/// Starts at -1 so the first MoveNext lands on index 0.
		/// </summary>
		private int m_pos;

		public T Current
		{
			get
			{
				// Valid only after MoveNext returned true; before that, index -1 is out of range.
				return m_list[m_pos];
			}
		}

		object System.Collections.IEnumerator.Current
		{
			get
			{
				return m_list[m_pos];
			}
		}

		public ReadOnlyListEnumerator(IReadOnlyList<T> list)
		{
			m_pos	= -1;
			m_list 	= list;
		}
		
		void ReleaseManaged()
		{
			// release any resources allocated by this class
			m_list	= null;
		}

		[return:MarshalAs(UnmanagedType.U1)]
		public virtual bool MoveNext()
		{
			m_pos++;
			// For an empty list the first call returns false.
			return m_pos < m_list.Count;
		}

		public virtual void Reset()
		{
			m_pos	= -1;
		}

		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if( disposing )
			{
				ReleaseManaged();
			}
		}

		public void Dispose()
		{
			this.Dispose(true);
			GC.SuppressFinalize(this);
		}

	}
}
