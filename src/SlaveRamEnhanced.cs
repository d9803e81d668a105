using System;
using brabevex.I2cApi.Cpp;

namespace brabevex.I2cApi.DotNet
{
  /// <summary>
  /// 24AA256UID.  Class used to initialize, communicate with, and
  /// uninitialize 24AA256UID.  The initialize method
  /// must be called before using this class.  Also,
  /// dispose() must be called at the conclusion of the use of this class.
  /// <c>SlaveRamEnhanced</c> is a variant slave device class that supports
  /// 24AA256UID (sometimes known as 24AA256UIDH)
  /// slave RAM.
  /// </summary>  
  public sealed class SlaveRamEnhanced : 
    IDisposable
  {
    /// <summary>
    /// Null after Dispose or after a rejected constructor argument. CheckDisposed treats null as
    /// disposed.
    /// </summary>
    unsafe
    CSlaveRamEnhanced* m_slave_ram;
    /// <summary>
    /// Called on the disposing path. It forwards to the same clearing step used by the other path.
    /// </summary>
    void dispose_unmanaged()
    {
      dispose_unmanaged_();
    }
    /// <summary>
    /// Clears the stored pointer only. No native call is made here, so repeated calls have no
    /// further effect.
    /// </summary>
    unsafe
    void dispose_unmanaged_()
    {
      m_slave_ram = null;
    }

    /// <summary>
    /// The argument is assigned before it is checked. When null is passed, the exception is thrown
    /// with the field already null, so the object never holds an invalid non-null pointer.
    /// </summary>
    unsafe
    internal SlaveRamEnhanced(CSlaveRamEnhanced* slave)
    {
      m_slave_ram = slave;

      if (null == slave)
      {
        throw new ArgumentNullException("slave");
      }
    }

    /// <summary>
    /// Guard for members that use the native pointer. It throws ObjectDisposedException with the
    /// full type name once the pointer is null.
    /// </summary>
    unsafe
    void CheckDisposed()
    {
      if (null == m_slave_ram)
      {
        throw new ObjectDisposedException(GetType().FullName);
      }
    }

    /// <summary>
    /// Both branches clear the pointer, so the outcome does not depend on the disposing flag.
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
      // After an explicit Dispose the finalizer is not needed, so finalization is suppressed.
      GC.SuppressFinalize(this);
    }    
  }
}
