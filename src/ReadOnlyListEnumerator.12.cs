/*
 * Enumerates a read-only list by index, starting the position at -1 so that the first MoveNext
 * reaches element 0, and disposing drops the list reference.
 */
using System;
using System.Collections;
using System.Collections.Generic;
namespace brabevex.I2cApi.DotNet {
	public partial class ReadOnlyListEnumerator<T> : IEnumerator<T> {
		public T Current {
			get {
				// This read only makes sense after MoveNext has returned true.
				return this.m_list[this.m_pos];
			}
		}
		object IEnumerator.Current {
			get {
				return (object)this.m_list[this.m_pos];
			}
		}
		public ReadOnlyListEnumerator(IReadOnlyList<T> list) {
			this.m_pos = -1;
			this.m_list = list;
		}
		private void ReleaseList() {
			this.m_list = null;
		}
		public virtual bool MoveNext() {
			// The position advances before the check, so a three-item list returns true at
			// positions 0, 1 and 2 and false at 3.
			this.m_pos++;
			return this.m_pos < this.m_list.Count;
		}
		public virtual void Reset() {
			this.m_pos = -1;
		}
		protected virtual void Dispose(bool disposing) {
			if(disposing) {
				this.ReleaseList();
			}
		}
		public void Dispose() {
			this.Dispose(true);
			System.GC.SuppressFinalize((object)this);
		}
	}
}
