using System;
using System.Collections.Generic;
using System.IO;

namespace brabevex.I2cApi.DotNet
{
	/// <summary>
	/// Ascending list of record numbers; every full chunk of 1024 is kept in temp files of 1024
	/// chunks each, and only a few chunks read back are cached in memory.
	/// </summary>
	public sealed partial class TracerStartReferencesList
	{
		private const int READ_CHUNK_CACHE_SIZE = 16;

		/// <param name="temp_path">directory for the temp files</param>
		public TracerStartReferencesList(string temp_path)
		{
			m_temp_path = temp_path;
			m_temp_file_names = new Dictionary<long, string>();
			m_write_chunk_cache = new long[ITEMS_PER_CHUNK];
			m_read_chunk_cache = new CacheGeneric<long, long[]>();
			m_read_chunk_cache.Limit = READ_CHUNK_CACHE_SIZE;
		}

		~TracerStartReferencesList()
		{
			Dispose(false);
		}

		/// <summary>
		/// Removes count elements from the front and deletes every temp file that holds only
		/// removed elements.
		/// </summary>
		private void RemoveBackend(long count)
		{
			m_number_of_removed_elements += count;
			foreach (long first_element in new List<long>(m_temp_file_names.Keys))
			{
				if (first_element + ITEMS_PER_FILE <= m_number_of_removed_elements)
				{
					File.Delete(m_temp_file_names[first_element]);
					m_temp_file_names.Remove(first_element);
				}
			}
		}

		/// <summary>
		/// Closes the temp file being written and deletes all temp files.
		/// </summary>
		private void ReleaseBackend()
		{
			if (m_file_write != null)
			{
				m_file_write.Close();
				m_file_write = null;
			}
			foreach (string file_name in m_temp_file_names.Values)
				File.Delete(file_name);
			m_temp_file_names.Clear();
		}
	}
}
