/*
 * Holds a pointer to a native CTraciiCpu and hands it out through CppTraciiCpu until Dispose
 * clears it. Clearing only sets the field to null, and from then on every access to CppTraciiCpu
 * throws ObjectDisposedException.
 */
using System;
using brabevex.I2cApi.Cpp;

namespace brabevex.I2cApi.DotNet
{
  sealed class TraciiCpu :
    IDisposable
  {
    unsafe
    CTraciiCpu* m_tracii_cpu;
    void dispose_unmanaged()
    {
      dispose_unmanaged_();
    }
    unsafe
    void dispose_unmanaged_()
    {
      m_tracii_cpu = null;
    }
    unsafe
    internal TraciiCpu(CTraciiCpu* tracii_cpu)
    {
      m_tracii_cpu = tracii_cpu;

      if (null == tracii_cpu)
      {
        throw new ArgumentNullException("tracii_cpu");
      }
    }

    unsafe
    internal CTraciiCpu* CppTraciiCpu
    {
      get
      {
        // A null pointer marks the object as disposed, so reading after Dispose throws instead of
        // returning null.
        CheckDisposed();

        return m_tracii_cpu;
      }
    }

    unsafe
    void CheckDisposed()
    {
      if (null == m_tracii_cpu) 
      {
        throw new ObjectDisposedException(GetType().FullName);
      }
    }

    /// <summary>
    /// Both branches end by nulling the pointer, so a second Dispose only clears it again.
    /// </summary>
    protected void Dispose(bool disposing)
    {
      if (disposing)
      {
        dispose_unmanaged();
      }
      else
      {
        dispose_unmanaged_();
      }
    }

    public void Dispose()
    {
      Dispose(true);
      GC.SuppressFinalize(this);
    }
  }
};
