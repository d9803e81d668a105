/*
 * Stores one end date for each of eight service contracts, each starting as the default DateTime,
 * and offers a field-by-field copy. Two static checks compare a date against fixed marker values.
 * An exact match with the base date means the contract is not available, and an exact match with
 * that date moved forward by 32767 months means it is unlimited. Any other date, including the
 * default starting value, matches neither marker.
 */
using System;

namespace brabevex.I2cApi.DotNet
{
  public sealed class ServiceContracts : ICloneable
  {
    // Start with a zero'ed DateTime value...
    private DateTime m_tracer = new DateTime();

    private DateTime m_master = new DateTime();
    private DateTime m_master_hs = new DateTime();
    private DateTime m_adc = new DateTime();
    private DateTime m_negative_tester = new DateTime();
    private DateTime m_flasher = new DateTime();
    private DateTime m_ird = new DateTime();
    private DateTime m_labview = new DateTime();

    #region ICloneable Members

    public object Clone()
    {
      // DateTime is a value type, so assigning each field gives the copy its own values, and later
      // changes on either instance do not reach the other.
      ServiceContracts copy = new ServiceContracts();
      copy.m_tracer = m_tracer;
      copy.m_master = m_master;
      copy.m_master_hs = m_master_hs;
      copy.m_adc = m_adc;
      copy.m_negative_tester = m_negative_tester;
      copy.m_flasher = m_flasher;
      copy.m_ird = m_ird;
      copy.m_labview = m_labview;

      return copy;
    }

    #endregion ICloneable Members

    #region Public Type - ServiceContract -

    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    public static bool IsNotAvailable(DateTime service_contract)
    {
      DateTime not_available_service_contract = new DateTime(2000, 01, 31);
      // Equality compares the full tick count, so the same day with a nonzero time of day is not
      // read as the marker.
      return service_contract == not_available_service_contract;
    }

    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    public static bool IsUnlimited(DateTime service_contract)
    {
      DateTime unlimited_service_contract;
      // "Unlimited" is the same base date moved forward by 32767 months, the largest signed 16-bit
      // value, giving 4730-08-31; an equal date is read as unlimited, any other as a real end
      // date.
      unlimited_service_contract = new DateTime(2000, 01, 31).AddMonths(32767);
      return service_contract == unlimited_service_contract;
    }

    /// <summary>
    /// These are plain accessors with no checks, so any DateTime, including either marker, can be
    /// stored.
    /// </summary>
    public DateTime Tracer
    {
      get { return m_tracer; }
      set { m_tracer = value; }
    }

    public DateTime Master
    {
      get { return m_master; }
      set { m_master = value; }
    }

    public DateTime MasterHs
    {
      get { return m_master_hs; }
      set { m_master_hs = value; }
    }

    public DateTime Adc
    {
      get { return m_adc; }
      set { m_adc = value; }
    }

    public DateTime NegativeTester
    {
      get { return m_negative_tester; }
      set { m_negative_tester = value; }
    }

    public DateTime Flasher
    {
      get { return m_flasher; }
      set { m_flasher = value; }
    }

    public DateTime Ird
    {
      get { return m_ird; }
      set { m_ird = value; }
    }

    public DateTime Labview
    {
      get { return m_labview; }
      set { m_labview = value; }
    }

    #endregion Public Type - ServiceContract -
  }
}
