/*
 * Holds three on/off license flags, all false until set, with a Clone that copies each flag into a
 * new instance. The MarshalAs U1 attributes give the accessors a one-byte boolean in their interop
 * signatures instead of the default four-byte BOOL.
 */
using System;

namespace brabevex.I2cApi.DotNet
{
  public sealed class SoftwareLicenses : ICloneable
  {
    // Start as not configured...
    private bool m_labview = false;

    private bool m_flasher = false;
    private bool m_ird = false;

    #region ICloneable Members

    public object Clone()
    {
      // Copying the bools field by field leaves the clone independent of later changes to this
      // instance.
      SoftwareLicenses copy = new SoftwareLicenses();
      copy.m_labview = m_labview;
      copy.m_flasher = m_flasher;
      copy.m_ird = m_ird;

      return copy;
    }

    #endregion ICloneable Members

    #region Public Type - SoftwareLicenses -

    public bool Labview
    {
      [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
      get { return m_labview; }
      [param: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
      set { m_labview = value; }
    }

    public bool Flasher
    {
      [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
      get { return m_flasher; }
      [param: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
      set { m_flasher = value; }
    }

    public bool Ird
    {
      [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
      get { return m_ird; }
      [param: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
      set { m_ird = value; }
    }

    #endregion Public Type - SoftwareLicenses -
  }
}
