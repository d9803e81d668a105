/*
 * Defines the records built from a bus trace. ParsedTraceData holds one decoded transfer: its
 * address with status and completeness, direction, start and stop flags, data bytes, NACK
 * positions, speed and timestamps. ParsedTraceDataError holds a timestamped error event, and both
 * share the timestamps and dispose pattern of ParsedTraceDataBase. IrdTraceRegisterData and
 * IrdTraceRegisterError describe register-level results keyed by address, and
 * IrdTraceRegisterDataContainer groups an array of parsed transfer records with a list of register
 * results, a start/stop time and an index. Apart from Clone and Dispose, the classes only store
 * values.
 */
namespace brabevex.I2cApi.DotNet
{
/// <summary>
/// Common base that gives each parsed record a start and stop timestamp, an abstract Clone every
/// subclass must supply, and the standard dispose pattern.
/// </summary>
public abstract class ParsedTraceDataBase : System.ICloneable, System.IDisposable
{
    private ulong m_start_ts;
    private ulong m_stop_ts;

    public abstract object Clone();

    public ulong StartTimestamp { get { return m_start_ts; } set { m_start_ts = value; } }
    public ulong StopTimestamp { get { return m_stop_ts; } set { m_stop_ts = value; } }

    public ParsedTraceDataBase()
    {
    }

	/// <summary>
	/// Hook for subclasses to release resources; is_disposing is true when reached through
	/// Dispose(). It is empty because the base holds nothing to release, and MarshalAs U1 marshals
	/// the bool as one byte.
	/// </summary>
	protected virtual void Dispose([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool is_disposing)
	{
	}

	public void Dispose()
	{
		this.Dispose(true);

        // Runs after Dispose(true) so that the runtime is told no finalization is needed once
        // resources are released.
        System.GC.SuppressFinalize(this);
	}
}

//-------------------------------------------------------------------------------------------------

public sealed class ParsedTraceData : ParsedTraceDataBase
{
    /// <summary>
    /// Outcome of the address phase, with values 0 to 3 running from not available to acknowledged.
    /// </summary>
    public enum I2cAddressStatus
    {
        I2C_ADDRESS_NOT_AVAILABLE = 0,
        I2C_ADDRESS_NO_CONFIRMATION = (I2C_ADDRESS_NOT_AVAILABLE + 1),
        I2C_ADDRESS_NACK = (I2C_ADDRESS_NO_CONFIRMATION + 1),		// Not OK, right after start cond
        I2C_ADDRESS_OK = (I2C_ADDRESS_NACK + 1),						// Handshake on address cycle
    }

    // I2C Address Status
    private I2cAddress m_i2c_address;
    private I2cAddressStatus m_i2c_addr_status;

    /// <summary>
    /// Values 0 to 2 step from a missing address to a complete one.
    /// </summary>
    public enum I2cAddressComplete
    {
        I2C_ADDRESS_MISSING = 0,
        I2C_ADDRESS_MISSING_10BIT_LSB = (I2C_ADDRESS_MISSING + 1),
        I2C_ADDRESS_COMPLETE = (I2C_ADDRESS_MISSING_10BIT_LSB + 1),
    }

    // I2C Address Complete
    private I2cAddressComplete m_i2c_addr_complete;

    public enum DataDirection
    {
        DIRECTION_TX = 0,
        DIRECTION_RX = (DIRECTION_TX + 1),
        DIRECTION_UNKNOWN = (DIRECTION_RX + 1)
    }

    // Data Direction
    private DataDirection m_data_direction;
	
	// Start Condition
	private bool m_start_cond;

	// Stop Condition
	private bool m_stop_cond;
	
	// Data Index
	private int m_first_data_byte_index;

	/// <summary>
	/// Indexes into Data of bytes that were not acknowledged; an empty array means none were. No
	/// constructor sets it, so it stays null until NackPos is assigned.
	/// </summary>
	private int[] m_nack_pos;

    /// <summary>
    /// Count of leading acknowledged bytes: with no NACK positions it is Data.Length, otherwise it
    /// is NackPos[0]. For example, NackPos {3,5} with 8 data bytes gives 3. Only element 0 is read,
    /// so the result is the earliest NACK only if the array is ascending, and both NackPos and Data
    /// must be non-null.
    /// </summary>
    public int NumberOfAckDataBytes { get { return m_nack_pos.Length == 0 ? Data.Length : m_nack_pos[0]; } }
	
	// Data
	private byte[] m_data;

	// Speed
	public enum BusSpeed
	
	{
		FULL_SPEED = 0,
		HIGH_SPEED = (FULL_SPEED + 1),
		UNKNOWN_SPEED = (HIGH_SPEED + 1),
	}
	private BusSpeed m_speed;

    // Timestamp difference
    private ulong m_timestamp_diff_min;
    private ulong m_timestamp_diff_max;

    /// <summary>
    /// Builds a copy whose address comes from I2cAddress.Clone() and whose NackPos and Data arrays
    /// are fresh copies, so editing the clone's arrays leaves this record untouched. Enum, bool and
    /// numeric fields are copied by value. Address, NackPos and Data must be non-null, otherwise a
    /// NullReferenceException is thrown.
    /// </summary>
    public sealed override object Clone()
    {
        ParsedTraceData ls = new ParsedTraceData();

        ls.m_i2c_address = m_i2c_address.Clone() as I2cAddress;
        ls.m_i2c_addr_status = m_i2c_addr_status;
        ls.m_i2c_addr_complete = m_i2c_addr_complete;
        ls.m_data_direction = m_data_direction;
        ls.StartTimestamp = StartTimestamp;
        ls.StopTimestamp = StopTimestamp;
        ls.m_start_cond = m_start_cond;
        ls.m_stop_cond = m_stop_cond;
        ls.m_nack_pos = m_nack_pos.Clone() as int[];
        ls.m_first_data_byte_index = m_first_data_byte_index;
        ls.m_data = m_data.Clone() as byte[];
        ls.m_speed = m_speed;
        ls.m_timestamp_diff_min = m_timestamp_diff_min;
        ls.m_timestamp_diff_max = m_timestamp_diff_max;

        return ls;
    }

    public I2cAddress Address { get { return m_i2c_address; } set { m_i2c_address = value; } }
    public I2cAddressStatus AddressStatus { get { return m_i2c_addr_status; } set { m_i2c_addr_status = value; } }
    public I2cAddressComplete AddressComplete { get { return m_i2c_addr_complete; } set { m_i2c_addr_complete = value; } }
    public DataDirection Direction { get { return m_data_direction; } set { m_data_direction = value; } }

	public bool StartCond { [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] get { return m_start_cond; } [param: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] set { m_start_cond = value; } }
	public bool StopCond { [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] get { return m_stop_cond; } [param: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] set { m_stop_cond = value; } }
	public int FirstDataByteIndex { get { return m_first_data_byte_index; } set { m_first_data_byte_index = value; } }
	public int[] NackPos { get { return m_nack_pos; } set { m_nack_pos = value; } }
	public byte[] Data { get { return m_data; } set { m_data = value; } }
	public BusSpeed Speed { get { return m_speed; } set { m_speed = value; } }

    public ulong MinTimestampDiff { get { return m_timestamp_diff_min; } set { m_timestamp_diff_min = value; } }
    public ulong MaxTimestampDiff { get { return m_timestamp_diff_max; } set { m_timestamp_diff_max = value; } }
}

//-------------------------------------------------------------------------------------------------

public sealed class ParsedTraceDataError : ParsedTraceDataBase
{
    public enum ErrorType
    {
        I2C_PROTOCOL_ERROR,
        SMB_POWER_ON,
        SMB_POWER_OFF,
        TRACER_RESTARTED,
    }

    private ErrorType m_error_type;

    /// <summary>
    /// Copies the timestamps and error type, which is all the state this record has.
    /// </summary>
    public sealed override object Clone()
    {
        ParsedTraceDataError ls = new ParsedTraceDataError();

        ls.StartTimestamp = StartTimestamp;
        ls.StopTimestamp = StopTimestamp;
        ls.m_error_type = m_error_type;

        return ls;
    }

    public ErrorType Error { get { return m_error_type; } set { m_error_type = value; } }
}

//-------------------------------------------------------------------------------------------------

public abstract class IrdTraceRegisterDataBase : System.Exception
{
    /// <summary>
    /// The class derives from System.Exception, so every register result, data or error, is an
    /// exception object; this base stores the device address and how complete it was.
    /// </summary>
    private I2cAddress m_i2c_addr;
    private ParsedTraceData.I2cAddressComplete m_i2c_addr_comp;

    protected IrdTraceRegisterDataBase(I2cAddress i2c_addr, ParsedTraceData.I2cAddressComplete i2c_addr_complete)
    {
        m_i2c_addr = i2c_addr;
        m_i2c_addr_comp = i2c_addr_complete;
    }

    public I2cAddress Address { get { return m_i2c_addr; } set { m_i2c_addr = value; } }
    public ParsedTraceData.I2cAddressComplete AddressComplete { get { return m_i2c_addr_comp; } set { m_i2c_addr_comp = value; } }
}

//-------------------------------------------------------------------------------------------------

public sealed class IrdTraceRegisterData : IrdTraceRegisterDataBase
{
    private uint m_reg;
    /// <summary>
    /// Null from the default constructor until RegIrd is set; Reg holds the register as a plain
    /// uint alongside it.
    /// </summary>
    private IrdDevice.Register m_reg_ird;

    /// <summary>
    /// Unlike ParsedTraceData.DataDirection, the third value here is a combined TX_RX rather than
    /// unknown.
    /// </summary>
    public enum Direction
    {
        DIRECTION_TX = 0,
        DIRECTION_RX = (DIRECTION_TX + 1),
        DIRECTION_TX_RX = (DIRECTION_RX + 1)
    }

    // Data Direction
    private Direction m_data_direction;
    private byte[] m_data;
    private byte[] m_data_2nd;
    private bool m_data_valid;

    public enum Pec
    {
        PEC_NA = 0,
        PEC_NACK = (PEC_NA + 1),
        PEC_CHECKSUM_ERROR = (PEC_NACK + 1),
        PEC_OK = (PEC_CHECKSUM_ERROR + 1),
    }
    private Pec m_smb_pec_type;

    /// <summary>
    /// Starts as a valid record: a new default address marked missing, empty Data and Data2nd,
    /// DataOk true and PEC_NA. Reg starts at 0, RegIrd at null and TransferDirection at
    /// DIRECTION_TX.
    /// </summary>
    public IrdTraceRegisterData()
        : base(new I2cAddress(), ParsedTraceData.I2cAddressComplete.I2C_ADDRESS_MISSING)
    {
        m_reg_ird = null;
        m_data = new byte[0];
        m_data_2nd = new byte[0];
        m_data_valid = true;
        m_smb_pec_type = Pec.PEC_NA;
    }

    public uint Reg { get { return m_reg; } set { m_reg = value; } }
    public IrdDevice.Register RegIrd { get { return m_reg_ird; } set { m_reg_ird = value; } }
    public Direction TransferDirection { get { return m_data_direction; } set { m_data_direction = value; } }
    public byte[] Data { get { return m_data; } set { m_data = value; } }
    public byte[] Data2nd { get { return m_data_2nd; } set { m_data_2nd = value; } }
    public bool DataOk { [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] get { return m_data_valid; } [param: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] set { m_data_valid = value; } }
    public Pec SmBusPec { get { return m_smb_pec_type; } set { m_smb_pec_type = value; } }
}

//-------------------------------------------------------------------------------------------------

public sealed class IrdTraceRegisterError : IrdTraceRegisterDataBase
{
    private Error m_error_value;

    /// <summary>
    /// Explicit values 0 to 13; the first four have the same ordinals as the implicit 0 to 3 of
    /// ParsedTraceDataError.ErrorType.
    /// </summary>
    public enum Error
    {
        ERROR_I2C_PROTOCOL = 0,
        ERROR_SMB_POWER_ON = 1,
        ERROR_SMB_POWER_OFF = 2,
        ERROR_TRACER_RESTARTED = 3,
        ERROR_MSG_INCOMPLETE = 4,
        ERROR_I2C_ADDRESS = 5,
        ERROR_IRD_DESCRIPTION_NA = 6,
        ERROR_SUB_ADDR_INCOMPLETE = 7,
        ERROR_SUB_ADDR_NACK = 8,
        ERROR_SUB_ADDR_UNKNOWN = 9,
        ERROR_SUB_ADDR_INVALID = 10,
        ERROR_DATA_INCOMPLETE = 11,
        ERROR_SMB_INVALID = 12,
        ERROR_ADDITIONAL_DATA = 13,
    }

    /// <summary>
    /// Stores the error code and hands the address and its completeness to the base; ErrorReason
    /// can change the code later.
    /// </summary>
    public IrdTraceRegisterError(Error error_value, I2cAddress i2c_addr, ParsedTraceData.I2cAddressComplete i2c_addr_complete)
        : base(i2c_addr, i2c_addr_complete)
    {
        m_error_value = error_value;
    }

    public Error ErrorReason { get { return m_error_value; } set { m_error_value = value; } }
}

//-------------------------------------------------------------------------------------------------

public sealed class IrdTraceRegisterDataContainer
{
    int m_combined_msg_idx;
    ulong m_start_timestamp;
    ulong m_stop_timestamp;

    // Parsed Messages
    private ParsedTraceDataBase[] m_parsed_msgs;
    private System.Collections.Generic.List<IrdTraceRegisterDataBase> m_parsed_registers;

    /// <summary>
    /// Starts with an empty message array and an empty register list, so neither collection is null
    /// until replaced. The timestamps and CombinedMsgIndex start at 0.
    /// </summary>
    public IrdTraceRegisterDataContainer()
    {
        m_parsed_msgs = new ParsedTraceDataBase[0];
        m_parsed_registers = new System.Collections.Generic.List<IrdTraceRegisterDataBase>();
    }

    public int CombinedMsgIndex { get { return m_combined_msg_idx; } set { m_combined_msg_idx = value; } }
    public ulong StartTimestamp { get { return m_start_timestamp; } set { m_start_timestamp = value; } }
    public ulong StopTimestamp { get { return m_stop_timestamp; } set { m_stop_timestamp = value; } }
    /// <summary>
    /// ParsedMsgs is a fixed-size array, so adding messages means assigning a new array, while
    /// ParsedRegisters is a list that can grow in place.
    /// </summary>
    public ParsedTraceDataBase[] ParsedMsgs { get { return m_parsed_msgs; } set { m_parsed_msgs = value; } }
    public System.Collections.Generic.List<IrdTraceRegisterDataBase> ParsedRegisters { get { return m_parsed_registers; } set { m_parsed_registers = value; } }
}
}
