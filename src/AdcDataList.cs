/*
 * Keeps ADC captures with their settings and timestamps in memory, and the SDA and SCL sample
 * bytes of each capture in two temporary files. Add writes the files. get_Item reads them back
 * into a new AdcData that it stores in an index-keyed cache. RemoveRange deletes the files and
 * empties that cache. The timestamp lookups scan the in-memory items and assume rising start
 * timestamps, and Dispose removes every item, deleting all of its files.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.IO;

namespace brabevex.I2cApi.DotNet
{

public sealed partial class AdcDataList : IReadOnlyList<AdcData>, IDisposable
{
    #region nested
    /// <summary>
    /// One capture without its samples; the two file names lead to the temporary files that hold
    /// them.
    /// </summary>
    private sealed class InternalItem
    {
        public string file_name_sda = default(string);
        public string file_name_scl = default(string);
        public ulong timestamp_start = default(ulong);
        public ulong timestamp_stop = default(ulong);
        public byte data_max = default(byte);
        public uint sampling_rate = default(uint);
        public ushort pretrigger = default(ushort);
    }
    #endregion nested

    private List<InternalItem> m_data = default(List<InternalItem>);
    /// <summary>
    /// Keyed by list position, so any removal that shifts positions must clear it.
    /// </summary>
    private CacheGeneric<int, AdcData> m_cache = default(CacheGeneric<int, AdcData>);

    public AdcDataList()
    {
        m_data = new List<InternalItem>();
        m_cache = new CacheGeneric<int, AdcData>();
        m_cache.Limit = 20;
        m_cache.DisposeValues = true;
    }

    private void DisposeManaged()
    {
        ReleaseResources();
    }

    private void ReleaseResources()
    {
        // Clear runs first because it reads Count from m_data, which is nulled below; a second
        // Dispose finds it null and has nothing left to release.
        if (m_data == null)
            return;
        Clear();
        {
            var disposable = m_data as IDisposable;
            if (disposable != null)
            {
                disposable.Dispose();
            }
        }
        m_data = null;
        {
            var disposable = m_cache;
            if (disposable != null)
            {
                disposable.Dispose();
            }
        }
        m_cache = null;
    }

    public void Clear()
    {
        this.RemoveRange(0, this.Count);
    }

    public AdcData get_Item(int index)
    {
        // A null from the cache is a miss: the capture is rebuilt from the item and both files are
        // read in full, which throws if a file is gone.
        AdcData v = m_cache[index];
        if (v == null)
        {
            InternalItem l_v = m_data[index];
            v = new AdcData();
            v.DataMax = l_v.data_max;
            v.Pretrigger = l_v.pretrigger;
            v.SamplingRate = l_v.sampling_rate;
            v.TimestampStart = l_v.timestamp_start;
            v.TimestampStop = l_v.timestamp_stop;
            v.DataScl = File.ReadAllBytes(l_v.file_name_scl);
            v.DataSda = File.ReadAllBytes(l_v.file_name_sda);
            m_cache.Add(index, v);
        }
        return v;
    }

    /// <summary>
    /// Appends a capture; its SDA and SCL samples go into two new temporary files.
    /// </summary>
    internal void Add(AdcData adc_data)
    {
        // Appending shifts no position, so the cache stays valid and is not cleared.
        InternalItem item = new InternalItem();
        item.file_name_sda = Path.GetTempFileName();
        File.WriteAllBytes(item.file_name_sda, adc_data.DataSda);
        item.file_name_scl = Path.GetTempFileName();
        File.WriteAllBytes(item.file_name_scl, adc_data.DataScl);
        item.timestamp_start = adc_data.TimestampStart;
        item.timestamp_stop = adc_data.TimestampStop;
        item.data_max = adc_data.DataMax;
        item.sampling_rate = adc_data.SamplingRate;
        item.pretrigger = adc_data.Pretrigger;
        m_data.Add(item);
    }

    /// <summary>
    /// Removes count captures from index on and deletes their files. The cache is emptied, as the
    /// positions of the later items change.
    /// </summary>
    public void RemoveRange(int index, int count)
    {
        // GetRange checks the range before any file is deleted, so a bad index or count throws
        // with nothing changed.
        foreach (InternalItem item in m_data.GetRange(index, count))
        {
            File.Delete(item.file_name_sda);
            File.Delete(item.file_name_scl);
        }
        m_data.RemoveRange(index, count);
        m_cache.Clear();
    }

    public void RemoveAt(int index)
    {
        this.RemoveRange(index, /*count =*/ 1);
    }

    #region IReadOnlyList.<T>
    #region System.Collections.Generic.IReadOnlyList<brabevex.I2cApi.DotNet.AdcData>
    public int Count
    {
        get
        {
            // m_data is null after Dispose, so this and every other accessor fails from then on.
            return m_data.Count;
        }
    }
    #endregion
    #endregion IReadOnlyList.<T>

    /// <summary>
    /// IndexerName renames the indexer property seen by other .NET languages. This indexer returns
    /// only the pretrigger from memory and reads no file; the full capture comes from get_Item or
    /// the interface indexer.
    /// </summary>
    [global::System.Runtime.CompilerServices.IndexerName("Pretrigger")]
    public ushort this[int index]
    {
        get
        {
            return m_data[index].pretrigger;
        }
    }

    AdcData IReadOnlyList<AdcData>.this[int index]
    {
        get
        {
            return get_Item(index);
        }
    }

    public ulong get_TimestampStart(int index)
    {
        return m_data[index].timestamp_start;
    }

    public ulong get_TimestampStop(int index)
    {
        return m_data[index].timestamp_stop;
    }

    public uint get_SamplingRate(int index)
    {
        return m_data[index].sampling_rate;
    }

    #region IEnumerable
    #region System.Collections.IEnumerable
    public global::System.Collections.Generic.IEnumerator<AdcData> GetEnumerator()
    {
        return new ReadOnlyListEnumerator<AdcData>(this);
    }

    public global::System.Collections.IEnumerator GetEnumerator_NonGeneric()
    {
        return new ReadOnlyListEnumerator<AdcData>(this as global::System.Collections.Generic.IReadOnlyList<AdcData>);
    }

    global::System.Collections.IEnumerator global::System.Collections.IEnumerable.GetEnumerator()
    {
        return this.GetEnumerator_NonGeneric();
    }
    #endregion
    #endregion IEnumerable


    #region New data access methods
    #region Working with timestamps
    /// <summary>
    /// Returns the first capture whose closed start–stop span holds the timestamp, else -1, and
    /// stops once a capture starts after the timestamp. With spans 10–20 and 30–40, 35 gives 1 and
    /// 25 gives -1.
    /// </summary>
    public int GetIndexByTimestamp(ulong timestamp)
    {
        int i = 0;
        while (i < this.m_data.Count)
        {
            ulong ts_start = this.m_data[i].timestamp_start;
            if (timestamp >= ts_start && timestamp <= this.m_data[i].timestamp_stop)
            {
                return i;
            }
            if (timestamp < ts_start)
            {
                break;
            }
            i++;
            continue;
        }
        return -1;
    }

    public AdcData GetAdcDataByTimestamp(ulong timestamp)
    {
        int i = this.GetIndexByTimestamp(timestamp);
        if (i == -1)
        {
            return null;
        }
        return this.get_Item(i);
    }

    /// <summary>
    /// Collects the captures that overlap the closed range, ending at the first capture that starts
    /// after timestamp_stop. With spans 10–20 and 30–40, the range 15–32 gives {0, 1} and 21–29
    /// gives an empty array.
    /// </summary>
    public int[] GetIndicesByTimestampRange(ulong timestamp_start, ulong timestamp_stop)
    {
        int i;
        var indices = new List<int>();
        for (i = 0; i < this.m_data.Count; i++)
        {
            var data = this.m_data[i];
            if (data.timestamp_start > timestamp_stop)
            {
                break;
            }
            if (data.timestamp_stop >= timestamp_start)
            {
                indices.Add(i);
            }
        }
        return indices.ToArray();
    }

    public AdcData[] GetAdcDataByTimestampRange(ulong timestamp_start, ulong timestamp_stop)
    {
        int i;
        var indices = this.GetIndicesByTimestampRange(timestamp_start, timestamp_stop);
        int count = indices.Length;
        var list = new AdcData[count];
        for (i = 0; i < indices.Length; i++)
        {
            list[i] = this.get_Item(indices[i]);
        }
        return list;
    }

    /// <summary>
    /// Finds the last capture starting at or before the timestamp, whether or not it still covers
    /// it. With spans 10–20 and 30–40, 25 gives 0 and 5 gives -1.
    /// </summary>
    public int GetPreviousOrCurrentIndexByTimestamp(ulong timestamp)
    {
        int i = this.m_data.Count - 1;
        while (i >= 0)
        {
            if (this.m_data[i].timestamp_start <= timestamp)
            {
                return i;
            }
            i--;
            continue;
        }
        return -1;
    }

    /// <summary>
    /// Finds the first capture starting strictly after the timestamp. With spans 10–20 and 30–40,
    /// 10 and 25 give 1 and 30 gives -1.
    /// </summary>
    public int GetNextIndexByTimestamp(ulong timestamp)
    {
        int i = 0;
        while (i < this.m_data.Count)
        {
            if (this.m_data[i].timestamp_start > timestamp)
            {
                return i;
            }
            i++;
            continue;
        }
        return -1;
    }

    /// <summary>
    /// Removes from index 0 the leading run of captures ending before the timestamp and stops at
    /// the first one ending at or after it. With spans 10–20 and 30–40, 35 removes one capture and
    /// 15 removes none.
    /// </summary>
    public void RemoveOlderThanTimestamp(ulong timestamp)
    {
        int index = 0;
        int count = 0;
        using (var it = this.m_data.GetEnumerator())
        {
            while (it.MoveNext() == true)
            {
                if (it.Current.timestamp_stop >= timestamp)
                {
                    break;
                }
                count++;
                continue;
            }
        }
        if (count > 0)
        {
            this.RemoveRange(index, count);
        }
    }
    #endregion Working with timestamps
    #endregion New data access methods


    #region IDisposable
    #region System.IDisposable
    /// <summary>
    /// Both branches end in ReleaseResources; a second call returns early because m_data is already
    /// null.
    /// </summary>
    protected void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
    {
        if (disposing)
        {
            DisposeManaged();
            return;
        }
        ReleaseResources();
    }

    public void Dispose()
    {
        this.Dispose(true);
        global::System.GC.SuppressFinalize(this);
        return;
    }
    #endregion
    #endregion IDisposable
}

}
