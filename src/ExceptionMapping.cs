/*
 * Converts a native error, given as a NativeException carrying a kind and a native record, into
 * the managed exception class that matches that kind. ToManaged is one switch with a case per
 * listed ECppExceptionKind; each case builds a fresh exception from e.Native, and a kind with no
 * case gives back e itself. Code catching a specific managed type therefore receives that type
 * only for the kinds listed here.
 */
namespace brabevex.I2cApi.DotNet
{
	using brabevex.I2cApi.Cpp;

	/// <summary>
	/// Turns a native error into the managed exception of its kind.
	/// </summary>
	internal static class ExceptionMapping
	{
		/// <summary>
		/// The managed exception for e, built from its CException record (kind and description).
		/// </summary>
		internal static unsafe System.Exception ToManaged(NativeException e)
		{
			// The mapping is one-to-one: each listed kind yields exactly one exception type, and
			// the order of the cases has no effect because every case returns at once.
			switch (e.Kind)
			{
				// Kinds for general failures come first: null pointer, I/O, version,
				// authentication, licence and contract checks, and opening the board or device.
				case ECppExceptionKind.NULL_POINTER:
					// Each case hands over e.Native rather than e, so the new exception is built
					// from the native record and not from the wrapper.
					return new ExceptionNullPointer(e.Native);
				case ECppExceptionKind.IO:
					return new ExceptionIo(e.Native);
				case ECppExceptionKind.SCHEDULER_VERSION:
					return new ExceptionSchedulerVersion(e.Native);
				case ECppExceptionKind.AUTHENTICATION:
					return new ExceptionAuthentication(e.Native);
				case ECppExceptionKind.LICENSE_DATA:
					return new ExceptionLicenseData(e.Native);
				case ECppExceptionKind.DRIVER_VERSION:
					return new ExceptionDriverVersion(e.Native);
				case ECppExceptionKind.SERVICE_CONTRACT_EXPIRED:
					return new ExceptionServiceContractExpired(e.Native);
				case ECppExceptionKind.I2C_VCC:
					return new ExceptionI2cVcc(e.Native);
				case ECppExceptionKind.SCHEDULER_BUSY:
					return new ExceptionSchedulerBusy(e.Native);
				case ECppExceptionKind.OPEN:
					return new ExceptionOpen(e.Native);
				case ECppExceptionKind.DEVICE_OPEN:
					return new ExceptionDeviceOpen(e.Native);
				case ECppExceptionKind.HARDWARE_IO:
					return new ExceptionHardwareIo(e.Native);
				case ECppExceptionKind.TERMINATION:
					return new ExceptionTermination(e.Native);
				case ECppExceptionKind.PULL_UP_CURRENT:
					return new ExceptionPullUpCurrent(e.Native);
				case ECppExceptionKind.LEVEL_THRESHOLD:
					return new ExceptionLevelThreshold(e.Native);
				case ECppExceptionKind.I2C_VCC_SUPPLY:
					return new ExceptionI2cVccSupply(e.Native);
				case ECppExceptionKind.OUTPUT_TESTPIN:
					return new ExceptionOutputTestpin(e.Native);
				case ECppExceptionKind.INPUT_TESTPIN:
					return new ExceptionInputTestpin(e.Native);
				case ECppExceptionKind.BUS_TYPE:
					return new ExceptionBusType(e.Native);
				case ECppExceptionKind.I2C_ADDRESS:
					return new ExceptionI2cAddress(e.Native);
				case ECppExceptionKind.SMB_I2C_ADDRESS:
					return new ExceptionSmbI2cAddress(e.Native);
				// The tracer and ADC kinds map to separate types, so a busy tracer and a busy ADC
				// raise different exceptions even though both are busy states.
				case ECppExceptionKind.TRACER_NOT_SUPPORTED:
					return new ExceptionTracerNotSupported(e.Native);
				case ECppExceptionKind.TRACER_BUSY:
					return new ExceptionTracerBusy(e.Native);
				case ECppExceptionKind.TRACER_FILTER:
					return new ExceptionTracerFilter(e.Native);
				case ECppExceptionKind.TRACER_MODE:
					return new ExceptionTracerMode(e.Native);
				case ECppExceptionKind.ADC_NOT_SUPPORTED:
					return new ExceptionAdcNotSupported(e.Native);
				case ECppExceptionKind.ADC_SAMPLING_RATE:
					return new ExceptionAdcSamplingRate(e.Native);
				case ECppExceptionKind.ADC_PRE_TRIGGER:
					return new ExceptionAdcPreTrigger(e.Native);
				case ECppExceptionKind.ADC_TRIGGER:
					return new ExceptionAdcTrigger(e.Native);
				case ECppExceptionKind.ADC_BUSY:
					return new ExceptionAdcBusy(e.Native);
				case ECppExceptionKind.ADC_NOT_FINISHED:
					return new ExceptionAdcNotFinished(e.Native);
				// The master kinds cover busy and running states, bitrate, master code, transfer,
				// address, arbitration, protocol, incomplete transfers, SMBus size and PEC checks
				// and timeouts; each keeps its own type, so a caller can, for example, tell an
				// arbitration loss from a timeout.
				case ECppExceptionKind.MASTER_NOT_SUPPORTED:
					return new ExceptionMasterNotSupported(e.Native);
				case ECppExceptionKind.MASTER_BUSY:
					return new ExceptionMasterBusy(e.Native);
				case ECppExceptionKind.MASTER_RUNNING:
					return new ExceptionMasterRunning(e.Native);
				case ECppExceptionKind.MASTER_INVALID_BITRATE:
					return new ExceptionMasterInvalidBitrate(e.Native);
				case ECppExceptionKind.MASTER_INVALID_MASTER_CODE:
					return new ExceptionMasterInvalidMasterCode(e.Native);
				case ECppExceptionKind.MASTER_INVALID_TRANSFER:
					return new ExceptionMasterInvalidTransfer(e.Native);
				case ECppExceptionKind.MASTER_ADDRESS:
					return new ExceptionMasterAddress(e.Native);
				case ECppExceptionKind.MASTER_ARBITRATION:
					return new ExceptionMasterArbitration(e.Native);
				case ECppExceptionKind.MASTER_I2C_PROTOCOL:
					return new ExceptionMasterI2cProtocol(e.Native);
				case ECppExceptionKind.MASTER_INCOMPLETE_RX:
					return new ExceptionMasterIncompleteRx(e.Native);
				case ECppExceptionKind.MASTER_INCOMPLETE_TX:
					return new ExceptionMasterIncompleteTx(e.Native);
				case ECppExceptionKind.MASTER_SMB_INVALID_SIZE:
					return new ExceptionMasterSmbInvalidSize(e.Native);
				case ECppExceptionKind.MASTER_SMB_PEC_FAILED:
					return new ExceptionMasterSmbPecFailed(e.Native);
				case ECppExceptionKind.MASTER_TIMEOUT:
					return new ExceptionMasterTimeout(e.Native);
				case ECppExceptionKind.MASTER_WATCHDOG_TIMEOUT:
					return new ExceptionMasterWatchdogTimeout(e.Native);
				case ECppExceptionKind.ARP_I2C_ADDRESSES_EXHAUSTED:
					return new ExceptionArpI2cAddressesExhausted(e.Native);
				case ECppExceptionKind.ARP_INVALID_RESPONSE:
					return new ExceptionArpInvalidResponse(e.Native);
				case ECppExceptionKind.TRACII_CPU_NOT_SUPPORTED:
					return new ExceptionTraciiCpuNotSupported(e.Native);
				case ECppExceptionKind.TRACII_CPU_BUSY:
					return new ExceptionTraciiCpuBusy(e.Native);
				case ECppExceptionKind.TRACII_CPU_PROGRAM_SIZE:
					return new ExceptionTraciiCpuProgramSize(e.Native);
				// The slave RAM enhanced and negative tester kinds close the table; like the rest,
				// each maps to the exception class whose name repeats the kind.
				case ECppExceptionKind.SLAVE_RAM_ENHANCED_NOT_SUPPORTED:
					return new ExceptionSlaveRamEnhancedNotSupported(e.Native);
				case ECppExceptionKind.SLAVE_RAM_ENHANCED_BUSY:
					return new ExceptionSlaveRamEnhancedBusy(e.Native);
				case ECppExceptionKind.SLAVE_RAM_ENHANCED_ADDRESS:
					return new ExceptionSlaveRamEnhancedAddress(e.Native);
				case ECppExceptionKind.SLAVE_RAM_ENHANCED_MEMORY_SIZE:
					return new ExceptionSlaveRamEnhancedMemorySize(e.Native);
				case ECppExceptionKind.SLAVE_RAM_ENHANCED_TIMEOUT:
					return new ExceptionSlaveRamEnhancedTimeout(e.Native);
				case ECppExceptionKind.SLAVE_RAM_ENHANCED_SET_DATA:
					return new ExceptionSlaveRamEnhancedSetData(e.Native);
				case ECppExceptionKind.NEGATIVE_TESTER_NOT_SUPPORTED:
					return new ExceptionNegativeTesterNotSupported(e.Native);
				case ECppExceptionKind.NEGATIVE_TESTER_BUSY:
					return new ExceptionNegativeTesterBusy(e.Native);
				case ECppExceptionKind.NEGATIVE_TESTER_PROGRAM_SIZE:
					return new ExceptionNegativeTesterProgramSize(e.Native);
				case ECppExceptionKind.NEGATIVE_TESTER_INVALID_ARGUMENT:
					return new ExceptionNegativeTesterInvalidArgument(e.Native);
				// A kind without a case here, including any kind added to ECppExceptionKind
				// without one, returns the original NativeException unchanged, so a handler for a
				// specific managed type will not catch it; supporting a new kind means adding its
				// case above.
				default:
					return e;
			}
		}
	}
}
