/*
 * Checks an IrdDevice description for consistency and stops at the first broken rule by throwing
 * ExceptionIrdDeviceVerification, whose message names the field or ID at fault. VerifyHeader runs
 * only the I2C-address and header checks. Verify runs those two and then the register, type,
 * value-source, ID and reference checks, in that order, and later steps lean on what earlier ones
 * enforced. Duplicate addresses and IDs are found by adding them to a Dictionary and turning its
 * ArgumentException into a verification error. ValueNameComparer orders an integer type's value
 * names so that overlapping ranges can be found with a forward scan that stops early.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;

namespace brabevex.I2cApi.DotNet
{
    /// <summary>
    /// Each check in IrdDeviceVerifier signals a broken rule with this type, and the message text
    /// identifies the offending object.
    /// </summary>
    public class ExceptionIrdDeviceVerification : Exception
    {
        /// <summary>
        /// Used when a lower-level error is the cause, such as a failed formula parse, which is
        /// then kept as InnerException.
        /// </summary>
        public ExceptionIrdDeviceVerification(String msg, Exception inner_exception):
           base(msg, inner_exception)
        {}
        public ExceptionIrdDeviceVerification(String msg):
            base(msg)
        {}
    }

    /// <summary>
    /// Holds no fields, so one instance can verify any number of devices in turn; every method
    /// works only on the IrdDevice passed in.
    /// </summary>
    public sealed class IrdDeviceVerifier
    {
        // **************************************************************************
        // public methods
        // **************************************************************************  
        public void VerifyHeader(IrdDevice dev)
        {
            // Address checks come first, so a device without addresses fails before its name or
            // manufacturer is looked at.
            VerifyI2cAddresses(dev);
            VerifyHeaderBackend(dev);
        }
        // --------------------------------------------------------------------------  
        public void Verify(IrdDevice dev)
        {
            VerifyI2cAddresses(dev);
            VerifyHeaderBackend(dev);
            // VerifyRegisters tests sub-address ranges only for widths 1 and 2, which is sound
            // only because VerifyHeaderBackend has already refused every other SubAddrWidth.
            VerifyRegisters(dev);
            VerifyTypes(dev);
            VerifySources(dev);
            // IDs must be unique across registers, types and values together, so this check needs
            // all three collections at once.
            VerifyIds(dev);
            // References are resolved last, after each referenced register and type has passed its
            // own checks.
            VerifyIdRefs(dev);
        }
        // **************************************************************************
        // private methods
        // **************************************************************************
        private ExceptionIrdDeviceVerification CreateRegisterException(String id, String msg)
        {
            // Only builds the exception; each caller throws it, so every register check shares the
            // message prefix that names the register ID.
            return new ExceptionIrdDeviceVerification(String.Format("The " +
                "IrdDevice::Register object with the ID \"{0}\" in " +
                "IrdDevice::Registers is not valid. {1}", id, msg));
        }
        // --------------------------------------------------------------------------
        private ExceptionIrdDeviceVerification CreateTypeException(String id, String msg)
        {
            return new ExceptionIrdDeviceVerification(String.Format("The " +
                "IrdDevice::Type object with the ID \"{0}\" in IrdDevice::Types " +
                "is not valid. {1}", id, msg));
        }
        // --------------------------------------------------------------------------
        private ExceptionIrdDeviceVerification CreateTypeException(
           String id,
           String msg,
           Exception inner_exception)
        {
            // Same message as the two-argument overload, with the causing exception kept as
            // InnerException; formula parse errors use this form.
            return new ExceptionIrdDeviceVerification(String.Format("The " +
                "IrdDevice::Type object with the ID \"{0}\" in IrdDevice::Types " +
                "is not valid. {1}", id, msg), inner_exception);
        }
        // --------------------------------------------------------------------------
        private ExceptionIrdDeviceVerification CreateValueException(String id, String msg)
        {
            // The value is identified by its Name in the message, not by its Id.
            return new ExceptionIrdDeviceVerification(String.Format("The " +
                "IrdDevice::Value object with the name \"{0}\" in " +
                "IrdDevice::Values is not valid. {1}", id, msg));
        }
        // --------------------------------------------------------------------------
        private void VerifyI2cAddresses(IrdDevice dev)
        {
            Boolean isTenBitAddress = true;
            // addr is declared outside the try so the catch can name the address whose Add failed.
            I2cAddress addr = null;

            // An empty address list is refused before any other address check.
            if (dev.I2cAddresses.Count == 0)
            {
                throw new ExceptionIrdDeviceVerification("IrdDevice::I2cAddresses " +
                    "does not contain any I2C addresses.");
            }

            Boolean occurence_of_ten_bit_addr = false;
            // Only the keys matter: Dictionary.Add throws ArgumentException on a key already
            // present, and key equality comes from I2cAddress's Equals and GetHashCode.
            Dictionary<I2cAddress, Object> addresses_dict = new Dictionary<I2cAddress, Object>();
            try
            {
                foreach (var list_entry in dev.I2cAddresses)
                {
                    addr = list_entry as I2cAddress;
                    if (addr != null)
                    {
                        // Single addresses and addresses expanded from ranges share one
                        // dictionary, so an address listed alone and again inside a range counts
                        // as a duplicate.
                        addresses_dict.Add(addr, null);

                        // Comparing with the constant true means any one ten-bit address, alone or
                        // inside a range, sets the flag.
                        if (addr.IsTenBitAddress == isTenBitAddress)
                        {
                            occurence_of_ten_bit_addr = true;
                        }
                    }
                    else
                    {
                        // Any entry that is not an I2cAddress is treated as an I2cAddressRange and
                        // expanded address by address.
                        I2cAddressRange range = list_entry as I2cAddressRange;
                        foreach (I2cAddress addr_from_range in range.I2cAddressesAsArray)
                        {
                            // addr is updated before Add so that a duplicate coming from a range
                            // is the one reported.
                            addr = addr_from_range;
                            if (addr_from_range.IsTenBitAddress == isTenBitAddress)
                            {
                                occurence_of_ten_bit_addr = true;
                            }

                            addresses_dict.Add(addr_from_range, null);
                        }
                    }
                }
            }
            catch (ArgumentException)
            {
                // Example: an address listed alone and again inside a range ends here, with addr
                // holding the repeated address from the range.
                throw new ExceptionIrdDeviceVerification(String.Format(
                    "IrdDevice::I2cAddresses contains the I2C address \"{0}\" more " +
                    "than once.", addr));
            }

            // Ten-bit addresses are refused only for SMBus devices; an I2C device passes this
            // check with any mix of address kinds.
            if (dev.I2cBusType == IrdDevice.BusType.SMB &&
                occurence_of_ten_bit_addr == isTenBitAddress)
            {
                throw new ExceptionIrdDeviceVerification("IrdDevice::I2cAddresses " +
                    "contains 10 bit I2C addresses, which is not allowed for a SMBus " +
                    "device.");
            }
        }
        // --------------------------------------------------------------------------
        private void VerifyHeaderBackend(IrdDevice dev)
        {
            // isNotEmpty is true, so each IsNullOrEmpty test below throws when the string is null
            // or empty.
            Boolean isNotEmpty = true;
            if (String.IsNullOrEmpty(dev.Manufacturer) == isNotEmpty)
            {
                throw new ExceptionIrdDeviceVerification("IrdDevice::Manufacturer " + 
                        "does not contain the manufacturer name.");
            }

            if (String.IsNullOrEmpty(dev.Name) == isNotEmpty)
            {
                throw new ExceptionIrdDeviceVerification("IrdDevice::Name does " +
                     "not contain the name of the IC.");
            }
            
            // SubAddrWidth must be 1 or 2; anything else throws in the else branch, and the
            // bus-specific checks run only for a valid width.
            if (dev.SubAddrWidth >= 1 && dev.SubAddrWidth <= 2)
            {
                // Example: SubAddrWidth 2 on an SMB device throws, so width 2 passes only for
                // other bus types.
                if (dev.SubAddrWidth > 1 && dev.I2cBusType == IrdDevice.BusType.SMB)
                {
                    throw new ExceptionIrdDeviceVerification("IrdDevice::SubAddrWidth " + 
                        "has to be \"1\" for SMBus devices.");
                }

                // PecSupport true is refused only when the bus type is I2C.
                if (dev.I2cBusType == IrdDevice.BusType.I2C &&
                    dev.PecSupport == isNotEmpty)
                {
                    throw new ExceptionIrdDeviceVerification("IrdDevice::PecSupport " +
                        "is \"true\", which is not possible for an I2C device.");
                }
            }
            else
            {
                throw new ExceptionIrdDeviceVerification("IrdDevice::SubAddrWidth " + 
                    "has to be  \"1\" or \"2\".");
            }
        }
        // --------------------------------------------------------------------------
        private void VerifyRegisters(IrdDevice dev)
        {
            /*
            IrdDevice::Registers::Id may not be empty -> OK
            multiple registers are only allowed when IrdDevice::Registers::Format
            is not set to QUICK_CMD or SEND_RECV_BYTE
            IrdDevice::Registers::SubAddrRead and SubAddrWrite must not be
            smaller than 0 and larger than 255 for an 8bit SubAddr or larger than
            65535 for a 16bit SubAddr
            We must not allow two registers with the same SubAddr.

            check the combinaion of SubAddrReadAvailable and PorAvailable for an
            illegal setting.

            Registers::FormatOfRegister
            cannot be SMB_PC when IrdDevice::I2cBusType == I2C, BLOCK when
            IrdDevice::I2cBusType == SMB, sub_addr_read_available must not
            be "true" when Registers::FormatOfRegister == SMB_PC
            */
            
            Boolean isTrue = true;

            // At least one register is required, so an empty Registers dictionary throws before
            // any per-register test.
            if (dev.Registers.Count == 0)
            {
                throw new ExceptionIrdDeviceVerification("IrdDevice::Registers " +
                    "has to contain at least one register.");
            }

            // Each register is checked on its own, then against every other register, then by its
            // format; the first problem throws.
            foreach (KeyValuePair<String, IrdDevice.Register> kv_pair in dev.Registers)
           {
                IrdDevice.Register register = kv_pair.Value;

                // Only the Id field of the register object is tested here; the dictionary key is
                // checked separately in VerifyIds.
                if (String.IsNullOrEmpty(register.Id) == isTrue)
                {
                    throw new ExceptionIrdDeviceVerification("IrdDevice::Register::Id " +
                        "has to contain an ID.");
                }

                IrdDevice.Register.Format format = register.FormatOfRegister;
                // QUICK_CMD and SEND_RECV_BYTE devices may define a single register. Example: one
                // QUICK_CMD register among two in total throws, whatever format the other one has.
                if ((format == IrdDevice.Register.Format.QUICK_CMD ||
                    format == IrdDevice.Register.Format.SEND_RECV_BYTE) &&
                    dev.Registers.Count > 1)
                {
                     throw new ExceptionIrdDeviceVerification("IrdDevice::Registers " + 
                         "cannot contain more than one register definition, when the " +
                         "IC uses the QUICK_CMD or SEND_RECV_BYTE format.");
                }

                // Only the upper bound is tested, and only when the matching Available flag is
                // set; no other width needs a case here because VerifyHeaderBackend refused it.
                switch (dev.SubAddrWidth)
                {
                    case 1 :
                        // Example: with width 1, SubAddrRead 256 throws while 255 passes; a
                        // SubAddrRead of 256 with SubAddrReadAvailable false is not checked at
                        // all.
                        if (register.SubAddrReadAvailable == isTrue &&
                            register.SubAddrRead > 255)
                        {
                            throw CreateRegisterException(register.Id,
                                "IrdDevice::Register::SubAddrRead is out of range.");
                        }
                        if (register.SubAddrWriteAvailable == isTrue &&
                            register.SubAddrWrite > 255)
                        {
                            throw CreateRegisterException(register.Id,
                                "IrdDevice::Register::SubAddrWrite is out of range.");
                        }
                        break;
                    case 2 :
                        if (register.SubAddrReadAvailable == isTrue &&
                            register.SubAddrRead > 65535)
                        {
                            throw CreateRegisterException(register.Id,
                                "IrdDevice::Register::SubAddrRead is out of range.");
                        }
                        if (register.SubAddrWriteAvailable == isTrue &&
                            register.SubAddrWrite > 65535)
                        {
                            throw CreateRegisterException(register.Id,
                                "IrdDevice::Register::SubAddrWrite is out of range.");
                        }
                        break;
                }

                // Every register is compared with every other, so each pair is visited twice, once
                // from each side, and the work grows with the square of the register count.
                foreach (KeyValuePair<String, IrdDevice.Register> kv_pair2 in 
                    dev.Registers)
                {
                     // Reference comparison skips the register itself, so a register is never
                     // reported as sharing its own sub-address.
                     if ((Object)kv_pair.Value == (Object)kv_pair2.Value)
                    {
                        continue;
                    }

                    IrdDevice.Register register2 = (IrdDevice.Register)kv_pair2.Value;

                    // Read and write sub-addresses are compared only with their own kind. Example:
                    // A reading at 16 and B writing at 16 passes, while both reading at 16 throws.
                    if (register.SubAddrReadAvailable == isTrue &&
                        register2.SubAddrReadAvailable == isTrue &&
                        register.SubAddrRead == register2.SubAddrRead)
                    {
                        throw new ExceptionIrdDeviceVerification("IrdDevice::Registers " + 
                            "contains two register definitions with the same value in " +
                            "IrdDevice::Register::SubAddrRead.");
                    }
                    if (register.SubAddrWriteAvailable == isTrue &&
                        register2.SubAddrWriteAvailable == isTrue &&
                        register.SubAddrWrite == register2.SubAddrWrite)
                    {
                        throw new ExceptionIrdDeviceVerification("IrdDevice::Registers " + 
                            "contains two register definitions with the same value in " +
                            "IrdDevice::Register::SubAddrWrite.");
                    }
                }

                // Format-specific rules: BYTE, WORD and DWORD add none, and a format with no case
                // here passes without further checks.
                switch (register.FormatOfRegister)
                {
                    // QUICK_CMD allows neither a read nor a write sub-address and no POR.
                    case IrdDevice.Register.Format.QUICK_CMD :
                        if (register.SubAddrReadAvailable == isTrue ||
                            register.SubAddrWriteAvailable == isTrue)
                        {
                            throw CreateRegisterException(register.Id,
                                "IrdDevice::Register::SubAddrReadAvailable and " +
                                "IrdDevice::Register::SubAddrWriteAvailable must " +
                                "be false for a QUICK_CMD register.");
                        }
                        if (register.PorAvailable == isTrue)
                        {
                            throw CreateRegisterException(register.Id,
                                "IrdDevice::Register::PorAvailable must be " +
                                "false for a QUICK_CMD register.");
                        }
                        break;
                    // EMPTY forbids a read sub-address and POR but, unlike QUICK_CMD, still allows
                    // a write sub-address.
                    case IrdDevice.Register.Format.EMPTY :
                        if (register.SubAddrReadAvailable == isTrue)
                        {
                            throw CreateRegisterException(register.Id,
                                "IrdDevice::Register::SubAddrRead_available must be " +
                                "false for an EMPTY register.");
                        }
                        if (register.PorAvailable == isTrue)
                        {
                            throw CreateRegisterException(register.Id,
                                "IrdDevice::Register::PorAvailable must be " +
                                "false for an EMPTY register.");
                        }
                        break;
                    // SEND_RECV_BYTE has the same three restrictions as QUICK_CMD.
                    case IrdDevice.Register.Format.SEND_RECV_BYTE :
                        if (register.SubAddrReadAvailable == isTrue ||
                            register.SubAddrWriteAvailable == isTrue)
                        {
                            throw CreateRegisterException(register.Id,
                                "IrdDevice::Register::SubAddrReadAvailable and " +
                                "IrdDevice::Register::SubAddrWriteAvailable must " +
                                "be false for a SEND_RECV_BYTE register.");
                        }
                        if (register.PorAvailable == isTrue)
                        {
                            throw CreateRegisterException(register.Id,
                                "IrdDevice::Register::PorAvailable must be false "+
                                "for a SEND_RECV_BYTE register.");
                        }
                        break;
                    case IrdDevice.Register.Format.BYTE :
                        break;
                    case IrdDevice.Register.Format.WORD :
                        break;
                    case IrdDevice.Register.Format.DWORD :
                        break;
                    // SMB_PC allows a write sub-address but no read sub-address or POR, and is
                    // refused when the bus type is I2C.
                    case IrdDevice.Register.Format.SMB_PC :
                        if (dev.I2cBusType == IrdDevice.BusType.I2C)
                        {
                            throw CreateRegisterException(register.Id,
                              "IrdDevice::Register::FormatOfRegister cannot be set to " +
                              "SMB_PC, because IrdDevice::I2cBusType has been set to I2C.");
                        }
                        if (register.SubAddrReadAvailable == isTrue)
                        {
                            throw CreateRegisterException(register.Id,
                                "IrdDevice::Register::SubAddrReadAvailable must be " +
                                "false for a SMB_PC register.");
                        }
                        if (register.PorAvailable == isTrue)
                        {
                            throw CreateRegisterException(register.Id,
                                "IrdDevice::Register::PorAvailable must be " +
                                "false for an SMB_PC register.");
                        }
                        break;
                    // SMB_BLOCK has only the bus restriction; its sub-address and POR flags are
                    // not limited.
                    case IrdDevice.Register.Format.SMB_BLOCK :
                        if (dev.I2cBusType == IrdDevice.BusType.I2C)
                        {
                            throw CreateRegisterException(register.Id,
                              "IrdDevice::Register::FormatOfRegister cannot be set to " +
                              "SMB_BLOCK, because IrdDevice::I2cBusType has been set " +
                              "to I2C.");
                        }
                        break;
                    // SMB_BLOCK_PC carries the same limits as SMB_PC: not on I2C, no read
                    // sub-address, no POR.
                    case IrdDevice.Register.Format.SMB_BLOCK_PC :
                        if (dev.I2cBusType == IrdDevice.BusType.I2C)
                        {
                            throw CreateRegisterException(register.Id,
                             "IrdDevice::Register::FormatOfRegister cannot " +
                             "be set to SMB_BLOCK_PC, because IrdDevice::I2cBusType " +
                             "has been set to I2C.");
                        }
                        if (register.SubAddrReadAvailable == isTrue)
                        {
                            throw CreateRegisterException(register.Id,
                               "IrdDevice::Register::SubAddrRead_available must " +
                               "be false for a SMB_BLOCK_PC register.");
                        }
                        if (register.PorAvailable == isTrue)
                        {
                            throw CreateRegisterException(register.Id,
                               "IrdDevice::Register::PorAvailable must be " +
                               "false for an SMB_BLOCK_PC register.");
                        }
                        break;
                    // BLOCK is refused only when the bus type is SMB; its flags are not limited.
                    case IrdDevice.Register.Format.BLOCK :
                        if (dev.I2cBusType == IrdDevice.BusType.SMB)
                        {
                            throw CreateRegisterException(register.Id,
                               "IrdDevice::Register::FormatOfRegister cannot be set " +
                               "to BLOCK, because IrdDevice::I2cBusType has been set " +
                               "to SMB.");
                        }
                        break;
                }
            }
        }
        // --------------------------------------------------------------------------
        private void VerifyTypeInt(IrdDevice.TypeInt type_int)
        {
            /*
            check attribute TypeInt::Id =! empty
            StartRangeU <= StopRangeU
            -128 <= StartRangeS <= StopRangeS <= 127 (for a width of 1)
            ValueNames:
            Start <= Stop
            The Start .. Stop range of each entry has to lie inside the range
              of the type
            The ranges of the entries must not overlap

            The divider must be set differently from 0
            */
            Boolean isTrue = true;

            // An empty Id throws before the type could be named, so this message carries no ID.
            if (String.IsNullOrEmpty(type_int.Id) == isTrue)
            {
                throw new ExceptionIrdDeviceVerification("IrdDevice::TypeInt::Id does " +
                    "not contain an ID.");
            }

            // Unsigned and signed types keep separate range fields; only the pair selected by
            // SignedValue is checked here.
            if (type_int.SignedValue == false)
            {
                // Widths 1 and 2 cap the stop value at 255 or 65535; any other width only has to
                // keep Start <= Stop. Example: width 1 with range 0 .. 300 throws.
                if ((type_int.Width == 1 && type_int.StopRangeU > 255) ||
                    (type_int.Width == 2 && type_int.StopRangeU > 65535) ||
                    (type_int.StopRangeU < type_int.StartRangeU))
                {
                    throw CreateTypeException(type_int.Id, String.Format(
                        "The IrdDevice::TypeInt object specifies an invalid range: " +
                        "\"{0} .. {1}\".",
                        type_int.StartRangeU,
                        type_int.StopRangeU));
                }
            }
            else
            {
                // Example: width 1 with StartRangeS -129 throws while -128 .. 127 passes; Stop
                // below Start throws for every width.
                if ((type_int.Width == 1 &&
                     (type_int.StartRangeS < -128 || type_int.StopRangeS > 127)) ||
                    (type_int.Width == 2 &&
                    (type_int.StartRangeS < -32768 || type_int.StopRangeS > 32767)) ||
                     (type_int.StopRangeS < type_int.StartRangeS))
                {
                    throw CreateTypeException(type_int.Id, String.Format(
                        "The IrdDevice::TypeInt object specifies an invalid range: " +
                        "\"{0} .. {1}\".",
                        type_int.StartRangeS,
                        type_int.StopRangeS));
                }
            }

             // Exact comparison with 0.0, so any nonzero divider, however small, passes.
             if (type_int.Divider == 0.0)
            {
                throw CreateTypeException(type_int.Id,
                     "The IrdDevice::TypeInt object specifies an invalid divider of " +
                     "\"0.0\".");
            }

            // The formula is optional; when present it is parsed under the invariant culture with
            // x as its only variable, and never evaluated here.
            if (String.IsNullOrEmpty(type_int.Formula) != isTrue)
            {
                try
                {
                    MathExpression expression = new MathExpression();
                    expression.CultureInfo = CultureInfo.InvariantCulture;
                    expression.VariableNames = new String[] { "x" };
                    expression.Parse(type_int.Formula);
                }
                catch (Exception e)
                {
                    // Any exception from parsing becomes a type error whose text includes the
                    // parser's message and whose InnerException is the original exception.
                    throw CreateTypeException(type_int.Id, String.Format(
                        "The IrdDevice::TypeInt object specifies an invalid " + 
                        "formula. {0}", e.Message), e);
                }
            }

            // Value names are checked on a sorted copy, so type_int.ValueNames keeps its own
            // order.
            int index = 0;
            List<IrdDevice.TypeInt.ValueName> value_name_sorted_list =
                new System.Collections.Generic.List<IrdDevice.TypeInt.ValueName>(
                type_int.ValueNames);
            // Sorting lets each overlap scan look only at later entries, because any overlap
            // between two entries is found from the one that sorts first.
            value_name_sorted_list.Sort(new ValueNameComparer());
            while (index < value_name_sorted_list.Count)
            {
                int next_index = index + 1;
                // At most one of the two casts succeeds for an entry; when neither does, the final
                // else throws.
                IrdDevice.TypeInt.ValueNameUInt32 vnu32 =
                    value_name_sorted_list[index] as IrdDevice.TypeInt.ValueNameUInt32;
                IrdDevice.TypeInt.ValueNameInt32 vni32 =
                    value_name_sorted_list[index] as IrdDevice.TypeInt.ValueNameInt32;
                if (vnu32 != null)
                {
                    if (String.IsNullOrEmpty(vnu32.Name) == isTrue)
                    {
                        throw CreateTypeException(type_int.Id, 
                            "Each entry in IrdDevice::TypeInt::ValueNames has to " +
                            "contain a name.");
                    }

                    // Example: a name with Start 5 and Stop 2 throws before any range or overlap
                    // test.
                    if (vnu32.Start > vnu32.Stop)
                    {
                        throw CreateTypeException(type_int.Id,
                            "One entry in IrdDevice::TypeInt::ValueNames contains an " +
                            "invalid IrdDevice::TypeInt::ValueNameUInt32::Start .. " +
                            "IrdDevice::TypeInt::ValueNameUInt32::Stop range.");
                    }

                    // Unsigned names must lie within StartRangeU .. StopRangeU. Example: a type
                    // range of 0 .. 100 with a name for 90 .. 110 throws.
                    if (vnu32.Start < type_int.StartRangeU ||
                        vnu32.Stop > type_int.StopRangeU)
                    {
                        throw CreateTypeException(type_int.Id,
                            "One entry in IrdDevice::TypeInt::ValueNames contains an " +
                            "invalid IrdDevice::TypeInt::ValueNameUInt32::Start .. " +
                            "IrdDevice::TypeInt::ValueNameUInt32::Stop range.");
                    }

                    // Only later entries are compared; earlier ones already compared themselves
                    // with this one.
                    for (int j = next_index; j < value_name_sorted_list.Count; ++j)
                    {
                        IrdDevice.TypeInt.ValueNameUInt32 vnu32_2 =
                            value_name_sorted_list[j] as
                            IrdDevice.TypeInt.ValueNameUInt32;
                        // Entries of other kinds are skipped, so an unsigned name is compared only
                        // with other unsigned names.
                        if (vnu32_2 == null)
                        {
                            continue;
                        }

                        // This early break is correct because the sort keeps same-kind entries in
                        // ascending Start order: ValueNameComparer puts unsigned entries before
                        // signed ones.
                        if (vnu32_2.Start > vnu32.Stop)
                        {
                            break;
                        }

                        // Example: sorted names 0 .. 3, 2 .. 5 and 7 .. 9; from 0 .. 3 the entry 2
                        // .. 5 is tested with IsOverlapping, and 7 .. 9 ends the scan because 7 >
                        // 3.
                        if (vnu32_2.IsOverlapping(vnu32) == isTrue)
                        {
                            throw CreateTypeException(type_int.Id,
                                "IrdDevice::TypeInt::ValueNames contains more than " +
                                "one name for a value.");
                        }
                    }
                }
                else
                {
                    if (vni32 != null)
                    {
                        if (String.IsNullOrEmpty(vni32.Name) == isTrue)
                        {
                            throw CreateTypeException(type_int.Id,
                                "Each entry in IrdDevice::TypeInt::ValueNames has to " +
                                "contain a name.");
                        }

                        if (vni32.Start > vni32.Stop)
                        {
                            throw CreateTypeException(type_int.Id,
                                "One entry in IrdDevice::TypeInt::ValueNames contains an " +
                                "invalid IrdDevice::TypeInt::ValueNameInt32::Start .. " +
                                "IrdDevice::TypeInt::ValueNameInt32::Stop range.");
                        }

                        // Signed names are bounded by the signed range fields StartRangeS ..
                        // StopRangeS.
                        if (vni32.Start < type_int.StartRangeS ||
                            vni32.Stop > type_int.StopRangeS)
                        {
                            throw CreateTypeException(type_int.Id,
                                "One entry in IrdDevice::TypeInt::ValueNames contains an " +
                                "invalid IrdDevice::TypeInt::ValueNameInt32::Start .. " +
                                "IrdDevice::TypeInt::ValueNameInt32::Stop range.");
                        }

                        // No unsigned entry sorts after a signed one, and signed entries are in
                        // ascending Start order, so the early break below holds as in the unsigned
                        // scan.
                        for (int j = next_index; j < value_name_sorted_list.Count; ++j)
                        {
                            IrdDevice.TypeInt.ValueNameInt32 vni32_2 =
                                value_name_sorted_list[j] as
                                IrdDevice.TypeInt.ValueNameInt32;
                            if (vni32_2 == null)
                            {
                                continue;
                            }

                            if (vni32_2.Start > vni32.Stop)
                            {
                                break;
                            }

                            if (vni32_2.IsOverlapping(vni32) == isTrue)
                            {
                                throw CreateTypeException(type_int.Id,
                                    "IrdDevice::TypeInt::ValueNames contains more than " +
                                    "one name for a value.");
                            }
                        }
                    }
                    else
                    {
                        // An entry of any other ValueName kind is refused.
                        throw CreateTypeException(type_int.Id,
                            "Each entry in IrdDevice::TypeInt::ValueNames has to " +
                            "contain an IrdDevice::TypeInt::ValueNameUInt32 " +
                            "or IrdDevice::TypeInt::ValueNameInt32 object.");
                    }
                }
                ++index;
            }
        }
        // --------------------------------------------------------------------------
        private void VerifyTypeAscii(IrdDevice.TypeAscii type_ascii)
        {
            /*
            Id must not be empty
             Stop >= Start
            The ranges in the static list must not overlap

            Check that StartRange <= StopRange
            Check that no ranges in the list overlap
            */
            Boolean isTrue = true;

            if (String.IsNullOrEmpty(type_ascii.Id) == isTrue)
            {
                throw new ExceptionIrdDeviceVerification("IrdDevice::TypeAscii::Id " +
                    "does not contain an ID.");
            }

            // A TypeAscii must define at least one range.
            if (type_ascii.Ranges.Count == 0)
            {
                throw new ExceptionIrdDeviceVerification("IrdDevice::TypeAscii::Ranges " +
                     "cannot be empty.");
            }

            // Each range is compared with every other range, so each pair is tested twice; the
            // first failure throws.
            foreach (IrdDevice.TypeAscii.Range range in type_ascii.Ranges)
            {
                // Example: a range 122 .. 97 throws, while a one-value range such as 65 .. 65
                // passes.
                if (range.Stop < range.Start)
                {
                    throw CreateTypeException(type_ascii.Id, 
                        String.Format("The IrdDevice::TypeAscii object specifies an " +
                        "invalid range: \"{0} .. {1}\".", range.Start, range.Stop));
                }

                foreach (IrdDevice.TypeAscii.Range range_comp in type_ascii.Ranges)
                {
                    // Reference comparison skips only the range itself; two separate range objects
                    // with equal bounds are still compared.
                    if ((Object)range != (Object)range_comp)
                    {
                        if (range.IsOverlapping(range_comp) == isTrue)
                        {
                            throw CreateTypeException(type_ascii.Id, 
                                "The IrdDevice::TypeAscii object contains overlapping ranges.");
                        }
                    }
                }
            }
        }
        // --------------------------------------------------------------------------
        private void VerifyTypeString(IrdDevice.TypeString type_string)
        {
            /*
           Id must not be empty
            */
            Boolean isTrue = true;

            // Only the Id is checked here; the AllowedAscii reference is resolved in VerifyIdRefs.
            if (String.IsNullOrEmpty(type_string.Id) == isTrue)
            {
                throw new ExceptionIrdDeviceVerification("IrdDevice::TypeString::Id does " +
                     "not contain an ID.");
            }
        }
        // --------------------------------------------------------------------------
        private void VerifyTypeArray(IrdDevice.TypeArray type_array)
        {
            Boolean isTrue = true;

            // Only the Id is checked for an array type.
            if (String.IsNullOrEmpty(type_array.Id) == isTrue)
            {
                throw new ExceptionIrdDeviceVerification("IrdDevice::TypeArray::Id does " +
                    "not contain an ID.");
            }
        }
        // --------------------------------------------------------------------------
        private void VerifyTypes(IrdDevice dev)
        {
            // Each type goes by its runtime kind to the matching check; a type of none of the four
            // kinds passes without checks.
            foreach (KeyValuePair<String, IrdDevice.Type> kv_pair in dev.Types)
            {
                IrdDevice.TypeInt type_int = kv_pair.Value as IrdDevice.TypeInt;
                if (type_int != null)
                {
                    VerifyTypeInt(type_int);
                    continue;
                }

                IrdDevice.TypeAscii type_ascii = kv_pair.Value as IrdDevice.TypeAscii;
                if (type_ascii != null)
                {
                    VerifyTypeAscii(type_ascii);
                    continue;
                }

                IrdDevice.TypeString type_string = kv_pair.Value as IrdDevice.TypeString;
                if (type_string != null)
                {
                    VerifyTypeString(type_string);
                    continue;
                }

                IrdDevice.TypeArray type_array = kv_pair.Value as IrdDevice.TypeArray;
                if (type_array != null)
                {
                    VerifyTypeArray(type_array);
                }
            }
        }
        // --------------------------------------------------------------------------
        private void VerifySources(IrdDevice dev)
        {
            /*
            Name must not be empty
            Element width must not be larger than 8
            BCD works only with integer types and only with unsigned values
            Signed values need an integer type
            Check that at least one source has been specified

            A register entry must not be empty
            Start bit must not be larger than 7
            Stop bit must not be larger than 7
            Start_byte must not be larger than Stop_byte
            Start_bit must not be larger than Stop_bit within the same byte
            */
            Boolean isTrue = true;

            // Values are not keyed like registers and types, so they are walked in list order and
            // named by Name in messages.
            foreach (IrdDevice.Value value in dev.Values)
            {
                if (String.IsNullOrEmpty(value.Name) == isTrue)
                {
                    throw new ExceptionIrdDeviceVerification("IrdDevice::Value::Name does " +
                         "not contain a name.");
                }

                // Example: ElementWidth 9 throws; 8 and below pass, with no lower bound tested.
                if (value.ElementWidth > 8)
                {
                    throw CreateValueException(value.Name, 
                        "IrdDevice::Value::ElementWidth must not be larger than 8.");
                }

                // A TypeName that names no type is left to VerifyIdRefs, which runs after this
                // method in Verify and reports the missing type. An empty TypeName gives no type,
                // so Bcd or SignedValue true is refused for it below.
                IrdDevice.Type type;
                if (!dev.Types.TryGetValue(value.TypeName, out type) && value.TypeName != "")
                    continue;
                // Bcd needs a TypeInt; a type of another kind, such as TypeAscii, makes Bcd true
                // throw.
                if (value.Bcd == isTrue &&
                    (type as IrdDevice.TypeInt == null))
                {
                    throw CreateValueException(value.Name, 
                        "IrdDevice::Value::Bcd cannot be \"true\" for the used type.");
                }

                // SignedValue also needs a TypeInt and may not be combined with Bcd; a TypeInt
                // with Bcd set passes the check above, so this is where that pair is refused.
                if (value.SignedValue == isTrue)
                {
                    if ((type as IrdDevice.TypeInt) == null)
                    {
                        throw CreateValueException(value.Name, 
                            "IrdDevice::Value::SignedValue cannot be \"true\" for " +
                            "the used type.");
                    }
                        if (value.Bcd == isTrue)
                        {
                            throw CreateValueException(value.Name, 
                                "IrdDevice::Value::Bcd cannot be \"true\" for " +
                                "signed values.");
                        }
                    }

                    // Source checks run for every value that reaches this point, signed or not.
                    if (value.Sources.Count == 0)
                    {
                        throw CreateValueException(value.Name, 
                            "No source has been specified.");
                    }

                    foreach (IrdDevice.Value.Source source in value.Sources)
                    {
                        // A source must name a register; whether that register exists is checked
                        // in VerifyIdRefs.
                        if (String.IsNullOrEmpty(source.Reg) == isTrue)
                        {
                            throw CreateValueException(value.Name, 
                                "One source does not contain a name.");
                        }

                        // Bit positions above 7 are refused; only the upper limit is tested.
                        if (source.StartBit > 7)
                        {
                            throw CreateValueException(value.Name, 
                                "One source uses a StartBit value larger than 7.");
                        }

                        if (source.StopBit > 7)
                        {
                            throw CreateValueException(value.Name, 
                                "One source uses a StopBit value larger than 7.");
                        }

                        // Within one byte the stop bit may not precede the start bit; across bytes
                        // only the byte order is checked. Example: byte 0 bit 6 to byte 1 bit 2
                        // passes, while byte 0 bits 6 .. 2 throws.
                        if (source.StartByte == source.StopByte)
                        {
                            if (source.StopBit < source.StartBit)
                            {
                                throw CreateValueException(value.Name, 
                                    "One source specifies an invalid range.");
                            }
                        }
                        else
                        {
                            if (source.StartByte > source.StopByte)
                            {
                                throw CreateValueException(value.Name, 
                                     "One source specifies an invalid range.");
                            }
                        }
                    }
                }
        }
        // --------------------------------------------------------------------------
        private void VerifyIds(IrdDevice dev)
        {
            /*
            Each ID has to be unique -> check Registers, Types and Values
            The first character must be one of ([a-zA-Z_])
            Following characters have to be one of ([a-zA-Z0-9_\-\.])
            */

            Boolean matchFound = true;

            // check doubles in ids
            String error_id = null;

            // Register keys, type keys and value Ids share one dictionary, so an ID used by a
            // register and by a value is a duplicate too.
            Dictionary<String, Object> ids = new Dictionary<String, Object>();
            try
            {
                // Registers and types are identified here by their dictionary keys, not by the Id
                // fields inside the objects.
                foreach (KeyValuePair<String, IrdDevice.Register> kv_pair in dev.Registers)
                {
                    // error_id is set before Add so the catch can report the ID that collided.
                    error_id = kv_pair.Key;
                    ids.Add(error_id, null);
                }

                foreach (KeyValuePair<String, IrdDevice.Type> kv_pair in dev.Types)
                {
                    error_id = kv_pair.Key;
                    ids.Add(error_id, null);
                }

                foreach (IrdDevice.Value value_it in dev.Values)
                {
                    // Values are identified by Id; their Name takes no part in the uniqueness
                    // check.
                    error_id = value_it.Id;
                    ids.Add(error_id, null);
                }
            }
            catch (ArgumentException)
            {
                // Example: a register keyed "temp" and a value with Id "temp" throw here with
                // error_id "temp".
                throw new ExceptionIrdDeviceVerification(String.Format("The ID \"{0}\" " +
                    "is used more than once in IrdDevice. IDs have to be unique.", error_id));
            }

            // The character rules are checked only after every ID has proved unique.
            foreach (KeyValuePair<String, Object> kv_pair in ids)
            {
                String id = (String)kv_pair.Key;

                // check ids
                if (id.Length < 1)
                {
                    continue;
                }

                // check following characters
                if(Regex.IsMatch(id.Substring(1, id.Length - 1), 
                    "[^a-zA-Z0-9_\\-\\.]") == matchFound)
                {
                    throw new ExceptionIrdDeviceVerification(String.Format("The ID " +
                        "\"{0}\" contains invalid characters.", id));
                }

                // check first character
                Char firstCharTmp = id[0];
                // The first character may only be a letter or underscore. Example: "1reg" fails
                // here, while "_reg" and "reg.a-1" pass both tests.
                if (Regex.IsMatch(firstCharTmp.ToString(), "[^a-zA-Z_]") == matchFound)
                {
                    throw new ExceptionIrdDeviceVerification(String.Format("The ID " +
                         "\"{0}\" contains invalid characters.", id));
                }
            }
        }
        // --------------------------------------------------------------------------
        private void VerifyIdRefs(IrdDevice dev)
        {
            Boolean isTrue = true;

            /*
            Check that the type referenced by IrdDevice::TypeString::allowed_ascii
            exists.
            Check that the registers referenced by IrdDevice::Value::Sources exist.
            Check that the type referenced by IrdDevice::Value::TypeName exists.
            */

            foreach (KeyValuePair<String, IrdDevice.Type> kv_pair in dev.Types)
            {
                IrdDevice.TypeString type_string =
                    kv_pair.Value as IrdDevice.TypeString;
                if (type_string != null)
                {
                    String allowed_ascii = type_string.AllowedAscii;
                    // The key must exist and name a TypeAscii; an AllowedAscii naming a TypeInt,
                    // for example, still throws.
                    if (!dev.Types.ContainsKey(allowed_ascii) ||
                        dev.Types[allowed_ascii] as IrdDevice.TypeAscii == null)
                    {
                        throw new ExceptionIrdDeviceVerification(String.Format("IrdDevice::types " +
                            "does not contain an IrdDevice::TypeAscii object with " +
                            "the ID \"{0}\", which has be referenced by the " +
                            "IrdDevice::TypeString object with the ID \"{1}\".",
                            allowed_ascii, type_string.Id));
                    }
                }
            }

            // Every source register name of every value must be a key of Registers.
            foreach (IrdDevice.Value value in dev.Values)
            {
                foreach (IrdDevice.Value.Source source in value.Sources)
                {
                    if (!dev.Registers.ContainsKey(source.Reg))
                    {
                        throw new ExceptionIrdDeviceVerification(String.Format(
                            "IrdDevice::Registers does not contain an object with " +
                            "the ID \"{0}\", which has be referenced by the " +
                            "IrdDevice::Value object with the name \"{1}\".",
                            source.Reg, value.Name));
                    }
                }

                // An empty TypeName is allowed and refers to no type; any other TypeName must be a
                // key of Types.
                if (string.Equals(value.TypeName, "") != isTrue
                    && !dev.Types.ContainsKey(value.TypeName))
                {
                    throw new ExceptionIrdDeviceVerification(String.Format(
                        "IrdDevice::Types does not contain an object with " +
                        "the ID \"{0}\", which has be referenced by the IrdDevice::Value " +
                        "object with the name \"{1}\".", value.TypeName, value.Name));
                }
            }
        }
    }

    /// <summary>
    /// Used by VerifyTypeInt; List.Sort with this comparer calls the IComparer of ValueName method,
    /// so the sort order comes from the third Compare.
    /// </summary>
    sealed class ValueNameComparer : IComparer<IrdDevice.TypeInt.ValueName>
    {
        /// <summary>
        /// Orders two signed entries by Start alone, returning -1, 1, or 0 when the Starts are
        /// equal.
        /// </summary>
        public int Compare(IrdDevice.TypeInt.ValueNameInt32 a,
           IrdDevice.TypeInt.ValueNameInt32 b)
        {
            if (a.Start < b.Start)
            {
                return -1;
            }
            if (a.Start > b.Start)
            {
                return 1;
            }

            return 0;
        }

        /// <summary>
        /// The unsigned counterpart of the signed overload: -1, 1, or 0 by Start.
        /// </summary>
        public int Compare(IrdDevice.TypeInt.ValueNameUInt32 a,
            IrdDevice.TypeInt.ValueNameUInt32 b)
        {
            if (a.Start < b.Start)
            {
                return -1;
            }
            if (a.Start > b.Start)
            {
                return 1;
            }

            return 0;
        }

        /// <summary>
        /// Entries with equal Start compare as equal; of two entries of different kinds, the
        /// unsigned one comes first.
        /// </summary>
        public int Compare(IrdDevice.TypeInt.ValueName a,
            IrdDevice.TypeInt.ValueName b)
        {
            // When both are unsigned and the Starts differ, Start decides; equal Starts fall
            // through to the kind rule at the end, which returns 0 for them.
            IrdDevice.TypeInt.ValueNameUInt32 a_uint32 =
                a as IrdDevice.TypeInt.ValueNameUInt32;
            IrdDevice.TypeInt.ValueNameUInt32 b_uint32 =
                b as IrdDevice.TypeInt.ValueNameUInt32;
            if (a_uint32 != null && b_uint32 != null)
            {
                if (a_uint32.Start < b_uint32.Start)
                {
                    return -1;
                }
                if (a_uint32.Start > b_uint32.Start)
                {
                    return 1;
                }
            }

            // The signed pair is handled the same way; for two unsigned entries both casts give
            // null and this block is skipped.
            IrdDevice.TypeInt.ValueNameInt32 a_int32 =
                a as IrdDevice.TypeInt.ValueNameInt32;
            IrdDevice.TypeInt.ValueNameInt32 b_int32 =
                b as IrdDevice.TypeInt.ValueNameInt32;
            if (a_int32 != null && b_int32 != null)
            {
                if (a_int32.Start < b_int32.Start)
                {
                    return -1;
                }
                if (a_int32.Start > b_int32.Start)
                {
                    return 1;
                }
            }

            // Each side scores 0 if unsigned and 1 otherwise. Example: unsigned a with signed b
            // gives 0 - 1 = -1, signed a with unsigned b gives 1 - 0 = 1.
            return (a_uint32 != null ? 0 : 1) - (b_uint32 != null ? 0 : 1);
        }
    }
}
