// Stand-in for the native layer's C++ exceptions (brabevex.I2cApi.Cpp, not in the tree): a
// failing stand-in function throws a NativeException carrying the native error record.
namespace brabevex.I2cApi.Cpp
{
	using System;
	using System.Text;

	/// <summary>
	/// Kinds of native errors, one per managed exception class that wraps a CException.
	/// </summary>
	public enum ECppExceptionKind
	{
		NULL_POINTER,
		IO,
		SCHEDULER_VERSION,
		AUTHENTICATION,
		LICENSE_DATA,
		DRIVER_VERSION,
		SERVICE_CONTRACT_EXPIRED,
		I2C_VCC,
		SCHEDULER_BUSY,
		OPEN,
		DEVICE_OPEN,
		HARDWARE_IO,
		TERMINATION,
		PULL_UP_CURRENT,
		LEVEL_THRESHOLD,
		I2C_VCC_SUPPLY,
		OUTPUT_TESTPIN,
		INPUT_TESTPIN,
		BUS_TYPE,
		I2C_ADDRESS,
		SMB_I2C_ADDRESS,
		TRACER_NOT_SUPPORTED,
		TRACER_BUSY,
		TRACER_FILTER,
		TRACER_MODE,
		ADC_NOT_SUPPORTED,
		ADC_SAMPLING_RATE,
		ADC_PRE_TRIGGER,
		ADC_TRIGGER,
		ADC_BUSY,
		ADC_NOT_FINISHED,
		MASTER_NOT_SUPPORTED,
		MASTER_BUSY,
		MASTER_RUNNING,
		MASTER_INVALID_BITRATE,
		MASTER_INVALID_MASTER_CODE,
		MASTER_INVALID_TRANSFER,
		MASTER_ADDRESS,
		MASTER_ARBITRATION,
		MASTER_I2C_PROTOCOL,
		MASTER_INCOMPLETE_RX,
		MASTER_INCOMPLETE_TX,
		MASTER_SMB_INVALID_SIZE,
		MASTER_SMB_PEC_FAILED,
		MASTER_TIMEOUT,
		MASTER_WATCHDOG_TIMEOUT,
		ARP_I2C_ADDRESSES_EXHAUSTED,
		ARP_INVALID_RESPONSE,
		TRACII_CPU_NOT_SUPPORTED,
		TRACII_CPU_BUSY,
		TRACII_CPU_PROGRAM_SIZE,
		SLAVE_RAM_ENHANCED_NOT_SUPPORTED,
		SLAVE_RAM_ENHANCED_BUSY,
		SLAVE_RAM_ENHANCED_ADDRESS,
		SLAVE_RAM_ENHANCED_MEMORY_SIZE,
		SLAVE_RAM_ENHANCED_TIMEOUT,
		SLAVE_RAM_ENHANCED_SET_DATA,
		NEGATIVE_TESTER_NOT_SUPPORTED,
		NEGATIVE_TESTER_BUSY,
		NEGATIVE_TESTER_PROGRAM_SIZE,
		NEGATIVE_TESTER_INVALID_ARGUMENT
	}

	/// <summary>
	/// A native error: its CException record (kind and description) lives in unmanaged memory
	/// as long as this object.
	/// </summary>
	public sealed unsafe class NativeException : System.Exception
	{
		public CException* Native;

		private NativeException(ECppExceptionKind kind, string description)
			: base(description)
		{
			byte[] text = Encoding.Default.GetBytes(description);
			// One block: the record, its string object and the zero-terminated text.
			Native = (CException*) Module1.@new((ulong) (sizeof(CException) + sizeof(CString) + text.Length + 1));
			Native->Kind = (int) kind;
			Native->mDescription = (CString*) (Native + 1);
			Native->Description = (sbyte*) (Native->mDescription + 1);
			Native->mDescription->m_text = Native->Description;
			for (int i = 0; i < text.Length; i++)
				Native->Description[i] = (sbyte) text[i];
		}

		~NativeException()
		{
			Module1.delete(Native);
		}

		public ECppExceptionKind Kind
		{
			get { return (ECppExceptionKind) Native->Kind; }
		}

		public static void Throw(ECppExceptionKind kind, string description)
		{
			throw new NativeException(kind, description);
		}
	}
}
