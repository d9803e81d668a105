/*
 * Walks an IReadOnlyList by index, starting one before the first item so that the first MoveNext
 * lands on index 0; Dispose drops the list reference.
 */
namespace brabevex.I2cApi.DotNet
{

	using System.Collections.Generic;
	public class ReadOnlyListEnumerator<T> : System.Collections.Generic.IEnumerator<T>
	{
		IReadOnlyList<T> m_list;
		int m_pos;

		public ReadOnlyListEnumerator(IReadOnlyList<T> list) : base()
		{
			m_pos = -1;
			m_list = list;
		}

		private void ReleaseList()
		{
			m_list = null;
		}

		public virtual bool MoveNext()
		{
			++m_pos;
			// For a list of three items, calls give positions 0, 1, 2 (true), then 3 (false);
			// Current is only valid after a true result.
			return m_pos < m_list.Count;
		}

		public virtual void Reset()
		{
			m_pos = -1;
		}

		object System.Collections.IEnumerator.Current
		{
			get
			{
				return m_list[m_pos];
			}
		}

		T IEnumerator<T>.Current
		{
			get
			{
				return m_list[m_pos];
			}
		}

		protected virtual void Dispose(bool disposing)
		{
			if (disposing)
			{
				#region Dispose of managed resources - i.e. call .Dispose or .Close on managed member variables and derived classes here

				 ReleaseList();
				#endregion
			}
		}

		public void Dispose()
		{
			 Dispose(true);
			 System.GC.SuppressFinalize(this);
		}
	}
}
