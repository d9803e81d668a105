/*
 * Holds a growable sequence of bytes in a private List<byte> and exposes it as a read-only list,
 * an editable indexed buffer, and a serializable, comparable, cloneable value. Serialization
 * writes the bytes into a MemoryStream stored under the name "byte_stream", and the private
 * constructor reads that stream back, so both sides must keep the same name and byte order.
 * Equality and the hash both walk the bytes in order, so equal contents give equal hashes. Dispose
 * drops the list, after which the members that use it can no longer run.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using System.Security.Permissions;

namespace brabevex.I2cApi.DotNet
{
  [Serializable]
  public sealed class ArrayListByte : ICloneable, IEquatable<ArrayListByte>, IReadOnlyList<byte>, ISerializable, IDisposable
  {
    /// <summary>
    /// Backing store for every member, set to null by ReleaseData, which Dispose reaches through
    /// Dispose(true).
    /// </summary>
    private List<byte> m_data;

    private ArrayListByte(SerializationInfo info, StreamingContext context)
    {
      // Deserialize a 'byte' array to a MemoryStream to a 'List<byte>' object...

      m_data = new List<byte>();

      MemoryStream byte_stream = info.GetValue("byte_stream", typeof(MemoryStream)) as MemoryStream;
      // Presizing to the stream length avoids regrowth while the loop appends, and the cast
      // assumes the stream holds no more than int.MaxValue bytes.
      m_data.Capacity = (int)byte_stream.Length;

      // Reads exactly Length bytes from the stream's current position; GetObjectData rewinds to
      // the start before storing the stream, so every written byte comes back in order.
      for (int index = 0; index < byte_stream.Length; ++index)
      {
        m_data.Add((byte)byte_stream.ReadByte());
      }
    }

    public ArrayListByte(IEnumerable<byte> data)
    {
      m_data = new List<byte>(data);
    }

    public ArrayListByte()
    {
      m_data = new List<byte>();
    }

    private void ReleaseData()
    {
      List<byte> data = m_data;
      if (data != null)
      {
        IDisposable disposable = data as IDisposable;
        if (disposable != null)
        {
          disposable.Dispose();
        }

        m_data = null;
      }
    }

    #region ICloneable Members

    public object Clone()
    {
      // ToArray copies the bytes, so the clone does not share storage with this instance.
      return new ArrayListByte(m_data.ToArray());
    }

    #endregion ICloneable Members

    #region IEquatable Members

    [return: MarshalAs(UnmanagedType.U1)]
    public bool Equals(ArrayListByte obj)
    {
      bool is_true = true;
      if (object.ReferenceEquals(obj, null) == is_true)
      {
        return false;
      }

      if (object.ReferenceEquals(this, obj) == is_true)
      {
        return true;
      }

      if (m_data.Count != obj.m_data.Count)
      {
        return false;
      }

      for (int index = 0; index < m_data.Count; ++index)
      {
        if (m_data[index] != obj.m_data[index])
        {
          return false;
        }
      }

      return true;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public sealed override bool Equals(object obj)
    {
      return Equals(obj as ArrayListByte);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public static bool operator ==(ArrayListByte list1, ArrayListByte list2)
    {
      bool is_true = true;
      if (object.ReferenceEquals(list1, null) == is_true)
      {
        // Both sides null counts as equal, while a null left side with a non-null right side does
        // not.
        return object.ReferenceEquals(list2, null) == is_true;
      }

      // A null right side still reaches Equals, which returns false for it.
      return list1.Equals(list2);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public static bool operator !=(ArrayListByte list1, ArrayListByte list2)
    {
      bool is_true = true;
      if (object.ReferenceEquals(list1, null) == is_true)
      {
        return object.ReferenceEquals(list2, null) != is_true;
      }

      return !list1.Equals(list2);
    }

    public sealed override int GetHashCode()
    {
      // Folds each byte in as hash*31+byte starting from 17 and wraps on overflow; for the bytes
      // {1, 2} the steps are 17*31+1 = 528, then 528*31+2 = 16370.
      int hash = 17;
      for (int index = 0; index < m_data.Count; ++index)
      {
        hash = unchecked(hash * 31 + m_data[index]);
      }

      return hash;
    }

    #endregion IEquatable Members

    #region ISerializable Members

    [SecurityPermission(SecurityAction.LinkDemand, Flags = SecurityPermissionFlag.SerializationFormatter)]
    public void GetObjectData(SerializationInfo info, StreamingContext context)
    {
      // Serialize the 'List<byte>' object to MemoryStream to 'byte' array...

      MemoryStream byte_stream = new MemoryStream();
      for (int index = 0; index < m_data.Count; ++index)
      {
        byte_stream.WriteByte(m_data[index]);
      }
      // Rewinds so that the deserializing constructor, which reads from the current position,
      // starts at the first byte.
      byte_stream.Seek(0, SeekOrigin.Begin);

      info.AddValue("byte_stream", byte_stream);
    }

    #endregion ISerializable Members

    public void Add(byte data)
    {
      m_data.Add(data);
    }

    public void Clear()
    {
      m_data.Clear();
      // TrimExcess after Clear also gives up the capacity, so an emptied list keeps no spare
      // storage.
      m_data.TrimExcess();
    }

    public byte this[int index]
    {
      get { return m_data[index]; }
      set { m_data[index] = value; }
    }

    public byte[] ByteArray
    {
      get
      {
        return m_data.ToArray();
      }
      set
      {
        // The old contents are removed before the new array is appended, so the list ends up
        // holding only the assigned bytes.
        Clear();
        m_data.AddRange(value);
      }
    }

    public int Count
    {
      get { return m_data.Count; }
    }

    public void RemoveAt(int index)
    {
      m_data.RemoveAt(index);
    }

    public IEnumerator<byte> GetEnumerator()
    {
      return new ReadOnlyListEnumerator<byte>(this);
    }

    public System.Collections.IEnumerator GetEnumerator_NonGeneric()
    {
      return new ReadOnlyListEnumerator<byte>(this);
    }

    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
    {
      return GetEnumerator_NonGeneric();
    }

    protected void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
    {
      if (disposing)
      {
        ReleaseData();
      }
    }

    public void Dispose()
    {
      Dispose(true);
      GC.SuppressFinalize(this);
    }
  }
}
