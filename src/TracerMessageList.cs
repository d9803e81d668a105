using System;
using System.Collections.Generic;
using System.IO;

namespace brabevex.I2cApi.DotNet
{
	/// <summary>
	/// Kind of a raw tracer record.
	/// </summary>
	internal enum TracerMessageType
	{
		START,
		REPEATED_START,
		DATA,
		STOP
	}

	/// <summary>
	/// One raw tracer record: a start, repeated start or stop condition, or a byte (address or
	/// data) with its confirmation.
	/// </summary>
	internal sealed class TracerMessage
	{
		public TracerMessageType Type { get; set; }
		public ulong Timestamp { get; set; }
		public byte Data { get; set; }
		public TracerMessageDataConfirmation Confirmation { get; set; }
	}

	/// <summary>
	/// Store of the raw records a Tracer receives. Added records wait in a write cache until
	/// FlushWriteCache makes them visible, under the lock ParsedTracerMessageList.MutexEnter takes
	/// (this object). Records are numbered from the first one ever added: StartReferences holds
	/// the number of every start and repeated start condition (one per ParsedTraceData),
	/// CombinedStartReferences that of every start condition (one per complete message).
	/// </summary>
	public sealed class TracerMessageList : IDisposable
	{
		private List<TracerMessage> m_msgs = new List<TracerMessage>();
		private List<TracerMessage> m_write_cache = new List<TracerMessage>();
		private long m_first_element_index;
		private TracerStartReferencesList m_start_references;
		private TracerStartReferencesList m_combined_start_references;

		/// <summary>
		/// The start references are kept in temp files in the user's temp directory.
		/// </summary>
		public TracerMessageList() : this(Path.GetTempPath())
		{
		}

		/// <param name="temp_path">directory for the temp files of the start references</param>
		public TracerMessageList(string temp_path)
		{
			m_start_references = new TracerStartReferencesList(temp_path);
			m_combined_start_references = new TracerStartReferencesList(temp_path);
		}

		public TracerStartReferencesList StartReferences
		{
			get { return m_start_references; }
		}

		public TracerStartReferencesList CombinedStartReferences
		{
			get { return m_combined_start_references; }
		}

		/// <summary>
		/// Number of the last visible record; it only grows, so a change tells of new records.
		/// </summary>
		public int LastElementIndex
		{
			get { return (int) (m_first_element_index + m_msgs.Count - 1); }
		}

		internal void Add(TracerMessage msg)
		{
			m_write_cache.Add(msg);
		}

		internal TracerMessage GetElement(long element_index)
		{
			return m_msgs[(int) (element_index - m_first_element_index)];
		}

		/// <summary>
		/// Makes the records of the write cache visible and references their start conditions.
		/// </summary>
		public void FlushWriteCache()
		{
			lock (this)
			{
				foreach (TracerMessage msg in m_write_cache)
				{
					long element_index = m_first_element_index + m_msgs.Count;
					if (msg.Type == TracerMessageType.START)
						m_combined_start_references.Add(element_index);
					if (msg.Type == TracerMessageType.START || msg.Type == TracerMessageType.REPEATED_START)
						m_start_references.Add(element_index);
					m_msgs.Add(msg);
				}
				m_write_cache.Clear();
			}
		}

		/// <summary>
		/// Removes the count oldest records. A message that loses its start but keeps later
		/// records keeps its start reference, moved to its first remaining record.
		/// </summary>
		public void RemoveFront(int count)
		{
			lock (this)
			{
				m_msgs.RemoveRange(0, count);
				m_first_element_index += count;
				RemoveFront(m_start_references);
				RemoveFront(m_combined_start_references);
			}
		}

		private void RemoveFront(TracerStartReferencesList references)
		{
			if (references.Count == 0)
				return;
			if (m_msgs.Count == 0)
			{
				references.Clear();
				return;
			}
			int first = references.GetLowerBound(m_first_element_index);
			if (references[first] > m_first_element_index)
				return;
			references.RemoveFront(first);
			if (references[0] < m_first_element_index)
				references.ChangeFront(m_first_element_index);
		}

		/// <summary>
		/// Deletes the temp files of the start references.
		/// </summary>
		public void Dispose()
		{
			m_start_references.Dispose();
			m_combined_start_references.Dispose();
		}
	}
}
