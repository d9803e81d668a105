/*
 * Serialises an IrdDevice to an XML device description, either as indented plain text or, with a
 * 24-byte key, gzip-compressed and TripleDES-encrypted behind a fixed byte header. Write verifies
 * the device, opens the writer through CreateXmlTextWriter and stores it in m_xml_writer, which
 * every Write helper uses, then closes it in a finally block. WriteElements fixes the element
 * order: header data, registers sorted by sub address, types sorted by id, then values in their
 * given order. Section banner comments appear only in plain output, since they depend on the
 * indentation chosen from the key.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Security.Cryptography;
using System.Text;
using System.Xml;

namespace brabevex.I2cApi.DotNet
{
public sealed class IrdWriter
{
    /// <summary>
    /// Set only while Write runs and null otherwise; because every helper writes through this
    /// field, one instance must not run two Write calls at once.
    /// </summary>
    private XmlTextWriter m_xml_writer = null;
    private readonly IrdDeviceVerifier m_ird_device_verifier = new IrdDeviceVerifier();
    /// <summary>
    /// Fixed culture for the divider attribute, so a value such as 0.5 is written as 0.5 whatever
    /// the machine's culture.
    /// </summary>
    private readonly CultureInfo m_culture = new CultureInfo("en-GB");

    public IrdWriter()
    {
    }

    public void Write(string filename, byte[] crypt_key, IrdDevice device)
    {
        // Verification runs before anything is opened, so a rejected device creates no file; its
        // error is rethrown as ExceptionIrdWriter with the same message, leaving callers one
        // exception type to handle.
        try
        {
            m_ird_device_verifier.Verify(device);
        }
        catch (ExceptionIrdDeviceVerification e_ird_device_verify)
        {
            throw new ExceptionIrdWriter(e_ird_device_verify.Message);
        }
        m_xml_writer = CreateXmlTextWriter(filename, crypt_key);
        m_xml_writer.Formatting = Formatting.Indented;
        // Indentation 2 keeps the plain file readable; encrypted output gets 0, which also turns
        // off the banner comments in WriteElements.
        if (crypt_key == null)
        {
            m_xml_writer.Indentation = 2;
        }
        else
        {
            m_xml_writer.Indentation = 0;
        }
        try
        {
            WriteElements(device);
        }
        finally
        {
            // Closing the XmlTextWriter also closes the streams beneath it, which flushes the gzip
            // data and the final cipher block; without this the encrypted file would be
            // incomplete. If a helper throws, the file already exists and keeps what was written
            // before the exception.
            if (m_xml_writer != null)
            {
                m_xml_writer.Close();
                m_xml_writer = null;
            }
        }
    }

    /// <summary>
    /// Writes the lower-case XML schema forms true and false, where bool.ToString would give True
    /// and False.
    /// </summary>
    private void WriteBoolAttribute(string name, bool val)
    {
        if (val == true)
        {
            m_xml_writer.WriteAttributeString(name, "true");
        }
        else
        {
            m_xml_writer.WriteAttributeString(name, "false");
        }
    }

    /// <summary>
    /// Lower-case hex with at least two digits: 5 gives 0x05 and 0x1A3 gives 0x1a3.
    /// </summary>
    private void WriteUInt32Attribute(string name, UInt32 val)
    {
        m_xml_writer.WriteAttributeString(name, String.Format("0x{0:x2}", val));
    }

    /// <summary>
    /// Each ArrayList entry is either a single address or a range; entries that are not I2cAddress
    /// are taken as I2cAddressRange and written with the address and ten-bit flag of both ends.
    /// </summary>
    private void WriteI2cAddress(IrdDevice device)
    {
        ArrayList i2c_addresses = device.I2cAddresses;
        m_xml_writer.WriteStartElement("i2c_addresses");
        foreach (Object o_i2c_address in i2c_addresses)
        {
            var i2c_addr = o_i2c_address as I2cAddress;
            var i2c_addr_range = o_i2c_address as I2cAddressRange;
            if (i2c_addr != (I2cAddress)null)
            {
                m_xml_writer.WriteStartElement("i2c_address");
                WriteUInt32Attribute("address", i2c_addr.Address);
                WriteBoolAttribute("ten_bit", i2c_addr.IsTenBitAddress);
                m_xml_writer.WriteEndElement();
            }
            else
            {
                m_xml_writer.WriteStartElement("i2c_address_range");
                WriteUInt32Attribute("start_address", i2c_addr_range.First.Address);
                WriteBoolAttribute("start_address_ten_bit", i2c_addr_range.First.IsTenBitAddress);
                WriteUInt32Attribute("stop_address", i2c_addr_range.Last.Address);
                WriteBoolAttribute("stop_address_ten_bit", i2c_addr_range.Last.IsTenBitAddress);
                m_xml_writer.WriteEndElement();
            }
        }
        m_xml_writer.WriteEndElement();
    }

    private void WriteManufacturer(IrdDevice device)
    {
        m_xml_writer.WriteStartElement("manufacturer");
        m_xml_writer.WriteString(device.Manufacturer);
        m_xml_writer.WriteEndElement();
    }

    private void WriteName(IrdDevice device)
    {
        m_xml_writer.WriteStartElement("name");
        m_xml_writer.WriteString(device.Name);
        m_xml_writer.WriteEndElement();
    }

    /// <summary>
    /// An empty description leaves out the element entirely; WriteDeviceType follows the same rule.
    /// </summary>
    private void WriteDescription(IrdDevice device)
    {
        if (String.Equals(device.Description, "") == false)
        {
            m_xml_writer.WriteStartElement("description");
            m_xml_writer.WriteString(device.Description);
            m_xml_writer.WriteEndElement();
        }
    }

    private void WriteDeviceType(IrdDevice device)
    {
        if (String.Equals(device.DeviceType, "") == false)
        {
            m_xml_writer.WriteStartElement("device_type");
            m_xml_writer.WriteString(device.DeviceType);
            m_xml_writer.WriteEndElement();
        }
    }

    /// <summary>
    /// Width 1 is written as byte, and width 2 as word with a byte_ordering attribute: big for
    /// BIG_ENDIAN and little for any other ordering. Any other width throws NotImplementedException
    /// after the element has been started.
    /// </summary>
    private void WriteSubAddress(IrdDevice device)
    {
        m_xml_writer.WriteStartElement("sub_addr");
        switch (device.SubAddrWidth)
        {
            case 1:
                m_xml_writer.WriteAttributeString("width", "byte");
                break;
            case 2:
                m_xml_writer.WriteAttributeString("width", "word");
                switch (device.SubAddrByteOrdering)
                {
                    case IrdDevice.ByteOrdering.BIG_ENDIAN:
                        m_xml_writer.WriteAttributeString("byte_ordering", "big");
                        break;
                    default:
                        m_xml_writer.WriteAttributeString("byte_ordering", "little");
                        break;
                }
                break;
            default:
                throw new NotImplementedException();
        }
        m_xml_writer.WriteEndElement();
    }

    private void WriteAutoInc(IrdDevice device)
    {
        m_xml_writer.WriteStartElement("auto_inc");
        WriteBoolAttribute("inc", device.AutoIncrement);
        m_xml_writer.WriteEndElement();
    }

    /// <summary>
    /// Any bus type other than I2C is written as smb, and only then is the pec flag written.
    /// </summary>
    private void WriteBusType(IrdDevice device)
    {
        m_xml_writer.WriteStartElement("bus_type");
        switch (device.I2cBusType)
        {
            case IrdDevice.BusType.I2C:
                m_xml_writer.WriteAttributeString("type", "i2c");
                break;
            default:
                m_xml_writer.WriteAttributeString("type", "smb");
                WriteBoolAttribute("pec", device.PecSupport);
                break;
        }
        m_xml_writer.WriteEndElement();
    }

    /// <summary>
    /// Every signalling value other than NONE is written as the nack method.
    /// </summary>
    private void WriteBusySignalling(IrdDevice device)
    {
        if (device.BusySignalisation != IrdDevice.BusySignal.NONE)
        {
            m_xml_writer.WriteStartElement("busy_signal");
            m_xml_writer.WriteAttributeString("method", "nack");
            m_xml_writer.WriteEndElement();
        }
    }

    /// <summary>
    /// The element is left out when there is no UDID; vendor and device ids get at least four hex
    /// digits, so 0x12 becomes 0x0012.
    /// </summary>
    private void WriteUdid(IrdDevice device)
    {
        if (device.SmBusUdid != null)
        {
            m_xml_writer.WriteStartElement("udid");
            m_xml_writer.WriteAttributeString("vendor_id", String.Format("0x{0:x4}", device.SmBusUdid.VendorId));
            m_xml_writer.WriteAttributeString("device_id", String.Format("0x{0:x4}", device.SmBusUdid.DeviceId));
            m_xml_writer.WriteEndElement();
        }
    }

    /// <summary>
    /// Attributes go in a fixed order: id, whichever sub addresses are available, format, then name
    /// and por when present. An unknown format throws NotImplementedException after the element has
    /// been started.
    /// </summary>
    private void WriteRegister(IrdDevice.Register reg)
    {
        m_xml_writer.WriteStartElement("register");
        m_xml_writer.WriteAttributeString("id", reg.Id);
        if (reg.SubAddrReadAvailable == true)
        {
            WriteUInt32Attribute("sub_addr_read", reg.SubAddrRead);
        }
        if (reg.SubAddrWriteAvailable == true)
        {
            WriteUInt32Attribute("sub_addr_write", reg.SubAddrWrite);
        }
        switch (reg.FormatOfRegister)
        {
            case IrdDevice.Register.Format.QUICK_CMD:
                m_xml_writer.WriteAttributeString("format", "quick_cmd");
                break;
            case IrdDevice.Register.Format.EMPTY:
                m_xml_writer.WriteAttributeString("format", "empty");
                break;
            case IrdDevice.Register.Format.SEND_RECV_BYTE:
                m_xml_writer.WriteAttributeString("format", "send_receive_byte");
                break;
            case IrdDevice.Register.Format.BYTE:
                m_xml_writer.WriteAttributeString("format", "byte");
                break;
            case IrdDevice.Register.Format.WORD:
                m_xml_writer.WriteAttributeString("format", "word");
                break;
            case IrdDevice.Register.Format.DWORD:
                m_xml_writer.WriteAttributeString("format", "dword");
                break;
            case IrdDevice.Register.Format.SMB_PC:
                m_xml_writer.WriteAttributeString("format", "smb_pc");
                break;
            case IrdDevice.Register.Format.SMB_BLOCK:
                m_xml_writer.WriteAttributeString("format", "smb_block");
                break;
            case IrdDevice.Register.Format.SMB_BLOCK_PC:
                m_xml_writer.WriteAttributeString("format", "smb_block_pc");
                break;
            case IrdDevice.Register.Format.BLOCK:
                m_xml_writer.WriteAttributeString("format", "block");
                break;
            default:
                throw new NotImplementedException();
        }
        if (String.Equals(reg.Name, "") == false)
        {
            m_xml_writer.WriteAttributeString("name", reg.Name);
        }
        if (reg.PorAvailable == true)
        {
            WriteUInt32Attribute("por", reg.Por);
        }
        m_xml_writer.WriteEndElement();
    }

    private void WriteRegisters(IrdDevice device)
    {
        // The register values are copied into a list so they can be sorted without touching the
        // device.
        List<IrdDevice.Register> list = new List<IrdDevice.Register>(device.Registers.Values);
        // List.Sort is not stable, so the order of registers without any sub address, which
        // RegComparer puts first, is not fixed.
        list.Sort(new RegComparer());
        foreach (IrdDevice.Register reg in list)
        {
            WriteRegister(reg);
        }
    }

    /// <summary>
    /// The value name is one of two subclasses, unsigned or signed, and value_stop is written only
    /// for a range. Start 3 and Stop 3 give value 3 alone, while Start 1 and Stop 5 also write
    /// value_stop 5. An object of neither subclass yields an empty type_int_value element.
    /// </summary>
    private void WriteTypeIntValue(IrdDevice.TypeInt.ValueName obj)
    {
        var valuenameuint = obj as IrdDevice.TypeInt.ValueNameUInt32;
        var valuenameint = obj as IrdDevice.TypeInt.ValueNameInt32;
        m_xml_writer.WriteStartElement("type_int_value");
        if (valuenameuint != null)
        {
            m_xml_writer.WriteAttributeString("value", valuenameuint.Start.ToString());
            if (valuenameuint.Stop != valuenameuint.Start)
            {
                m_xml_writer.WriteAttributeString("value_stop", valuenameuint.Stop.ToString());
            }
            m_xml_writer.WriteAttributeString("name", valuenameuint.Name);
        }
        else if (valuenameint != null)
        {
            m_xml_writer.WriteAttributeString("value", valuenameint.Start.ToString());
            if (valuenameint.Stop != valuenameint.Start)
            {
                m_xml_writer.WriteAttributeString("value_stop", valuenameint.Stop.ToString());
            }
            m_xml_writer.WriteAttributeString("name", valuenameint.Name);
        }
        m_xml_writer.WriteEndElement();
    }

    private void WriteTypeInt(IrdDevice.TypeInt type)
    {
        m_xml_writer.WriteStartElement("type_int");
        m_xml_writer.WriteAttributeString("id", type.Id);
        // Width is a byte count: 1, 2 and 4 map to byte, word and dword, and any other width
        // throws.
        switch (type.Width)
        {
            case 1:
                m_xml_writer.WriteAttributeString("width", "byte");
                break;
            case 2:
                m_xml_writer.WriteAttributeString("width", "word");
                break;
            case 4:
                m_xml_writer.WriteAttributeString("width", "dword");
                break;
            default:
                throw new NotImplementedException();
        }
        // SignedValue picks which pair of range properties is written; the signed flag then
        // follows as its own attribute.
        if (type.SignedValue == false)
        {
            m_xml_writer.WriteAttributeString("start_range", type.StartRangeU.ToString());
            m_xml_writer.WriteAttributeString("stop_range", type.StopRangeU.ToString());
        }
        else
        {
            m_xml_writer.WriteAttributeString("start_range", type.StartRangeS.ToString());
            m_xml_writer.WriteAttributeString("stop_range", type.StopRangeS.ToString());
        }
        WriteBoolAttribute("signed", type.SignedValue);
        // Divider 1.0 is the default and is left out.
        if (type.Divider != 1.0)
        {
            m_xml_writer.WriteAttributeString("divider", type.Divider.ToString(m_culture));
        }
        // A formula and value names exclude each other in the output: with a formula only the
        // formula attribute is written, otherwise every value name becomes a child element.
        if (!String.IsNullOrEmpty(type.Formula))
        {
            m_xml_writer.WriteAttributeString("formula", type.Formula);
        }
        if (String.IsNullOrEmpty(type.Formula) == true)
        {
            foreach (var valueName in type.ValueNames)
            {
                WriteTypeIntValue(valueName);
            }
        }
        m_xml_writer.WriteEndElement();
    }

    private void WriteTypeAscii(IrdDevice.TypeAscii type)
    {
        m_xml_writer.WriteStartElement("type_ascii");
        m_xml_writer.WriteAttributeString("id", type.Id);
        foreach (IrdDevice.TypeAscii.Range range in type.Ranges)
        {
            m_xml_writer.WriteStartElement("type_ascii_range");
            m_xml_writer.WriteAttributeString("start", (range.Start).ToString());
            m_xml_writer.WriteAttributeString("stop", (range.Stop).ToString());
            m_xml_writer.WriteEndElement();
        }
        m_xml_writer.WriteEndElement();
    }

    private void WriteTypeString(IrdDevice.TypeString type)
    {
        // An empty AllowedAscii throws before the element is started, so no partial type_string is
        // written.
        if (String.Equals(type.AllowedAscii, "") == true)
        {
            throw new ExceptionIrdWriter("IrdDevice::TypeString::AllowedAscii does not contain an ID.");
        }
        m_xml_writer.WriteStartElement("type_string");
        m_xml_writer.WriteAttributeString("id", type.Id);
        m_xml_writer.WriteAttributeString("max_length", type.MaxLength.ToString());
        m_xml_writer.WriteAttributeString("allowed_ascii", type.AllowedAscii);
        m_xml_writer.WriteEndElement();
    }

    private void WriteTypeArray(IrdDevice.TypeArray type)
    {
        m_xml_writer.WriteStartElement("type_array");
        m_xml_writer.WriteAttributeString("id", type.Id);
        m_xml_writer.WriteAttributeString("length", type.Length.ToString());
        m_xml_writer.WriteEndElement();
    }

    private void WriteTypes(IrdDevice device)
    {
        // Types are sorted by id through TypeComparer and dispatched by runtime type; a type that
        // is none of the four handled kinds is skipped without output.
        List<IrdDevice.Type> list = new List<IrdDevice.Type>(device.Types.Values);
        list.Sort(new TypeComparer());
        foreach (IrdDevice.Type obj_type in list)
        {
            var type_int = obj_type as IrdDevice.TypeInt;
            if (type_int != null)
            {
                WriteTypeInt(type_int);
                continue;
            }
            var type_ascii = obj_type as IrdDevice.TypeAscii;
            if (type_ascii != null)
            {
                WriteTypeAscii(type_ascii);
                continue;
            }
            var type_string = obj_type as IrdDevice.TypeString;
            if (type_string != null)
            {
                WriteTypeString(type_string);
                continue;
            }
            var type_array = obj_type as IrdDevice.TypeArray;
            if (type_array != null)
            {
                WriteTypeArray(type_array);
                continue;
            }
        }
    }

    private void WriteSource(IrdDevice.Value.Source src)
    {
        m_xml_writer.WriteStartElement("source");
        m_xml_writer.WriteAttributeString("register", src.Reg);
        // The byte range defaults to 0 through UInt32.MaxValue and the bit range to 0 through 7,
        // and each pair is written only when either end differs. StartByte 2 with the default stop
        // writes start_byte 2 and stop_byte 4294967295.
        if (src.StartByte != 0 || src.StopByte != UInt32.MaxValue)
        {
            m_xml_writer.WriteAttributeString("start_byte", src.StartByte.ToString());
            m_xml_writer.WriteAttributeString("stop_byte", src.StopByte.ToString());
        }
        if (src.StartBit != 0 || src.StopBit != 7)
        {
            m_xml_writer.WriteAttributeString("start_bit", src.StartBit.ToString());
            m_xml_writer.WriteAttributeString("stop_bit", src.StopBit.ToString());
        }
        m_xml_writer.WriteEndElement();
    }

    /// <summary>
    /// The name is written only when not empty. The direction is written as rw, ro or wo, and any
    /// other direction throws. Each source becomes a child element.
    /// </summary>
    private void WriteValue(IrdDevice.Value val)
    {
        m_xml_writer.WriteStartElement("value");
        m_xml_writer.WriteAttributeString("id", val.Id);
        if (String.Equals(val.Name, "") == false)
        {
            m_xml_writer.WriteAttributeString("name", val.Name);
        }
        switch (val.DirectionOfValue)
        {
            case IrdDevice.Value.Direction.READ_WRITE:
                m_xml_writer.WriteAttributeString("direction", "rw");
                break;
            case IrdDevice.Value.Direction.READ_ONLY:
                m_xml_writer.WriteAttributeString("direction", "ro");
                break;
            case IrdDevice.Value.Direction.WRITE_ONLY:
                m_xml_writer.WriteAttributeString("direction", "wo");
                break;
            default:
                throw new NotImplementedException();
        }
        foreach (IrdDevice.Value.Source src in val.Sources)
        {
            WriteSource(src);
        }
        // The type child exists only when TypeName is set; its optional attributes are left out at
        // their defaults: offset 0, empty unit, element_width 8, and bcd and signed when false.
        if (String.Equals(val.TypeName, "") == false)
        {
            m_xml_writer.WriteStartElement("type");
            m_xml_writer.WriteAttributeString("name", val.TypeName);
            if (val.Offset != 0)
            {
                m_xml_writer.WriteAttributeString("offset", val.Offset.ToString());
            }
            if (String.Equals(val.Unit, "") == false)
            {
                m_xml_writer.WriteAttributeString("unit", val.Unit);
            }
            if (val.ElementWidth != 8)
            {
                m_xml_writer.WriteAttributeString("element_width", val.ElementWidth.ToString());
            }
            if (val.Bcd == true)
            {
                m_xml_writer.WriteAttributeString("bcd", "true");
            }
            if (val.SignedValue == true)
            {
                m_xml_writer.WriteAttributeString("signed", "true");
            }
            m_xml_writer.WriteEndElement();
        }
        m_xml_writer.WriteEndElement();
    }

    private void WriteValues(IrdDevice device)
    {
        // Values keep the order of device.Values; unlike registers and types they are not sorted.
        foreach (IrdDevice.Value val in device.Values)
        {
            WriteValue(val);
        }
    }

    private void WriteElements(IrdDevice device)
    {
        m_xml_writer.WriteStartDocument();
        // The device comment is written before the root element, so it sits in the document
        // prolog.
        if (device.Comment.Length > 0)
        {
           m_xml_writer.WriteComment(device.Comment);
        }

        // The root element carries the ird namespace and an xsi schemaLocation attribute naming
        // ird.xsd.
        m_xml_writer.WriteStartElement("device", "http://www.brabevex.de/namespace/ird");
        m_xml_writer.WriteAttributeString("xsi", "schemaLocation", "http://www.w3.org/2001/XMLSchema-instance", "http://www.brabevex.de/namespace/ird ird.xsd");
        if (m_xml_writer.Indentation != 0)
        {
            m_xml_writer.WriteComment("            ");
            m_xml_writer.WriteComment("   Header   ");
            m_xml_writer.WriteComment("            ");
        }
        WriteI2cAddress(device);
        WriteManufacturer(device);
        WriteName(device);
        WriteDescription(device);
        WriteDeviceType(device);
        WriteSubAddress(device);
        WriteAutoInc(device);
        WriteBusType(device);
        WriteBusySignalling(device);
        WriteUdid(device);
        if (m_xml_writer.Indentation != 0)
        {
            m_xml_writer.WriteComment("               ");
            m_xml_writer.WriteComment("   Registers   ");
            m_xml_writer.WriteComment("               ");
        }
        WriteRegisters(device);
        if (m_xml_writer.Indentation != 0)
        {
            m_xml_writer.WriteComment("           ");
            m_xml_writer.WriteComment("   Types   ");
            m_xml_writer.WriteComment("           ");
        }
        WriteTypes(device);
        if (m_xml_writer.Indentation != 0)
        {
            m_xml_writer.WriteComment("            ");
            m_xml_writer.WriteComment("   Values   ");
            m_xml_writer.WriteComment("            ");
        }
        WriteValues(device);
        m_xml_writer.WriteEndElement();
        m_xml_writer.WriteEndDocument();
    }

   private XmlTextWriter CreateXmlTextWriter(string filename, byte[] crypt_key)
   {
        // Both arrays are fixed constants: the first is the IV, and the second is written
        // unencrypted at the start of every encrypted file.
        byte[] iv_array = { 0x32, 0x67, 0x22, 0x93, 0x33, 0x76, 0x59, 0x56 };
        byte[] version_array = { 0x49, 0x52, 0x44, 0x5F, 0x56, 0x32 };

        if (crypt_key == null)
        {
            // Without a key the XML goes straight to a StreamWriter, with no header, compression
            // or encryption.
            return new XmlTextWriter(new StreamWriter(filename));
        }

        // The length check and the key setting run before the FileStream is created, so a wrong
        // or weak key leaves any existing file intact. 24 bytes is a three-key TripleDES key.
        if (crypt_key.Length != 24)
        {
            throw new ExceptionIrdWriter("The encryption key must have a length of 24 bytes.");
        }

        // TripleDES.Create uses CBC mode with PKCS7 padding by default, and the 8-byte IV matches
        // the cipher's 64-bit block.
        var tdes = TripleDES.Create();
        tdes.Key = crypt_key;
        tdes.IV = iv_array;

        // FileMode.Create truncates an existing file. The header bytes go to the raw FileStream
        // ahead of the crypto layer, so they stay readable. The UTF-8 XML then passes through
        // GZipStream into the CryptoStream, which means it is compressed before it is encrypted.
        var fs = new FileStream(filename, FileMode.Create, FileAccess.Write);
        fs.Write(version_array, 0, version_array.Length);
        return new XmlTextWriter(
            new GZipStream(
                new CryptoStream(
                    fs, tdes.CreateEncryptor(),
                    CryptoStreamMode.Write
                ),
                CompressionMode.Compress
            ),
            Encoding.UTF8
        );
    }

    /// <summary>
    /// Orders by read sub address, falling back to the write sub address. A register readable at
    /// 0x10 sorts before one only writable at 0x20. Registers without either sub address come
    /// first.
    /// </summary>
    private class RegComparer : IComparer<IrdDevice.Register>
    {
        public int Compare(IrdDevice.Register x, IrdDevice.Register y)
        {
            uint reg1;
            uint reg2;
            if (x.SubAddrReadAvailable == true)
            {
                reg1 = x.SubAddrRead;
            }
            else if (x.SubAddrWriteAvailable == true)
            {
                reg1 = x.SubAddrWrite;
            }
            else
            {
                // A register without either sub address sorts before every register with one.
                return (y.SubAddrReadAvailable || y.SubAddrWriteAvailable) ? -1 : 0;
            }
            if (y.SubAddrReadAvailable == true)
            {
                reg2 = y.SubAddrRead;
            }
            else if (y.SubAddrWriteAvailable == true)
            {
                reg2 = y.SubAddrWrite;
            }
            else
            {
                // x has a sub address and y has none, so x sorts after y.
                return 1;
            }

            // Comparing rather than subtracting keeps large uint sub addresses from overflowing an
            // int result.
            if (reg1 > reg2)
            {
                return 1;
            }
            else if (reg1 == reg2)
            {
                return 0;
            }
            else
            {
                return -1;
            }
        }
    }

    private class TypeComparer : IComparer<IrdDevice.Type>
    {
        public int Compare(IrdDevice.Type x, IrdDevice.Type y)
        {
            // string.Compare uses the current culture, so the type order can differ between
            // cultures; a null Id sorts before any other.
            return string.Compare(x.Id, y.Id);
        }
    }
}
}
