/*
 * Enumerates an IReadOnlyList<T> by index, serving both the generic and non-generic Current from
 * one shared position, and Dispose drops the list reference.
 */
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
        // Valid only after MoveNext has returned true.
        return m_list[(m_pos)];
      }
    }

    public object Current_NonGeneric
    {
      get
      {
        return (object)(m_list[(m_pos)]);
      }
    }

    T IEnumerator<T>.Current
    {
      get { return Current_Generic; }
    }

    object IEnumerator.Current
    {
      get { return Current_NonGeneric; }
    }

    public ReadOnlyListEnumerator(IReadOnlyList<T> list)
    {
      // Starting before index 0 means the first MoveNext lands on the first element.
      m_pos = (-1);
      m_list = list;
    }

    private void ReleaseList()
    {
      m_list = null;
    }

    public virtual bool MoveNext()
    {
      m_pos = (m_pos + 1);
      // On an empty list the first call compares 0 < 0 and returns false.
      return (m_pos < m_list.Count);
    }

    public virtual void Reset()
    {
      // Only the position is rewound, so a Reset after Dispose still leaves the list reference
      // null.
      m_pos = (-1);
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
      System.GC.SuppressFinalize(this);
    }
  }
}
