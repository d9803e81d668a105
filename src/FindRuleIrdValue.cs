using System;
using System.Text;

namespace brabevex.I2cApi.DotNet
{
  /// <summary>FindRuleIrdValue</summary>
  public sealed class FindRuleIrdValue: FindRuleMessage, IEquatable<FindRuleIrdValue>
  {
    /// <summary>
    /// Any object that is not a FindRuleIrdValue, including a subclass cast that fails, becomes
    /// null and so compares unequal.
    /// </summary>
    public override bool Equals(object obj) { return this.Equals(obj as FindRuleIrdValue); }
    public bool Equals(FindRuleIrdValue obj)
    {
      // Is objcet of the same class?
      if (ReferenceEquals(obj, null)) return false;
      // Is this the same Instance?
      if (ReferenceEquals(obj, this)) return true;
      if (Direction != obj.Direction) return false;
      if (Pec != obj.Pec) return false;
      if (Id != obj.Id) return false;
      // Two rules with null minimum (or maximum) values are equal; a null against a non-null one
      // is not. Byte[] values are compared by reference here, so two arrays with the same bytes
      // are unequal unless they are the same instance.
      if (!Object.Equals(ValueRawMin, obj.ValueRawMin)) return false;
      return Object.Equals(ValueRawMax, obj.ValueRawMax);
    }

    /// <summary>
    /// Hashes XOR the fields together, skipping null reference fields, so two rules that Equals
    /// treats as equal share a hash.
    /// </summary>
    public override int GetHashCode()
    {
      int hash = Pec.GetHashCode() ^ Direction.GetHashCode();
      if (!ReferenceEquals(Id, null))
        hash = hash ^ Id.GetHashCode();
      if (!ReferenceEquals(ValueRawMin, null))
        hash = hash ^ ValueRawMin.GetHashCode();
      if (!ReferenceEquals(ValueRawMax, null))
        hash = hash ^ ValueRawMax.GetHashCode();
      return hash;
    }

    public override string ToString()
    {
      // Append basic class information
      StringBuilder rStrInfo = new StringBuilder("FindRuleIrdValue\r\n");
      object objValueRawMin;
      object objValueRawMax;
      // A byte array is rendered as its contents, since its own ToString only gives the type name.
      if (ValueRawMin != null && ValueRawMin.GetType() == typeof(Byte[]))
        objValueRawMin = ByteArrayToString(ValueRawMin as Byte[]);
      else
        objValueRawMin = ValueRawMin;
      if (ValueRawMax != null && ValueRawMax.GetType() == typeof(Byte[]))
        objValueRawMax = ByteArrayToString(ValueRawMax as Byte[]);
      else
        objValueRawMax = ValueRawMax;
      rStrInfo.AppendFormat("  Id={0}\r\n", this.Id);
      // Append elements
      rStrInfo.AppendFormat("  Direction={0}\r\n", Direction);
      rStrInfo.AppendFormat("  Pec={0}\r\n", Pec);
      rStrInfo.AppendFormat("  ValueRawMin={0}\r\n", objValueRawMin);
      rStrInfo.AppendFormat("  ValueRawMax={0}\r\n", objValueRawMax);
      // Return created string
      return rStrInfo.ToString();
    }

    /// <summary>
    /// Get/set min raw value
    /// </summary>
    public object ValueRawMin
    {
      get { return m_value_raw_min; }
      set
      {
        // A null value is accepted and clears the bound; any value that is not Int32, UInt32,
        // string, char or Byte[] is rejected before it is stored.
        if (    (value != null)
             && (value.GetType() != typeof(Int32)) 
             && (value.GetType() != typeof(UInt32))
             && (value.GetType() != typeof(string))
             && (value.GetType() != typeof(char))
             && (value.GetType() != typeof(Byte[])))
        {
          throw new ArgumentException("The object has got an unsupported type.", "obj");
        }
        m_value_raw_min = value;
      }
    }
    object m_value_raw_min;

    /// <summary>
    /// Get/set max raw value
    /// </summary>
    public object ValueRawMax
    {
      get { return m_value_raw_max; }
      set
      {
        // The same types are accepted as for ValueRawMin.
        if ((value != null) && (value.GetType() != typeof(Int32))
             && (value.GetType() != typeof(UInt32))
             && (value.GetType() != typeof(string))
             && (value.GetType() != typeof(char))
             && (value.GetType() != typeof(Byte[])))
        {
          throw new ArgumentException("The object has got an unsupported type.", "obj");
        }
        m_value_raw_max = value;
      }
    }
    object m_value_raw_max;

    /// <summary>
    /// Get/set id
    /// </summary>
    public string Id
    {
      get { return m_id; }
      set { m_id = value; }
    }
    string m_id;

    /// <summary>
    /// Get/set direction
    /// </summary>
    public TxRx Direction
    {
      get { return m_direction; }
      set { m_direction = value; }
    }
    TxRx m_direction;

    /// <summary>
    /// Get/set PEC
    /// </summary>
    public PecType Pec
    {
      get { return m_pec; }
      set { m_pec = value; }
    }
    PecType m_pec;

    /// <summary>
    /// Possible values for 'PEC'
    /// </summary>
    public enum PecType { PEC_OK = 3, PEC_ERROR = 2, PEC_NA = 1, PEC_IGNORED = 0 };

    /// <summary>
    /// Possible values for 'Direction'
    /// </summary>
    public enum TxRx { TX_RX = 2, RX = 1, TX = 0 };

  } // class

} // namespace
