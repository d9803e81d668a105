using System;
using brabevex.I2cApi.Cpp;

namespace brabevex.I2cApi.DotNet
{
  /// <summary>
  /// Base exception raised by every library command that fails.
  /// </summary>
  public abstract class Exception :
    System.Exception
  {
    /// <summary>
    /// Root of the library's exception tree. Catching this type catches every typed failure mapped
    /// from a native error, and no other System.Exception.
    /// </summary>
    protected
    Exception(string description, System.Exception inner_exception) :
      base(description, inner_exception) { }
    /// <summary>
    /// Used by the intermediate bases that carry only a description. None of them pass an inner
    /// exception.
    /// </summary>
    protected
    Exception(string description) :
      base(description) { }
  }

  /// <summary>
  /// Raised if a command has a null pointer as an argument.
  /// </summary>
  public class ExceptionNullPointer :
    Exception
  {
    /// <summary>
    /// Every mapped exception reads Description from the native exception record, so exp must not
    /// be null. The text is converted from a byte string when the exception is built.
    /// </summary>
    unsafe
    internal
    ExceptionNullPointer(CException* exp) :
      base(UnmanagedStrings.ToString((byte*)exp->Description)) { }
  }

  /// <summary>
  /// Raised if an Input/Output (I/O) error occurs when using the USB port, for
  /// example, if the Tracii is disconnected or unplugged during operation.
  /// </summary>
  public class ExceptionIo :
    Exception
  {
    unsafe
    internal
    ExceptionIo(CException* exp) :
      base(UnmanagedStrings.ToString((byte*)exp->Description)) { }
  }

  /// <summary>
  /// Raised if the Scheduler version is incompatible with the library.
  /// </summary>
  public class ExceptionSchedulerVersion :
    Exception
  {
    unsafe
    internal
    ExceptionSchedulerVersion(CException* exp) :
      base(UnmanagedStrings.ToString((byte*)exp->Description)) { }
  }

  /// <summary>
  /// Raised if authentication for an optional service failed.
  /// </summary>
  public class ExceptionAuthentication :
    Exception
  {
    unsafe
    internal
    ExceptionAuthentication(CException* exp) :
      base(UnmanagedStrings.ToString((byte*)exp->Description)) { }
  }

  /// <summary>
  /// Raised if the library fails to obtain the license data from the
  /// hardware. 
  /// </summary>
  public class ExceptionLicenseData :
    Exception
  {
    /// <summary>
    /// Constructing this exception blocks the calling thread for one second.
    /// </summary>
    unsafe
    internal
    ExceptionLicenseData(CException* exp) :
      base(UnmanagedStrings.ToString((byte*)exp->Description))
    {
      // Runs after the message is set, on whatever thread builds the exception.
      System.Threading.Thread.Sleep(1000);
    }
  }

  /// <summary>
  /// Raised if the kernel driver version is incompatible with the library.
  /// </summary>
  public class ExceptionDriverVersion :
    Exception
  {
    unsafe
    internal
    ExceptionDriverVersion(CException* exp) :
      base(UnmanagedStrings.ToString((byte*)exp->Description)) { }
  }

  /// <summary>
  /// Raised if the software license has expired.  Note that it may simply imply that you need to renew your service contract.
  /// </summary>
  public class ExceptionServiceContractExpired :
    Exception
  {
    unsafe
    internal
    ExceptionServiceContractExpired(CException* exp) :
      base(UnmanagedStrings.ToString((byte*)exp->Description)) { }
  }

  /// <summary>
  /// Raised if the I2C VCC voltage is too low to communicate with a bus.
  /// It is recommended that the application stop communication on the
  /// bus until the problem is resolved.  This exception is not raised if
  /// the Tracii is not configured to supply power to the external
  /// devices connected to the bus.
  /// </summary>
  public class ExceptionI2cVcc :
    Exception
  {
    unsafe
    internal
    ExceptionI2cVcc(CException* exp) :
      base(UnmanagedStrings.ToString((byte*)exp->Description)) { }
  }

  /// <summary>
  /// Raised if the Tracii could not switch states because a
  /// non-interruptible (masked) task is running.  The beginning of the masked task is 
  /// unpredictable.  Thus, the application must call this command several
  /// times until the state switching succeeds.  It should wait a short random time
  /// between calls.
  /// </summary>
  public class ExceptionSchedulerBusy :
    Exception
  {
    /// <summary>
    /// Signals a retry condition rather than a hard failure. Callers are expected to repeat the
    /// command after a short random wait.
    /// </summary>
    unsafe
    internal
    ExceptionSchedulerBusy(CException* exp) :
      base(UnmanagedStrings.ToString((byte*)exp->Description)) { }
  }

  /// <summary>
  /// Raised if the library could not open the USB port.
  /// </summary>
  public class ExceptionOpen :
    Exception
  {
    unsafe
    internal
    ExceptionOpen(CException* exp) :
      base(UnmanagedStrings.ToString((byte*)exp->Description)) { }
  }

  /// <summary>
  /// Raised if the library did not receive the expected response from the
  /// Tracii hardware testing device.
  /// </summary>
  public class ExceptionDeviceOpen :
    Exception
  {
    unsafe
    internal
    ExceptionDeviceOpen(CException* exp) :
      base(UnmanagedStrings.ToString((byte*)exp->Description)) { }
  }

  /// <summary>
  /// Raised if an hardware error occurred when using the
  /// hardware device.
  /// </summary>
  public class ExceptionHardwareIo :
    Exception
  {
    unsafe
    internal
    ExceptionHardwareIo(CException* exp) :
      base(UnmanagedStrings.ToString((byte*)exp->Description)) { }
  }

  /// <summary>
  /// Raised if the Tracii could not switch states because a pin
  /// termination change (open drain or push-pull is in progress.  The delay
  /// between changing pin termination for the first time and freeing the
  /// scheduler, that is switching to
  /// but not terminating the first drive
  /// after the pins are terminated.  If the Terminate Reset Delay is cleared, then
  /// this exception is not raised.
  /// </summary>
  public class ExceptionTermination :
    Exception
  {
    /// <summary>
    /// Like the busy case, this can clear once the termination change finishes, so the command may
    /// be retried.
    /// </summary>
    unsafe
    internal
    ExceptionTermination(CException* exp) :
      base(UnmanagedStrings.ToString((byte*)exp->Description)) { }
  }

  /// <summary>
  /// Raised if the pull-up current is too high for the Tracii to drive SDA or SCL.
  /// The pull-ups may be built into a device on the bus, or they may be
  /// installed externally.
  /// </summary>
  public class ExceptionPullUpCurrent :
    Exception
  {
    unsafe
    internal
    ExceptionPullUpCurrent(CException* exp) :
      base(UnmanagedStrings.ToString((byte*)exp->Description)) { }
  }

  /// <summary>
  /// Raised if the library timed out waiting for the Tracii to detect a logic
  /// level change.  The tested levels are VOL, that is a logic
  /// low, when pull-ups are disabled, and VIH, that is a logic high, when pull-ups are
  /// enabled.
  /// </summary>
  public class ExceptionLevelThreshold :
    Exception
  {
    unsafe
    internal
    ExceptionLevelThreshold(CException* exp) :
      base(UnmanagedStrings.ToString((byte*)exp->Description)) { }
  }

  /// <summary>
  /// Raised if the I2C VCC voltage supply is too high.  This exception is
  /// not raised if the VCC supply is disabled by the application or if the
  /// Tracii was not configured to supply I2C VCC.
  /// </summary>
  public class ExceptionI2cVccSupply :
    Exception
  {
    unsafe
    internal
    ExceptionI2cVccSupply(CException* exp) :
      base(UnmanagedStrings.ToString((byte*)exp->Description)) { }
  }

  /// <summary>
  /// Raised if the Tracii could not drive or release a pin (SDA or SCL).
  /// </summary>
  public class ExceptionOutputTestpin :
    Exception
  {
    unsafe
    internal
    ExceptionOutputTestpin(CException* exp) :
      base(UnmanagedStrings.ToString((byte*)exp->Description)) { }
  }

  /// <summary>
  /// Raised if the library fails to read the state of a pin
  /// (SDA or SCL).
  /// </summary>
  public class ExceptionInputTestpin :
    Exception
  {
    unsafe
    internal
    ExceptionInputTestpin(CException* exp) :
      base(UnmanagedStrings.ToString((byte*)exp->Description)) { }
  }

  /// <summary>
  /// Raised if a bus type is not supported or incompatible with an
  /// instance of the master class.
  /// </summary>
  public class ExceptionBusType :
    Exception
  {
    unsafe
    internal
    ExceptionBusType(CException* exp) :
      base(UnmanagedStrings.ToString((byte*)exp->Description)) { }
  }

  /// <summary>
  /// Raised if the 7-bit I2C address is invalid.  The address may be either
  /// outside of range or reserved if bit 3, 2, or 1 is set.
  /// </summary>
  public class ExceptionI2cAddress :
    Exception
  {
    unsafe
    internal
    ExceptionI2cAddress(CException* exp) :
      base(UnmanagedStrings.ToString((byte*)exp->Description)) { }

    internal
    ExceptionI2cAddress(ushort address, bool ten_bit_address) :
      base(string.Format("0x{0:X} is no valid {1} bit I2C address.", address, ten_bit_address ? 10 : 7)) { }
  }

  /// <summary>
  /// Raised if the first address of an address range lies behind its last address.
  /// </summary>
  public class ExceptionI2cAddressRange :
    Exception
  {
    internal
    ExceptionI2cAddressRange(I2cAddress first, I2cAddress last) :
      base(string.Format("The I2C address range {0} .. {1} is invalid.", first, last)) { }
  }

  /// <summary>
  /// Raised if the SMBus 7-bit I2C address is not supported. The
  /// address may be either outside of range or reserved if bit 3, 2, or 1 is
  /// set.
  /// </summary>
  public class ExceptionSmbI2cAddress :
    Exception
  {
    unsafe
    internal
    ExceptionSmbI2cAddress(CException* exp) :
      base(UnmanagedStrings.ToString((byte*)exp->Description)) { }

    internal
    ExceptionSmbI2cAddress() :
      base("SMBus supports 7 bit I2C addresses only.") { }
  }

  /// <summary>
  /// Base exception raised by tracer commands.
  /// </summary>
  public abstract class ExceptionTracer :
    Exception
  {
    /// <summary>
    /// Groups tracer failures so callers can catch them with a single handler. Only derived classes
    /// can construct it.
    /// </summary>
    protected
    ExceptionTracer(string description) :
      base(description) { }
  }

  /// <summary>
  /// Base exception raised by master commands.
  /// </summary>
  public abstract class ExceptionMaster :
    Exception
  {
    /// <summary>
    /// Groups controller-mode failures. Catching this type also catches
    /// ExceptionMasterInvalidBitrate, which slave-RAM and ARP operations can raise too.
    /// </summary>
    protected
    ExceptionMaster(string description) :
      base(description) { }
  }

  /// <summary>
  /// Base exception raised by ADC commands.
  /// </summary>
  public abstract class ExceptionAdc :
    Exception
  {
    /// <summary>
    /// Groups ADC failures so sampling errors can be told apart from bus errors.
    /// </summary>
    protected
    ExceptionAdc(string description) :
      base(description) { }
  }

  /// <summary>
  /// Base exception raised by tiny-i2c CPU commands.
  /// </summary>
  public abstract class ExceptionTraciiCpu :
    Exception
  {
    /// <summary>
    /// Groups tiny-i2c CPU failures. The busy and program-size cases derive from it.
    /// </summary>
    protected
    ExceptionTraciiCpu(string description) :
      base(description) { }
  }

  /// <summary>
  /// Base exception raised by SLAVE-RAM-ENHANCED commands.
  /// </summary>
  public abstract class ExceptionSlaveRamEnhanced :
    Exception
  {
    /// <summary>
    /// Groups failures raised by the emulated dual-address slave.
    /// </summary>
    protected
    ExceptionSlaveRamEnhanced(string description) :
      base(description) { }
  }

  /// <summary>
  /// Base exception raised if a negative tester function call failed to
  /// raise an exception.
  /// </summary>
  public abstract class ExceptionNegativeTester :
    Exception
  {
    /// <summary>
    /// Base for failures where an expected error did not occur. It has no concrete subclass in this
    /// file.
    /// </summary>
    protected
    ExceptionNegativeTester(string description) :
      base(description) { }
  }

  /// <summary>
  /// Raised if the Tracii hardware device does not implement the bus
  /// tracer.
  /// </summary>
  public class ExceptionTracerNotSupported :
    ExceptionTracer
  {
    unsafe
    internal
    ExceptionTracerNotSupported(CException* exp) :
      base(UnmanagedStrings.ToString((byte*)exp->Description)) { }
  }

  /// <summary>
  /// Raised if the trace buffer is being accessed while the bus tracer is
  /// running.
  /// </summary>
  public class ExceptionTracerBusy :
    ExceptionTracer
  {
    unsafe
    internal
    ExceptionTracerBusy(CException* exp) :
      base(UnmanagedStrings.ToString((byte*)exp->Description)) { }
  }

  /// <summary>
  /// Raised if the Filter settings could not be updated in the Tracii
  /// hardware.
  /// </summary>
  public class ExceptionTracerFilter :
    ExceptionTracer
  {
    unsafe
    internal
    ExceptionTracerFilter(CException* exp) :
      base(UnmanagedStrings.ToString((byte*)exp->Description)) { }
  }

  /// <summary>
  /// Raised if the Tracii hardware ADC is unavailable or not supported by
  /// the hardware.
  /// </summary>
  public class ExceptionAdcNotSupported :
    ExceptionAdc
  {
    unsafe
    internal
    ExceptionAdcNotSupported(CException* exp) :
      base(UnmanagedStrings.ToString((byte*)exp->Description)) { }
  }

  /// <summary>
  /// Raised if the ADC sampling rate is invalid.
  /// </summary>
  public class ExceptionAdcSamplingRate :
    ExceptionAdc
  {
    unsafe
    internal
    ExceptionAdcSamplingRate(CException* exp) :
      base(UnmanagedStrings.ToString((byte*)exp->Description)) { }
  }

  /// <summary>
  /// Raised if the Pretrigger is out of range.
  /// </summary>
  public class ExceptionAdcPreTrigger :
    ExceptionAdc
  {
    unsafe
    internal
    ExceptionAdcPreTrigger(CException* exp) :
      base(UnmanagedStrings.ToString((byte*)exp->Description)) { }
  }

  /// <summary>
  /// Raised if the trigger spec is invalid.
  /// </summary>
  public class ExceptionAdcTrigger :
    ExceptionAdc
  {
    unsafe
    internal
    ExceptionAdcTrigger(CException* exp) :
      base(UnmanagedStrings.ToString((byte*)exp->Description)) { }
  }

  /// <summary>
  /// Raised if the ADC is busy.
  /// </summary>
  public class ExceptionAdcBusy :
    ExceptionAdc
  {
    unsafe
    internal
    ExceptionAdcBusy(CException* exp) :
      base(UnmanagedStrings.ToString((byte*)exp->Description)) { }
  }

  /// <summary>
  /// Raised if the sampling did not complete before the timeout.
  /// </summary>
  public class ExceptionAdcNotFinished :
    ExceptionAdc
  {
    unsafe
    internal
    ExceptionAdcNotFinished(CException* exp) :
      base(UnmanagedStrings.ToString((byte*)exp->Description)) { }
  }

  /// <summary>
  /// Raised if the hardware master is not supported on the hardware.
  /// </summary>
  public class ExceptionMasterNotSupported :
    ExceptionMaster
  {
    unsafe
    internal
    ExceptionMasterNotSupported(CException* exp) :
      base(UnmanagedStrings.ToString((byte*)exp->Description)) { }
  }

  /// <summary>
  /// Raised if the PCA9665 controller detected a data transfer on the bus,
  /// and is busy with it.  It is recommended that you call this
  /// command after a controller-mode transfer failed to determine when the
  /// controller becomes unbusy.  When the controller is unbusy, it is safe
  /// to start another controller-mode transfer.
  /// </summary>
  public class ExceptionMasterBusy :
    ExceptionMaster
  {
    /// <summary>
    /// A caller may poll until this stops being raised before starting another controller-mode
    /// transfer.
    /// </summary>
    unsafe
    internal
    ExceptionMasterBusy(CException* exp) :
      base(UnmanagedStrings.ToString((byte*)exp->Description)) { }
  }

  /// <summary>
  /// Raised if the PCA9665 controller became
  /// unable to perform the requested transfer.
  /// </summary>
  public class ExceptionMasterRunning :
    ExceptionMaster
  {
    unsafe
    internal
    ExceptionMasterRunning(CException* exp) :
      base(UnmanagedStrings.ToString((byte*)exp->Description)) { }
  }

  /// <summary>
  /// Raised if the I2C bit rate is less than the minimum, which is 5000
  /// bits/second.  It may be raised by calls to master operation functions,
  /// slave-RAM operation functions, or ARP dispatcher operation functions.
  /// </summary>
  public class ExceptionMasterInvalidBitrate :
    ExceptionMaster
  {
    /// <summary>
    /// The minimum is 5000 bits/second; a lower rate raises this exception.
    /// </summary>
    unsafe
    internal
    ExceptionMasterInvalidBitrate(CException* exp) :
      base(UnmanagedStrings.ToString((byte*)exp->Description)) { }
  }

  /// <summary>
  /// Raised if the PCA9665 controller's indirect master code is invalid in
  /// High-speed mode.  The master code must be neither 0x00 nor 0x02.
  /// </summary>
  public class ExceptionMasterInvalidMasterCode :
    ExceptionMaster
  {
    /// <summary>
    /// In high-speed mode, a master code of 0x00 or 0x02 raises this exception.
    /// </summary>
    unsafe
    internal
    ExceptionMasterInvalidMasterCode(CException* exp) :
      base(UnmanagedStrings.ToString((byte*)exp->Description)) { }
  }

  /// <summary>
  /// Raised if the transfer had invalid settings in the tx head, rx head, rx
  /// buffer, tx buffer, or flags databox.  It may also be raised if STOP
  /// Mode was ACTIVE while the RX buffer contains no data.
  /// </summary>
  public class ExceptionMasterInvalidTransfer :
    ExceptionMaster
  {
    unsafe
    internal
    ExceptionMasterInvalidTransfer(CException* exp) :
      base(UnmanagedStrings.ToString((byte*)exp->Description)) { }
  }

  /// <summary>
  /// Raised if the controller is in slave mode and an address
  /// different from the indirect address is detected on the bus.  In this
  /// mode, normal slave addressed, slave-RAM-enhanced addressed, and ARP
  /// protocol addresses are recognized, and place the controller in the
  /// appropriate slave mode.  If only the indirect address is enabled,
  /// then the controller may only become a slave via the signalling API
  /// (software jumper).  For more detail on these modes, see the Tracii
  /// User's Guide.
  /// </summary>
  public class ExceptionMasterAddress :
    ExceptionMaster
  {
    unsafe
    internal
    ExceptionMasterAddress(CException* exp) :
      base(UnmanagedStrings.ToString((byte*)exp->Description)) { }
  }

  /// <summary>
  /// Raised if the PCA9665 controller become a slave after a master write
  /// transfer, and it is not ready to load anymore data to the I2C bus.
  /// </summary>
  public class ExceptionMasterIncompleteTx :
    ExceptionMaster
  {
    unsafe
    internal
    ExceptionMasterIncompleteTx(CException* exp) :
      base(UnmanagedStrings.ToString((byte*)exp->Description)) { }
  }

  /// <summary>
  /// Raised if the PCA9665 controller become a slave before the end of a
  /// master read transfer, and it is not ready to load anymore data to
  /// shift on the I2C bus.
  /// </summary>
  public class ExceptionMasterIncompleteRx :
    ExceptionMaster
  {
    unsafe
    internal
    ExceptionMasterIncompleteRx(CException* exp) :
      base(UnmanagedStrings.ToString((byte*)exp->Description)) { }
  }

  /// <summary>
  /// Raised if the PCA9665 controller lost arbitration during a master
  /// transfer.
  /// </summary>
  public class ExceptionMasterArbitration :
    ExceptionMaster
  {
    unsafe
    internal
    ExceptionMasterArbitration(CException* exp) :
      base(UnmanagedStrings.ToString((byte*)exp->Description)) { }
  }

  /// <summary>
  /// Raised if the library detected a PCA9665 controller clock extension
  /// timeout.
  /// </summary>
  public class ExceptionMasterTimeout :
    ExceptionMaster
  {
    unsafe
    internal
    ExceptionMasterTimeout(CException* exp) :
      base(UnmanagedStrings.ToString((byte*)exp->Description)) { }
  }

  /// <summary>
  /// Raised if the PCA9665 controller aborts a transfer if SCL remains low
  /// for 30 msec (typ 0.4msec). (This spec item does not apply
  /// during slave-RAM-addressed transfers.)
  /// </summary>
  public class ExceptionMasterWatchdogTimeout :
    ExceptionMaster
  {
    unsafe
    internal
    ExceptionMasterWatchdogTimeout(CException* exp) :
      base(UnmanagedStrings.ToString((byte*)exp->Description)) { }
  }

  /// <summary>
  /// Raised if the PCA9665 controller become a slave because of improper
  /// I2C addressing, early termination, improper sequencing, or improper
  /// control information.  This error is raised by calling master functions
  /// with an inappropriate address or transfer size.
  /// </summary>
  public class ExceptionMasterI2cProtocol :
    ExceptionMaster
  {
    unsafe
    internal
    ExceptionMasterI2cProtocol(CException* exp) :
      base(UnmanagedStrings.ToString((byte*)exp->Description)) { }
  }

  /// <summary>
  /// Raised if the controller detected a CRC mismatch at the end of a bus
  /// transfer because the PEC byte transmitted from the slave device does
  /// not match the PEC byte calculated from the received data by the
  /// controller.
  /// </summary>
  public class ExceptionMasterSmbPecFailed :
    ExceptionMaster
  {
    unsafe
    internal
    ExceptionMasterSmbPecFailed(CException* exp) :
      base(UnmanagedStrings.ToString((byte*)exp->Description)) { }
  }

  /// <summary>
  /// Raised if an SMBus transfer was attempted with the transfer size
  /// larger than 32 bytes.
  /// </summary>
  public class ExceptionMasterSmbInvalidSize :
    ExceptionMaster
  {
    /// <summary>
    /// An SMBus transfer size of up to 32 bytes is accepted; 33 or more raises this exception.
    /// </summary>
    unsafe
    internal
    ExceptionMasterSmbInvalidSize(CException* exp) :
      base(UnmanagedStrings.ToString((byte*)exp->Description)) { }

    internal
    ExceptionMasterSmbInvalidSize() :
      base("An SMBus block holds 255 bytes at most.") { }
  }

  /// <summary>
  /// Raised if the ARP dispatcher received an invalid ARP response from a
  /// managed device.  It typically applies if the ARP address change command was
  /// issued.
  /// </summary>
  public class ExceptionArpInvalidResponse :
    Exception
  {
    /// <summary>
    /// Derives directly from the root type, so a handler for ExceptionMaster does not catch ARP
    /// failures.
    /// </summary>
    unsafe
    internal
    ExceptionArpInvalidResponse(CException* exp) :
      base(UnmanagedStrings.ToString((byte*)exp->Description)) { }
  }

  /// <summary>
  /// Raised if the ARP dispatcher could not assign an address to the next
  /// device on the bus because it already assigned addresses to all devices
  /// in a software-defined device manager list.  Usually, that scenario is
  /// an indication that a new device was plugged onto the bus.
  /// </summary>
  public class ExceptionArpI2cAddressesExhausted :
    Exception
  {
    /// <summary>
    /// Also derives from the root type. It usually means a device was added after the device list
    /// was built.
    /// </summary>
    unsafe
    internal
    ExceptionArpI2cAddressesExhausted(CException* exp) :
      base(UnmanagedStrings.ToString((byte*)exp->Description)) { }
  }

  /// <summary>
  /// Raised if a Tracii hardware device does not support the tiny-i2c CPU.
  /// </summary>
  public class ExceptionTraciiCpuNotSupported :
    ExceptionTraciiCpu
  {
    unsafe
    internal
    ExceptionTraciiCpuNotSupported(CException* exp) :
      base(UnmanagedStrings.ToString((byte*)exp->Description)) { }
  }

  /// <summary>
  /// Raised if the program interface is busy with a transfer to the hardware
  /// device.
  /// </summary>
  public class ExceptionTraciiCpuBusy :
    ExceptionTraciiCpu
  {
    /// <summary>
    /// A busy condition that can clear once the pending transfer to the device completes.
    /// </summary>
    unsafe
    internal
    ExceptionTraciiCpuBusy(CException* exp) :
      base(UnmanagedStrings.ToString((byte*)exp->Description)) { }
  }

  /// <summary>
  /// Raised if the size of the program exceeds the maximum size
  /// that may be transferred.
  /// </summary>
  public class ExceptionTraciiCpuProgramSize :
    ExceptionTraciiCpu
  {
    unsafe
    internal
    ExceptionTraciiCpuProgramSize(CException* exp) :
      base(UnmanagedStrings.ToString((byte*)exp->Description)) { }
  }

  /// <summary>
  /// Raised if a Tracii hardware device does not support the
  /// mode to emulate the TI24AA256UID's dual-address behavior.
  /// </summary>
  public class ExceptionSlaveRamEnhancedNotSupported :
    ExceptionSlaveRamEnhanced
  {
    unsafe
    internal
    ExceptionSlaveRamEnhancedNotSupported(CException* exp) :
      base(UnmanagedStrings.ToString((byte*)exp->Description)) { }
  }

  /// <summary>
  /// Raised if the program interface is busy with a transfer to the hardware
  /// device.
  /// </summary>
  public class ExceptionSlaveRamEnhancedBusy :
    ExceptionSlaveRamEnhanced
  {
    /// <summary>
    /// Same busy meaning as the CPU case, but under the slave base type, so handlers for the two do
    /// not overlap.
    /// </summary>
    unsafe
    internal
    ExceptionSlaveRamEnhancedBusy(CException* exp) :
      base(UnmanagedStrings.ToString((byte*)exp->Description)) { }
  }

  /// <summary>
  /// Raised if the 7-bit I2C address is outside the supported range or
  /// reserved.  
  /// </summary>
  public class ExceptionSlaveRamEnhancedAddress :
    ExceptionSlaveRamEnhanced
  {
    unsafe
    internal
    ExceptionSlaveRamEnhancedAddress(CException* exp) :
      base(UnmanagedStrings.ToString((byte*)exp->Description)) { }
  }

  /// <summary>
  /// Raised if the size of the memory exceeds the supported maximum.
  /// </summary>
  public class ExceptionSlaveRamEnhancedMemorySize :
    ExceptionSlaveRamEnhanced
  {
    unsafe
    internal
    ExceptionSlaveRamEnhancedMemorySize(CException* exp) :
      base(UnmanagedStrings.ToString((byte*)exp->Description)) { }
  }
}
