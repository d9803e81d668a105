using System;
using System.IO;
using System.Xml;
using System.Xml.Schema;
using System.Security.Cryptography;
using System.IO.Compression;
using System.Collections.Generic;
using System.Globalization;

namespace brabevex.I2cApi.DotNet
{
    /// <summary>
    /// The IRD file reader.
    /// </summary>
    public sealed partial class IrdReader
    {
        /// <summary>
        /// The path to the file which is currently loaded.
        /// </summary>
        string m_filename;

        /// <summary>
        /// The object for encrypting or decrypting the file.
        /// </summary>
        TripleDES m_crypt_algorithm;

        /// <summary>
        /// The settings for loading the file with the XML parser if a DTD is used.
        /// </summary>
        readonly XmlReaderSettings m_xml_reader_settings_dtd;

        /// <summary>
        /// The settings for loading the file with the XML parser if an XSD is used.
        /// </summary>
        readonly XmlReaderSettings m_xml_reader_settings_xsd;

        /// <summary>
        /// The XML reader, i.e. the stream of XML tags.
        /// </summary>
        XmlReader m_xml_reader;

        /// <summary>
        /// The random number generator.
        /// </summary>
        readonly Random m_random;

        /// <summary>
        /// The component which verfies the content of the IRD file.
        /// </summary>
        readonly IrdDeviceVerifier m_ird_device_verifier;

        /// <summary>
        /// The culture object for parsing doubles in IRD type definitions
        /// </summary>
        readonly System.Globalization.CultureInfo m_culture;

        /// <summary>
        /// If this attribute is set to true, only the header of the IRD file is parsed.
        /// </summary>
        bool m_header_only;

        /// <summary>
        /// File stream to the encrypted IRD file which is kept open while the file is read.
        /// </summary>
        FileStream m_raw_fs;

        /// <summary>
        /// If this attribute is set to true, then there was a DTD specified in the IRD file.
        /// </summary>
        bool m_dtd_specified;


        /// <summary>
        /// Constructor assigns initial values.
        /// </summary>
        public IrdReader()
        {
            // Two settings objects are prepared once. CreateXmlReader picks one per file,
            // depending on whether a DOCTYPE is present.
            m_xml_reader_settings_dtd = new XmlReaderSettings();
            m_xml_reader_settings_dtd.ValidationType = ValidationType.DTD;
            // External DTD and schema references of both settings are resolved through
            // IrdResolver.
            m_xml_reader_settings_dtd.XmlResolver = new IrdResolver();
            // DTD processing must be allowed, or a document with a DOCTYPE would be rejected
            // before validation.
            m_xml_reader_settings_dtd.ProhibitDtd = false;

            m_xml_reader_settings_xsd = new XmlReaderSettings();
            m_xml_reader_settings_xsd.ValidationType = ValidationType.Schema;
            m_xml_reader_settings_xsd.ValidationFlags |= XmlSchemaValidationFlags.ProcessIdentityConstraints;
            m_xml_reader_settings_xsd.ValidationFlags |= XmlSchemaValidationFlags.ReportValidationWarnings;
            // The validator loads the schema named in the document's xsi:schemaLocation.
            // ParseDevice then requires that this value names ird.xsd.
            m_xml_reader_settings_xsd.ValidationFlags |= XmlSchemaValidationFlags.ProcessSchemaLocation;
            m_xml_reader_settings_xsd.XmlResolver = new IrdResolver();

            m_ird_device_verifier = new IrdDeviceVerifier();
            // en-GB uses '.' as its decimal separator, the form ParseTypeInt converts divider
            // strings to, whatever the machine's culture.
            m_culture = new CultureInfo("en-GB");
            // Used only for fallback value IDs, so generated IDs can differ between runs.
            m_random = new Random();
        }


        /// <summary>
        /// Set the decryption key.
        /// </summary>
        public byte[] CryptKey { set {
            byte[] intro_iv;

            intro_iv = new byte[8] {50, 103, 34, 147, 51, 118, 89, 86};
            // Only 24-byte keys are accepted. The check runs before the algorithm is replaced, so
            // a rejected key leaves an earlier one in place.
            if (value.Length != 24)
            {
                throw this.CreateStandardException("The decryption key must have a length of 24 bytes.");
            }

            /* create the decrypted algorithm and set the key and IV */
            m_crypt_algorithm = TripleDES.Create();
            m_crypt_algorithm.Key = value;
            // The 8-byte IV matches the 64-bit TripleDES block size and is the same for every
            // file. The algorithm set here serves all later reads of this instance.
            m_crypt_algorithm.IV = intro_iv;
        } }


        /// <summary>
        /// Open an IRD file and read its content.
        /// </summary>
        /// <param name="filename">The path to the IRD file to load.</params>
        /// <returns>The content of the IRD file as a Device Register Definition.</returns>
        /// <exception cref="ExceptionIrdReader">If anything goes wrong.</exception>
        public IrdDevice Read(string filename)
        {
            IrdDevice returnvalue;

            try
            {
                // All per-read state lives in fields (m_filename, m_header_only, m_xml_reader,
                // m_raw_fs), so one IrdReader must not read two files at the same time.
                m_header_only = false;
                // Set before anything can fail, so every exception message names the file.
                m_filename = filename;
                returnvalue = ReadBackend(filename);     // Read the raw XML data.

                /* Update values which were possibly not set. */
                SetMissingValueIds(returnvalue);
                // Runs after SetMissingValueIds, so Update and the verifier see every value with
                // an ID.
                returnvalue.Update();

                // Verify the content of the file.
                m_ird_device_verifier.Verify(returnvalue);

                // Apply the formulas if there are any.
                ApplyFormulas(returnvalue);
                // Cleared only on success. After a failure it stays set until the next Read or
                // ReadHeader overwrites it.
                m_filename = null;
                return returnvalue;
            }
            catch (ExceptionIrdReader)
            {
                // Exceptions built by this class already carry the file name and line. They are
                // rethrown unchanged so the prefix is not added twice. This clause must stay ahead
                // of the System.Exception catch.
                throw;
            }
            catch (ExceptionIrdDeviceVerification ex)
            {
                // Verification errors carry no file name, so they are wrapped with it and a fixed
                // lead-in.
                throw this.CreateVerificationException(ex);
            }
            catch (FileNotFoundException e)
            {
                throw this.CreateStandardException(e.Message);
            }
            catch (XmlSchemaValidationException e)
            {
                // A validation error carries its own line number, which can differ from the
                // reader's current position.
                throw this.CreateStandardExceptionWithLine(e.Message, e.LineNumber);
            }
            catch (System.Exception e)
            {
                // Everything else, such as I/O, gzip or decryption errors, becomes an
                // ExceptionIrdReader, so callers catch a single type.
                throw this.CreateStandardException(e.Message);
            }
        }


        /// <summary>
        /// Open an IRD file and read its header.
        /// </summary>
        /// <param name="filename">The path to the IRD file to load.</params>
        /// <returns>The header of the IRD file as an incomplete Device Register Definition.</returns>
        /// <exception cref="ExceptionIrdReader">If anything goes wrong.</exception>
        public IrdDevice ReadHeader(string filename)
        {

            try
            {
                // Makes ReadBackend return at the first element outside the header. Value IDs and
                // formulas are therefore not handled, and only VerifyHeader runs.
                m_header_only = true;
                m_filename = filename;
                IrdDevice returnvalue = ReadBackend(filename);     // Read the raw XML data, but stop after the header.

                // Verify the content of the file.
                m_ird_device_verifier.VerifyHeader(returnvalue);
                m_filename = null;
                return returnvalue;
            }
            catch (ExceptionIrdReader)
            {
                throw;
            }
            catch (ExceptionIrdDeviceVerification ex)
            {
                throw this.CreateVerificationException(ex);
            }
            catch (FileNotFoundException e)
            {
                throw this.CreateStandardException(e.Message);
            }
            catch (XmlSchemaValidationException e)
            {
                throw this.CreateStandardExceptionWithLine(e.Message, e.LineNumber);
            }
            catch (System.Exception e)
            {
                throw this.CreateStandardException(e.Message);
            }
        }


        /// <summary>
        /// Convert a string to an unsigned 32bit value.
        /// </summary>
        /// <param name="str">The string to convert.</param>
        /// <returns>The string as unsigned 32bit value.</returns>
        uint Str2UInt32(string str)
        {
            // Throwing FormatException here keeps an empty attribute inside the FormatException
            // handling of ReadBackend, which reports the XML line.
            if (str.Length == 0)
            {
                throw new FormatException("Could not find any parseable digits.");
            }
            /* Is this a hex string? */
            if (str.StartsWith("0x") == true)
            {
                // Only a lowercase "0x" prefix selects hex: "0x1F" and "31" both give 31, while
                // "0X1F" goes to the decimal branch and fails. A value above 0xFFFFFFFF, or a
                // negative decimal such as "-1", raises OverflowException.
                return System.Convert.ToUInt32(str.Substring(2, str.Length - 2), 16);
            }
            else
            {
                return System.Convert.ToUInt32(str, 10);
            }
        }


        /// <summary>
        /// Convert a string to a signed 32bit value.
        /// </summary>
        /// <param name="str">The string to convert.</param>
        /// <returns>The string as signed 32bit value.</returns>
        int Str2Int32(string str)
        {
            // Same empty-string rule as Str2UInt32.
            if (str.Length == 0)
            {
                throw new FormatException("Could not find any parseable digits.");
            }
            /* Is this a hex string? */
            if (str.StartsWith("0x") == true)
            {
                // In hex, Convert.ToInt32 reads the digits as a 32-bit two's-complement pattern,
                // so "0xFFFFFFFF" gives -1 and "0x80000000" gives int.MinValue. Negative values in
                // decimal form, such as "-128", go to the other branch.
                return System.Convert.ToInt32(str.Substring(2, str.Length - 2), 16);
            }
            else
            {
                return System.Convert.ToInt32(str, 10);
            }
        }


        /// <summary>
        /// Create a new exception with the currently loaded IRD file and a message.
        /// </summary>
        /// <param name="msg">The additional message.</params>
        /// <returns>The new exception.</returns>
        ExceptionIrdReader CreateStandardException(string msg)
        {
            string ex_msg;

            if (string.IsNullOrEmpty(m_filename) == false)
            {
                ex_msg = string.Format("Failed to load IRD file \"{0}\". {1}", m_filename, msg);
            }
            else
            {
                ex_msg = string.Format("Failed to load IRD file. {0}", msg);
            }
            return new ExceptionIrdReader(ex_msg);
        }


        /// <summary>
        /// Create a new exception with the currently loaded IRD file, a message, and the XML line number.
        /// </summary>
        /// <param name="msg">The additional message.</params>
        /// <returns>The new exception.</returns>
        ExceptionIrdReader CreateStandardExceptionWithLine(string msg)
        {
            IXmlLineInfo xml_info;

            // Uses the reader's current position, i.e. the element being parsed. A reader without
            // line info gives a message without a line.
            xml_info = m_xml_reader as IXmlLineInfo;
            if (xml_info != null)
            {
                return this.CreateStandardExceptionWithLine(msg, xml_info.LineNumber);
            }
            return this.CreateStandardException(msg);
        }


        /// <summary>
        /// Create a new exception with the currently loaded IRD file, a message, and the XML line number.
        /// </summary>
        /// <param name="msg">The additional message.</params>
        /// <param name="line">The line number.</params>
        /// <returns>The new exception.</returns>
        ExceptionIrdReader CreateStandardExceptionWithLine(string msg, int line)
        {
            string ex_msg = string.Format("There is an error in line {0}. {1}", line, msg);
            return this.CreateStandardException(ex_msg);
        }


        /// <summary>
        /// Create a new exception which reports that there is a missing attribute.
        /// </summary>
        /// <param name="attribute">The name of the attribute which is missing.</params>
        /// <returns>The new exception.</returns>
        ExceptionIrdReader CreateMissingAttributeException(string attribute)
        {
            string ex_msg;

            // GetAttribute does not move the reader, so Name is still the element whose attribute
            // was missing.
            ex_msg = string.Format("The <{0}> element does not contain the \"{1}\" attribute.", m_xml_reader.Name, attribute);
            return this.CreateStandardExceptionWithLine(ex_msg);
        }


        /// <summary>
        /// Create a new exception with the currently loaded IRD file and a message.
        /// </summary>
        /// <param name="ex">The verification exception.</params>
        /// <returns>The new exception.</returns>
        ExceptionIrdReader CreateVerificationException(ExceptionIrdDeviceVerification ex)
        {
            return this.CreateStandardException(string.Format("The verification of the content detected an error: {0}", ex.Message));
        }


        /// <summary>
        /// Parse the DTD type.
        /// </summary>
        void ParseDocumentType()
        {
            string document_type_name;

            m_dtd_specified = true;
            // For a DocumentType node, GetAttribute("SYSTEM") returns the system identifier. The
            // match below is exact and case-sensitive, so "dtd/ird.dtd" is rejected.
            document_type_name = m_xml_reader.GetAttribute("SYSTEM");
            if (document_type_name == null)
            {
                throw CreateStandardException("The file does not use the IRD format (no DTD specified).");
            }
            else if (string.Equals(document_type_name, "ird.dtd") == false)
            {
                throw CreateStandardException(string.Format("The file does not use the IRD format ({0} DTD).", document_type_name));
            }
        }


        /// <summary>
        /// Parse a comment in the IRD file.
        /// </summary>
        /// <param name="ic_def">The IRD content.</param>
        void ParseComment(IrdDevice ic_def)
        {
            string value;

            value = m_xml_reader.Value;
            // These exact strings, with their padding, are section banners and are dropped. A
            // change in the spaces turns a banner into collected content.
            if ((string.Equals(value, "            ") != true)
                && (string.Equals(value, "   Header   ") != true)
                && (string.Equals(value, "   Values   ") != true)
                && (string.Equals(value, "           ") != true)
                && (string.Equals(value, "   Types   ") != true)
                && (string.Equals(value, "               ") != true)
                && (string.Equals(value, "   Registers   ") != true))
            {
                // The first kept comment is taken as it is; later ones are appended after a line
                // break, in document order.
                if (ic_def.Comment.Length == 0)
                {
                    ic_def.Comment = value;
                }
                else
                {
                    ic_def.Comment = ic_def.Comment + System.Environment.NewLine + value;
                }
            }
        }


        /// <summary>
        /// Parse the 'device' element.
        /// </summary>
        void ParseDevice()
        {
            string attribute;

            // Only schema-validated files are checked here; DTD files were checked in
            // ParseDocumentType. The test is a substring match, so any schemaLocation holding
            // "ird.xsd" passes.
            if (m_xml_reader.Settings.ValidationType == ValidationType.Schema)
            {
                attribute = m_xml_reader.GetAttribute("schemaLocation", XmlSchema.InstanceNamespace);
                if (attribute == null)
                {
                    throw CreateStandardException("The file does not use the IRD format (no schema specified).");
                }
                else if (attribute.Contains("ird.xsd") == false)
                {
                    throw CreateStandardException(string.Format("The file does not use the IRD format ({0} schema).", attribute));
                }
            }
        }


        /// <summary>
        /// Parse the 'i2c_address' element.
        /// </summary>
        I2cAddress ParseI2cAddress()
        {
            string attribute;
            bool is_ten_bit;

            attribute = m_xml_reader.GetAttribute("address");
            if (attribute == null)
            {
                throw CreateMissingAttributeException("address");
            }
            uint address_value = this.Str2UInt32(attribute);

            attribute = m_xml_reader.GetAttribute("ten_bit");
            if (attribute == null)
            {
                is_ten_bit = false;
            }
            else
            {
                // Only the exact string "true" enables 10-bit addressing; "True" or "1" mean
                // 7-bit, as does an absent attribute.
                is_ten_bit = string.Equals(attribute, "true") == true;
            }
            return new I2cAddress((UInt16)address_value, is_ten_bit);
        }


        /// <summary>
        /// Parse the 'i2c_address_range' element.
        /// </summary>
        I2cAddressRange ParseI2cAddressRange()
        {
            string attribute;
            bool is_ten_bit_start;
            bool is_ten_bit_stop;

            attribute = m_xml_reader.GetAttribute("start_address");
            if (attribute == null)
            {
                throw CreateMissingAttributeException("start_address");
            }
            uint start_address_value = this.Str2UInt32(attribute);

            attribute = m_xml_reader.GetAttribute("start_address_ten_bit");
            if (attribute == null)
            {
                is_ten_bit_start = false;
            }
            else
            {
                is_ten_bit_start = string.Equals(attribute, "true") == true;
            }

            attribute = m_xml_reader.GetAttribute("stop_address");
            if (attribute == null)
            {
                throw CreateMissingAttributeException("stop_address");
            }
            uint stop_address_value = this.Str2UInt32(attribute);

            attribute = m_xml_reader.GetAttribute("stop_address_ten_bit");
            if (attribute == null)
            {
                is_ten_bit_stop = false;
            }
            else
            {
                is_ten_bit_stop = string.Equals(attribute, "true") == true;
            }
            // Each end of the range carries its own 10-bit flag.
            return new I2cAddressRange(new I2cAddress((UInt16)start_address_value, is_ten_bit_start), new I2cAddress((UInt16)stop_address_value, is_ten_bit_stop));
        }


        /// <summary>
        /// Parse the 'sub_addr' element.
        /// </summary>
        /// <param name="ic_def">The IRD content.</param>
        void ParseSubAddr(IrdDevice ic_def)
        {
            string attribute;

            // A width other than "byte" or "word" leaves SubAddrWidth unchanged.
            attribute = m_xml_reader.GetAttribute("width");
            if (attribute == null)
            {
                throw CreateMissingAttributeException("width");
            }
            else if (string.Equals(attribute, "byte") == true)
            {
                ic_def.SubAddrWidth = 1U;
            }
            else if (string.Equals(attribute, "word") == true)
            {
                ic_def.SubAddrWidth = 2U;
            }

            attribute = m_xml_reader.GetAttribute("byte_ordering");
            if (attribute != null)
            {
                // The width is read first, so this check sees the width of the same element:
                // byte_ordering combined with width "byte" is an error.
                if (ic_def.SubAddrWidth < 2U)
                {
                    throw CreateStandardExceptionWithLine("The <sub_addr> element is not allowed to contain the \"byte_ordering\" attribute with this \"width\".");
                }
                else if (string.Equals(attribute, "big") == true)
                {
                    ic_def.SubAddrByteOrdering = IrdDevice.ByteOrdering.BIG_ENDIAN;
                }
                else
                {
                    // Any value other than "big" means little endian. Without the attribute, the
                    // ordering stays unchanged.
                    ic_def.SubAddrByteOrdering = IrdDevice.ByteOrdering.LITTLE_ENDIAN;
                }
            }
        }


        /// <summary>
        /// Parse the 'sub_addr_auto_inc' element.
        /// </summary>
        /// <param name="ic_def">The IRD content.</param>
        void ParseSubAddrAutoInc(IrdDevice ic_def)
        {
            string attribute;

            attribute = m_xml_reader.GetAttribute("inc");
            if (attribute == null)
            {
                throw CreateMissingAttributeException("inc");
            }
            else if (string.Equals(attribute, "true") == true)
            {
                ic_def.AutoIncrement = true;
            }
            else
            {
                ic_def.AutoIncrement = false;
            }
        }


        /// <summary>
        /// Parse the 'bus_type' element.
        /// </summary>
        /// <param name="ic_def">The IRD content.</param>
        void ParseBusType(IrdDevice ic_def)
        {
            string attribute;

            attribute = m_xml_reader.GetAttribute("type");
            if (attribute == null)
            {
                throw CreateMissingAttributeException("type");
            }
            else if (string.Equals(attribute, "i2c") == true)
            {
                ic_def.I2cBusType = IrdDevice.BusType.I2C;
            }
            else
            {
                // Any type other than "i2c" means SMBus.
                ic_def.I2cBusType = IrdDevice.BusType.SMB;
            }

            attribute = m_xml_reader.GetAttribute("pec");
            if (attribute == null)
            {
                ic_def.PecSupport = false;
            }
            else if (ic_def.I2cBusType == IrdDevice.BusType.I2C)
            {
                // PEC belongs to SMBus only, so any pec attribute on an I2C bus is rejected, even
                // "false".
                throw CreateStandardExceptionWithLine("The <bus_type> element is not allowed to contain the \"pec\" attribute with this \"type\".");
            }
            else if (string.Equals(attribute, "true") == true)
            {
                ic_def.PecSupport = true;
            }
            else
            {
                ic_def.PecSupport = false;
            }
        }


        /// <summary>
        /// Parse the 'busy_signal' element.
        /// </summary>
        /// <param name="ic_def">The IRD content.</param>
        void ParseBusySignal(IrdDevice ic_def)
        {
            string attribute;

            attribute = m_xml_reader.GetAttribute("method");
            if (attribute == null)
            {
                throw CreateMissingAttributeException("method");
            }
            else if (string.Equals(attribute, "none") == true)
            {
                ic_def.BusySignalisation = IrdDevice.BusySignal.NONE;
            }
            else
            {
                // Any method other than "none" means NACK.
                ic_def.BusySignalisation = IrdDevice.BusySignal.NACK;
            }
        }


        /// <summary>
        /// Parse the 'udid' element.
        /// </summary>
        /// <param name="ic_def">The IRD content.</param>
        void ParseUdid(IrdDevice ic_def)
        {
            uint parsed_value;
            string attribute;
            IrdDevice.Udid udid;

            udid = new IrdDevice.Udid();
            attribute = m_xml_reader.GetAttribute("vendor_id");
            if (attribute == null)
            {
                throw CreateMissingAttributeException("vendor_id");
            }
            parsed_value = this.Str2UInt32(attribute);
            // The 32-bit value is checked before narrowing, so an oversized ID is reported instead
            // of being cut to 16 bits; e.g. "0x10000" (65536) fails.
            if (parsed_value > 0xffff)
            {
                throw CreateStandardExceptionWithLine("The \"vendor_id\" attribute of element <udid> is larger than 0xffff.");
            }
            udid.VendorId = (UInt16)parsed_value;

            attribute = m_xml_reader.GetAttribute("device_id");
            if (attribute == null)
            {
                throw CreateMissingAttributeException("device_id");
            }
            parsed_value = this.Str2UInt32(attribute);
            if (parsed_value > 0xffff)
            {
                throw CreateStandardExceptionWithLine("The \"device_id\" attribute of element <udid> is larger than 0xffff.");
            }
            udid.DeviceId = (UInt16)parsed_value;

            ic_def.SmBusUdid = udid;
        }


        /// <summary>
        /// Parse the 'register' element.
        /// </summary>
        IrdDevice.Register ParseRegister()
        {
            string attribute;
            string name;
            IrdDevice.Register current_reg;

            current_reg = new IrdDevice.Register();
            attribute = m_xml_reader.GetAttribute("id");
            if (attribute == null)
            {
                throw CreateMissingAttributeException("id");
            }
            current_reg.Id = attribute;

            /* Read sub address is optional. */
            attribute = m_xml_reader.GetAttribute("sub_addr_read");
            if (attribute == null)
            {
                current_reg.SubAddrReadAvailable = false;
            }
            else
            {
                // Presence is tracked separately because 0 is a valid sub address.
                current_reg.SubAddrRead = this.Str2UInt32(attribute);
                current_reg.SubAddrReadAvailable = true;
            }

            /* Write sub address is optional. */
            attribute = m_xml_reader.GetAttribute("sub_addr_write");
            if (attribute == null)
            {
                current_reg.SubAddrWriteAvailable = false;
            }
            else
            {
                current_reg.SubAddrWrite = this.Str2UInt32(attribute);
                current_reg.SubAddrWriteAvailable = true;
            }

            /* Name is optional. */
            name = m_xml_reader.GetAttribute("name");
            if (name != null)
            {
                current_reg.Name = name;
            }

            /* Format is mandatory. */
            attribute = m_xml_reader.GetAttribute("format");
            // A format not listed below leaves FormatOfRegister as the new Register set it.
            if (attribute == null)
            {
                throw CreateMissingAttributeException("format");
            }
            else if (string.Equals(attribute, "quick_cmd") == true)
            {
                current_reg.FormatOfRegister = IrdDevice.Register.Format.QUICK_CMD;
            }
            else if (string.Equals(attribute, "empty") == true)
            {
                current_reg.FormatOfRegister = IrdDevice.Register.Format.EMPTY;
            }
            else if (string.Equals(attribute, "send_receive_byte") == true)
            {
                current_reg.FormatOfRegister = IrdDevice.Register.Format.SEND_RECV_BYTE;
            }
            else if (string.Equals(attribute, "byte") == true)
            {
                current_reg.FormatOfRegister = IrdDevice.Register.Format.BYTE;
            }
            else if (string.Equals(attribute, "word") == true)
            {
                current_reg.FormatOfRegister = IrdDevice.Register.Format.WORD;
            }
            else if (string.Equals(attribute, "dword") == true)
            {
                current_reg.FormatOfRegister = IrdDevice.Register.Format.DWORD;
            }
            else if (string.Equals(attribute, "smb_pc") == true)
            {
                current_reg.FormatOfRegister = IrdDevice.Register.Format.SMB_PC;
            }
            else if (string.Equals(attribute, "smb_block") == true)
            {
                current_reg.FormatOfRegister = IrdDevice.Register.Format.SMB_BLOCK;
            }
            else if (string.Equals(attribute, "smb_block_pc") == true)
            {
                current_reg.FormatOfRegister = IrdDevice.Register.Format.SMB_BLOCK_PC;
            }
            else if (string.Equals(attribute, "block") == true)
            {
                current_reg.FormatOfRegister = IrdDevice.Register.Format.BLOCK;
            }

            /* Parse the POR value. */
            attribute = m_xml_reader.GetAttribute("por");
            if (attribute == null)
            {
                current_reg.PorAvailable = false;
            }
            else
            {
                // POR has its own availability flag because 0 is a valid POR value.
                current_reg.Por = this.Str2UInt32(attribute);
                current_reg.PorAvailable = true;
            }

            // Combinations are checked after every attribute has been read. Rules: quick_cmd and
            // send_receive_byte take no sub address. empty needs sub_addr_write and no por. byte,
            // word and dword need at least one sub address. smb_pc and smb_block_pc need
            // sub_addr_write only and no por. smb_block and block need a sub address and no por.
            switch (current_reg.FormatOfRegister)
            {
                case IrdDevice.Register.Format.QUICK_CMD:
                case IrdDevice.Register.Format.SEND_RECV_BYTE:
                    if ((current_reg.SubAddrReadAvailable == true) || (current_reg.SubAddrWriteAvailable == true))
                    {
                        throw CreateStandardExceptionWithLine("The <register> element is not allowed to contain neither the \"sub_addr_read\" nor \"sub_addr_write\" attribute with this \"format\".");
                    }
                    break;

                case IrdDevice.Register.Format.EMPTY:
                    if (current_reg.PorAvailable == true)
                    {
                        throw CreateStandardExceptionWithLine("The <register> element is not allowed to contain the \"por\" attribute in combination with this \"format\".");
                    }
                    if (current_reg.SubAddrWriteAvailable == false)
                    {
                        throw CreateMissingAttributeException("sub_addr_write");
                    }
                    break;

                case IrdDevice.Register.Format.BYTE:
                case IrdDevice.Register.Format.WORD:
                case IrdDevice.Register.Format.DWORD:
                    if ((current_reg.SubAddrReadAvailable == false) && (current_reg.SubAddrWriteAvailable == false))
                    {
                        throw CreateStandardExceptionWithLine("The <register> element does not contain neither the \"sub_addr_read\" nor the \"sub_addr_write\" attribute.");
                    }
                    break;

                case IrdDevice.Register.Format.SMB_PC:
                case IrdDevice.Register.Format.SMB_BLOCK_PC:
                    if (current_reg.PorAvailable == true)
                    {
                        throw CreateStandardExceptionWithLine("The <register> element is not allowed to contain the \"por\" attribute in combination with this \"format\".");
                    }
                    if (current_reg.SubAddrWriteAvailable == false)
                    {
                        throw CreateMissingAttributeException("sub_addr_write");
                    }
                    if (current_reg.SubAddrReadAvailable == true)
                    {
                        throw CreateStandardExceptionWithLine("The <register> element is not allowed to contain the \"sub_addr_read\" attribute with this \"format\".");
                    }
                    break;

                case IrdDevice.Register.Format.SMB_BLOCK:
                case IrdDevice.Register.Format.BLOCK:
                    if (current_reg.PorAvailable == true)
                    {
                        throw CreateStandardExceptionWithLine("The <register> element is not allowed to contain the \"por\" attribute in combination with this \"format\".");
                    }
                    if ((current_reg.SubAddrReadAvailable == false) && (current_reg.SubAddrWriteAvailable == false))
                    {
                        throw CreateStandardExceptionWithLine("The <register> element does not contain neither the \"sub_addr_read\" nor the \"sub_addr_write\" attribute.");
                    }
                    break;

                default:
                    break;
            }


            /* Return the new register to the caller. */
            return current_reg;
        }


        /// <summary>
        /// Parse the 'type_int' element.
        /// </summary>
        IrdDevice.TypeInt ParseTypeInt()
        {
            IrdDevice.TypeInt current_int;
            string attribute;

            current_int = new IrdDevice.TypeInt();
            attribute = m_xml_reader.GetAttribute("id");
            if (attribute == null)
            {
                throw CreateMissingAttributeException("id");
            }
            current_int.Id = attribute;

            /* Width is mandatory. */
            attribute = m_xml_reader.GetAttribute("width");
            if (attribute == null)
            {
                throw CreateMissingAttributeException("width");
            }
            else if (string.Equals(attribute, "byte") == true)
            {
                current_int.Width = 1;
            }
            else if (string.Equals(attribute, "word") == true)
            {
                current_int.Width = 2;
            }
            else
            {
                // Any width other than "byte" or "word", e.g. "dword", means 4 bytes.
                current_int.Width = 4;
            }

            /* Signed is optional. */
            attribute = m_xml_reader.GetAttribute("signed");
            if (attribute == null)
            {
                current_int.SignedValue = false;
            }
            else if (string.Equals(attribute, "true") == true)
            {
                current_int.SignedValue = true;
            }
            else
            {
                current_int.SignedValue = false;
            }

            /* Parse the starting range. */
            attribute = m_xml_reader.GetAttribute("start_range");
            // Absent bounds default to the full range of width and signedness, e.g. -32768 to
            // 32767 for a signed word and 0 to 255 for an unsigned byte. Only the U or S pair
            // matching SignedValue is set.
            if (attribute == null)
            {
                if (current_int.SignedValue == false)
                {
                    switch (current_int.Width)
                    {
                        case 1:
                            current_int.StartRangeU = 0x00U;
                            break;

                        case 2:
                            current_int.StartRangeU = 0x0000U;
                            break;

                        case 4:
                            current_int.StartRangeU = 0x00000000U;
                            break;
                    }
                }
                else
                {
                    switch (current_int.Width)
                    {
                        case 1:
                            current_int.StartRangeS = -0x80;
                            break;

                        case 2:
                            current_int.StartRangeS = -0x8000;
                            break;

                        case 4:
                            current_int.StartRangeS = int.MinValue;
                            break;
                    }
                }
            }
            else if (current_int.SignedValue == false)
            {
                current_int.StartRangeU = this.Str2UInt32(attribute);
            }
            else
            {
                current_int.StartRangeS = this.Str2Int32(attribute);
            }

            /* Parse the stop range. */
            attribute = m_xml_reader.GetAttribute("stop_range");
            if (attribute == null)
            {
                if (current_int.SignedValue == false)
                {
                    switch (current_int.Width)
                    {
                        case 1:
                            current_int.StopRangeU = 0xFFU;
                            break;

                        case 2:
                            current_int.StopRangeU = 0xFFFFU;
                            break;

                        case 4:
                            current_int.StopRangeU = 0xFFFFFFFFU;
                            break;
                    }
                }
                else
                {
                    switch (current_int.Width)
                    {
                        case 1:
                            current_int.StopRangeS = 0x7F;
                            break;

                        case 2:
                            current_int.StopRangeS = 0x7FFF;
                            break;

                        case 4:
                            current_int.StopRangeS = 0x7FFFFFFF;
                            break;
                    }
                }
            }
            else if (current_int.SignedValue == false)
            {
                current_int.StopRangeU = this.Str2UInt32(attribute);
            }
            else
            {
                current_int.StopRangeS = this.Str2Int32(attribute);
            }

            /* Ensure that stop value is not lower than start value. */
            if (current_int.SignedValue == false)
            {
                // Equal bounds are allowed and give a single-number type.
                if (current_int.StopRangeU < current_int.StartRangeU)
                {
                    throw CreateStandardExceptionWithLine("The \"stop_range\" attribute of element <type_int> is larger than the \"start_range\" attribute.");
                }
            }
            else
            {
                if (current_int.StopRangeS < current_int.StartRangeS)
                {
                    throw CreateStandardExceptionWithLine("The \"stop_range\" attribute of element <type_int> is larger than the \"start_range\" attribute.");
                }
            }

            attribute = m_xml_reader.GetAttribute("divider");
            if (attribute != null && string.Equals(attribute, "") != true)
            {
                // Commas become points before parsing, so "0,5" and "0.5" both give 0.5. An empty
                // divider counts as absent and gives 1.0.
                attribute = attribute.Replace(",", ".");
                current_int.Divider = System.Convert.ToDouble(attribute, m_culture);
            }
            else
            {
                current_int.Divider = 1.0;
            }

            attribute = m_xml_reader.GetAttribute("formula");
            if (attribute == null)
            {
                // An empty formula makes ApplyFormulas skip this type.
                current_int.Formula = "";
            }
            else
            {
                current_int.Formula = attribute;
            }

            /* Return the new INTEGER type to the caller. */
            return current_int;
        }


        /// <summary>
        /// Parse the 'type_int_value' element.
        /// </summary>
        /// <param name="type_int">The INTEGER type to which the value name is added.</param>
        void ParseTypeIntValue(IrdDevice.TypeInt type_int)
        {
            IrdDevice.TypeInt.ValueNameInt32 signed_value_name = null;
            IrdDevice.TypeInt.ValueNameUInt32 unsigned_value_name = null;

            // current_int is set only by a <type_int> element and cleared by every other
            // definition element, so a <type_int_value> anywhere else is an error.
            if (type_int == null)
            {
                throw CreateStandardExceptionWithLine("The <type_int_value> element has to be used in a <type_int> element.");
            }
            String value = m_xml_reader.GetAttribute("value");
            if (value == null)
            {
                throw CreateMissingAttributeException("value");
            }
            String value_stop = m_xml_reader.GetAttribute("value_stop");
            if (value_stop == null)
            {
                // Without value_stop, the name covers only the number in value.
                value_stop = value;
            }
            String name = m_xml_reader.GetAttribute("name");
            if (name == null)
            {
                throw CreateMissingAttributeException("name");
            }

            try
            {
                // The value is parsed as signed or unsigned to match the enclosing type, so "-1"
                // in an unsigned type raises OverflowException.
                if (type_int.SignedValue == false)
                {
                    unsigned_value_name = new IrdDevice.TypeInt.ValueNameUInt32();
                    unsigned_value_name.Start = this.Str2UInt32(value);
                    unsigned_value_name.Stop = this.Str2UInt32(value_stop);
                    unsigned_value_name.Name = name;
                    type_int.ValueNames.Add(unsigned_value_name);
                }
                else
                {
                    signed_value_name = new IrdDevice.TypeInt.ValueNameInt32();
                    signed_value_name.Start = this.Str2Int32(value);
                    signed_value_name.Stop = this.Str2Int32(value_stop);
                    signed_value_name.Name = name;
                    type_int.ValueNames.Add(signed_value_name);
                }
            }
            catch (ArgumentException)
            {
                // An ArgumentException from ValueNames.Add is reported as a duplicate value within
                // this type.
                throw CreateStandardExceptionWithLine("The <type_int> element contains two <type_int_value> elements with the same \"value\" attribute.");
            }
        }


        /// <summary>
        /// Parse the 'type_ascii' element.
        /// </summary>
        IrdDevice.TypeAscii ParseTypeAscii()
        {
            string attribute;
            IrdDevice.TypeAscii current_ascii;

            current_ascii = new IrdDevice.TypeAscii();
            attribute = m_xml_reader.GetAttribute("id");
            if (attribute == null)
            {
                throw CreateMissingAttributeException("id");
            }
            current_ascii.Id = attribute;
            return current_ascii;
        }


        /// <summary>
        /// Parse the 'type_ascii_range' element.
        /// </summary>
        /// <param name="type_ascii">The ASCII type to which the range is added.</param>
        void ParseTypeAsciiRange(IrdDevice.TypeAscii type_ascii)
        {
            string attribute;
            IrdDevice.TypeAscii.Range current_range;

            // current_ascii is non-null only after a <type_ascii> element and before the next
            // definition element.
            if (type_ascii == null)
            {
                throw CreateStandardExceptionWithLine("The <type_ascii_range> element has to be used in a <type_ascii> element.");
            }
            current_range = new IrdDevice.TypeAscii.Range();
            attribute = m_xml_reader.GetAttribute("start");
            if (attribute == null)
            {
                throw CreateMissingAttributeException("start");
            }
            /* Start of the range. */
            current_range.Start = this.Str2UInt32(attribute);
            attribute = m_xml_reader.GetAttribute("stop");
            if (attribute == null)
            {
                throw CreateMissingAttributeException("stop");
            }
            current_range.Stop = this.Str2UInt32(attribute);
            // Equal start and stop give a one-character range.
            if (current_range.Stop < current_range.Start)
            {
                throw CreateStandardExceptionWithLine("The \"stop\" attribute of element <type_ascii_range> is larger than the \"start\" attribute.");
            }
            type_ascii.Ranges.Add(current_range);
        }


        /// <summary>
        /// Parse the 'type_string' element.
        /// </summary>
        IrdDevice.TypeString ParseTypeString()
        {
            string attribute;
            IrdDevice.TypeString current_string;

            current_string = new IrdDevice.TypeString();
            attribute = m_xml_reader.GetAttribute("id");
            if (attribute == null)
            {
                throw CreateMissingAttributeException("id");
            }
            current_string.Id = attribute;

            attribute = m_xml_reader.GetAttribute("max_length");
            if (attribute == null)
            {
                throw CreateMissingAttributeException("max_length");
            }
            current_string.MaxLength = this.Str2UInt32(attribute);

            attribute = m_xml_reader.GetAttribute("allowed_ascii");
            if (attribute == null)
            {
                throw CreateMissingAttributeException("allowed_ascii");
            }
            current_string.AllowedAscii = attribute;

            return current_string;
        }


        /// <summary>
        /// Parse the 'type_array' element.
        /// </summary>
        IrdDevice.TypeArray ParseTypeArray()
        {
            string attribute;
            IrdDevice.TypeArray current_array;

            current_array = new IrdDevice.TypeArray();
            attribute = m_xml_reader.GetAttribute("id");
            if (attribute == null)
            {
                throw CreateMissingAttributeException("id");
            }
            current_array.Id = attribute;

            attribute = m_xml_reader.GetAttribute("length");
            if (attribute == null)
            {
                throw CreateMissingAttributeException("length");
            }
            current_array.Length = this.Str2UInt32(attribute);

            return current_array;
        }


        /// <summary>
        /// Parse the 'value' element.
        /// </summary>
        IrdDevice.Value ParseValue()
        {
            string attribute;
            IrdDevice.Value current_val;

            current_val = new IrdDevice.Value();
            attribute = m_xml_reader.GetAttribute("name");
            if (attribute == null)
            {
                throw CreateMissingAttributeException("name");
            }
            current_val.Name = attribute;

            /* ID attribute is optional. */
            current_val.Id = m_xml_reader.GetAttribute("id");
            // An empty ID is filled in by SetMissingValueIds after the whole file has been read.
            if (current_val.Id == null)
            {
                current_val.Id = "";
            }

            attribute = m_xml_reader.GetAttribute("direction");
            if (attribute == null)
            {
                current_val.DirectionOfValue = IrdDevice.Value.Direction.READ_WRITE;
            }
            else if (string.Equals(attribute, "ro") == true)
            {
                current_val.DirectionOfValue = IrdDevice.Value.Direction.READ_ONLY;
            }
            else if (string.Equals(attribute, "wo") == true)
            {
                current_val.DirectionOfValue = IrdDevice.Value.Direction.WRITE_ONLY;
            }
            else
            {
                // Any direction other than "ro" or "wo" means read and write.
                current_val.DirectionOfValue = IrdDevice.Value.Direction.READ_WRITE;
            }

            return current_val;
        }


        /// <summary>
        /// Parse the 'source' element.
        /// </summary>
        /// <param name="val">The value to which the source is added.</param>
        void ParseValueSource(IrdDevice.Value val)
        {
            string attribute;
            IrdDevice.Value.Source new_source;

            // current_value is non-null only after a <value> element and before the next
            // definition element.
            if (val == null)
            {
                throw CreateStandardExceptionWithLine("The <source> element has to be used in a <value> element.");
            }

            new_source = new IrdDevice.Value.Source();
            attribute = m_xml_reader.GetAttribute("register");
            if (attribute == null)
            {
                throw CreateMissingAttributeException("register");
            }
            new_source.Reg = attribute;

            /* Optional start byte. */
            attribute = m_xml_reader.GetAttribute("start_byte");
            if (attribute != null)
            {
                new_source.StartByte = this.Str2UInt32(attribute);
            }
            else
            {
                new_source.StartByte = 0U;
            }

            /* Optional stop byte. */
            attribute = m_xml_reader.GetAttribute("stop_byte");
            if (attribute != null)
            {
                new_source.StopByte = this.Str2UInt32(attribute);
            }
            else
            {
                // UInt32.MaxValue leaves the stop byte open-ended.
                new_source.StopByte = UInt32.MaxValue;
            }

            /* Optional start bit. */
            attribute = m_xml_reader.GetAttribute("start_bit");
            if (attribute != null)
            {
                new_source.StartBit = this.Str2UInt32(attribute);
                if (new_source.StartBit > 7)
                {
                    throw CreateStandardExceptionWithLine("The \"start_bit\" attribute of element <source> is larger than \"7\".");
                }
            }
            else
            {
                new_source.StartBit = 0U;
            }

            /* Optional stop bit. */
            attribute = m_xml_reader.GetAttribute("stop_bit");
            if (attribute != null)
            {
                new_source.StopBit = this.Str2UInt32(attribute);
                if (new_source.StopBit > 7)
                {
                    throw CreateStandardExceptionWithLine("The \"stop_bit\" attribute of element <source> is larger than \"7\".");
                }
            }
            else
            {
                // The default bits cover a whole byte, 0 to 7.
                new_source.StopBit = 7U;
            }

            /* Check if the byte and bit positions are valid. */
            if (new_source.StopByte < new_source.StartByte)
            {
                throw CreateStandardExceptionWithLine("The \"stop_byte\" attribute of element <source> is larger than the \"start_byte\" attribute.");
            }
            // Bit order is checked only within one byte. start_byte 0, start_bit 4 to stop_byte 1,
            // stop_bit 3 is valid and spans 8 bits; stop_bit below start_bit in the same byte is
            // an error.
            if (new_source.StopByte == new_source.StartByte && new_source.StopBit < new_source.StartBit)
            {
                throw CreateStandardExceptionWithLine("The \"start_byte\", \"stop_byte\", \"start_bit\", and \"stop_bit\" attributes of element <source> do not define a valid range.");
            }

            /* Add the new source to the list of sources. */
            val.Sources.Add(new_source);
        }


        /// <summary>
        /// Parse the 'type' element.
        /// </summary>
        /// <param name="val">The value whose type is set.</param>
        void ParseValueType(IrdDevice.Value val)
        {
            string attribute;

            if (val == null)
            {
                throw CreateStandardExceptionWithLine("The <type> element has to be used in a <value> element.");
            }

            attribute = m_xml_reader.GetAttribute("name");
            if (attribute == null)
            {
                throw CreateMissingAttributeException("name");
            }
            val.TypeName = attribute;

            /* Offset is optional. */
            attribute = m_xml_reader.GetAttribute("offset");
            if (attribute != null)
            {
                val.Offset = this.Str2Int32(attribute);
            }
            else
            {
                val.Offset = 0;
            }

            attribute = m_xml_reader.GetAttribute("unit");
            // Without unit, Unit stays as the new Value set it.
            if (attribute != null)
            {
                val.Unit = attribute;
            }

            /* Element width is optional. */
            attribute = m_xml_reader.GetAttribute("element_width");
            // element_width must lie between 0 and 8; without it, 8 is used.
            if (attribute != null)
            {
                int element_width = this.Str2Int32(attribute);
                val.ElementWidth = (byte)element_width;
                if (element_width < 0 || element_width > 8)
                {
                    throw CreateStandardExceptionWithLine("The value of the \"element_width\" attribute in the <type> element is larger than 8.");
                }
            }
            else
            {
                val.ElementWidth = 8;
            }

            /* Byte coded decimal is optional. */
            attribute = m_xml_reader.GetAttribute("bcd");
            // For bcd and signed, only the exact string "true" counts.
            if (attribute == null)
            {
                val.Bcd = false;
            }
            else if (string.Equals(attribute, "true") == true)
            {
                val.Bcd = true;
            }
            else
            {
                val.Bcd = false;
            }

            /* Signed is optional. */
            attribute = m_xml_reader.GetAttribute("signed");
            if (attribute == null)
            {
                val.SignedValue = false;
            }
            else if (string.Equals(attribute, "true") == true)
            {
                val.SignedValue = true;
            }
            else
            {
                val.SignedValue = false;
            }
        }


        /// <summary>
        /// Check if a value ID is already used by another value.
        /// </summary>
        /// <param name="ird_device">The object to which this value belongs.</param>
        /// <param name="ird_value">The value object of which the ID should be checked.</param>
        /// <returns>True if the value objects ID is already used.</returns>
        bool IsValueIdUsedByOtherValue(IrdDevice ird_device, IrdDevice.Value ird_value)
        {
            foreach (IrdDevice.Value other_value in ird_device.Values)
            {
                // The value itself is part of ird_device.Values, so it is skipped by reference;
                // otherwise it would always match its own ID.
                if (Object.ReferenceEquals(ird_value, other_value) == false)
                {
                    // String == is ordinal and case-sensitive, so "Temp" and "temp" count as
                    // different IDs.
                    if (ird_value.Id == other_value.Id)
                    {
                        return true;
                    }
                }
            }
            return false;
        }


        /// <summary>
        /// Fill the ID attribute of the values which have no ID.
        /// </summary>
        /// <param name="ird_device">The object for which to fill the ID attributes of the missing values.</param>
        void SetMissingValueIds(IrdDevice ird_device)
        {
            String new_id;

            /* Step through the list of values. */
            foreach (IrdDevice.Value ird_value in ird_device.Values)
            {
                // Only values without an ID are touched. Explicit IDs are neither rewritten nor
                // checked for collisions here.
                if (String.IsNullOrEmpty(ird_value.Id) == true)
                {
                    /* Convert the name to lower case. */
                    new_id = ird_value.Name.ToLower();

                    /* Replace spaces by underlines. */
                    new_id = new_id.Replace(' ', '_');

                    /* Remove every other character which is not a digit, a latin character, or an underline. */
                    new_id = System.Text.RegularExpressions.Regex.Replace(new_id, "[^a-zA-Z0-9_]", "");

                    /* Was the name empty or did it contain a lot of unsupported characters? */
                    if (new_id.Length > 0)
                    {
                        // Example: name "Supply Voltage (V)" becomes "supply voltage (v)", then
                        // "supply_voltage_(v)", then "supply_voltage_v", giving
                        // "value__supply_voltage_v".
                        ird_value.Id = String.Format("value__{0}", new_id);
                    }
                    else
                    {
                        // A name such as "%" strips to nothing, so the ID is built from a random
                        // number instead.
                        ird_value.Id = String.Format("value__{0}", m_random.Next());
                    }
                    /* Ensure the ID is unique. */
                    while ((ird_device.Registers.ContainsKey(ird_value.Id) == true) ||
                           (ird_device.Types.ContainsKey(ird_value.Id) == true) ||
                           (IsValueIdUsedByOtherValue(ird_device, ird_value) == true))
                    {
                        // An ID must not clash with any register ID, type ID or other value's ID.
                        // If two values are both named "Temp", the second gets a random ID. Values
                        // still waiting in the loop have an empty ID, which never equals a
                        // generated one.
                        ird_value.Id = String.Format("value__{0}", m_random.Next());
                    }
                }
            }
        }


        /// <summary>
        /// Calculate the number of decimal places of a value represented as string.
        /// </summary>
        /// <param name="str">The value as string</param>
        /// <returns>The number of decimal places</returns>
        int NumberOfDecimalPlaces(string str)
        {
            // Example: "12.375" with '.' as separator gives pos 2, and 6 - 2 - 1 = 3 places; "12"
            // gives 0.
            int pos = str.IndexOf(System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator);
            if (pos == -1)
                return 0;
            return str.Length - pos - 1;
        }

        /// <summary>
        /// Generate the value names of the INTEGER types which have a formula.
        /// </summary>
        /// <param name="ird_device">The IRD content.</param>
        void ApplyFormulas(IrdDevice ird_device)
        {
            IrdDevice.TypeInt int_type;
            IrdDevice.TypeInt.ValueNameInt32 new_ascii_value_int;
            IrdDevice.TypeInt.ValueNameUInt32 new_ascii_value_uint;
            MathExpression exp = new MathExpression();
            // The formula text is parsed with the invariant culture, whatever the machine's
            // culture. The names generated below use the current culture.
            exp.CultureInfo = System.Globalization.CultureInfo.InvariantCulture;
            // "x" is the only variable a formula can use; it takes each integer of the type's
            // range in turn.
            exp.VariableNames = new string[] { "x" };
            Double result;
            int decimal_places;
            string number_format;

            var variables = new Dictionary<string, double>();

            foreach (KeyValuePair<string, IrdDevice.Type> ird_type in ird_device.Types)
            {
                int_type = ird_type.Value as IrdDevice.TypeInt;
                // Types without a formula keep only the names from their <type_int_value>
                // elements. Types with a formula also get one generated name per integer.
                if (int_type != null && string.IsNullOrEmpty(int_type.Formula) == false)
                {
                    MathExpression.INode expression = exp.Parse(int_type.Formula);

                    if (int_type.SignedValue == false)
                    {
                        // The first pass fixes one number of decimal places for the whole type so
                        // that all names have the same form. Example: a byte range 0 to 255 with
                        // formula "x/4" yields 0, 0.25, 0.5 and so on, so 2 places and names
                        // "0.00", "0.25" up to "63.75".
                        decimal_places = 0;

                        /* Determine the maximum count of decimal places to use. */
                        for (uint number = int_type.StartRangeU; number <= int_type.StopRangeU; number++)
                        {
                            variables["x"] = number;
                            result = expression.Calculate(variables);

                            // result.ToString() uses the current culture, which matches the
                            // separator NumberOfDecimalPlaces searches for. A result printed in
                            // exponent form, such as "1E-05", holds no separator and counts as 0
                            // places.
                            decimal_places = Math.Max(decimal_places, NumberOfDecimalPlaces(result.ToString()));

                            /* Only the numbers that get a value name below count; the range's end stops the loop before the counter wraps. */
                            if (number == int_type.StopRangeU || number - int_type.StartRangeU >= 100000)
                            {
                                // Stopping on number == StopRangeU is what ends a range reaching
                                // 0xFFFFFFFF, where number++ would wrap to 0 and the loop
                                // condition would stay true. The pass evaluates at most 100001
                                // numbers, offsets 0 to 100000 from the start.
                                break;
                            }
                        }

                        /* Generate format for number conversion. */
                        number_format = string.Format("f{0}", decimal_places);

                        // Second pass: one single-number value name per integer, with Start and
                        // Stop equal.
                        for (uint number = int_type.StartRangeU; number <= int_type.StopRangeU; number++)
                        {
                            variables["x"] = number;
                            new_ascii_value_uint = new IrdDevice.TypeInt.ValueNameUInt32();
                            new_ascii_value_uint.Start = number;
                            new_ascii_value_uint.Stop = number;
                            result = expression.Calculate(variables);
                            // Example with format "f2": a result of 3 becomes "3.00". The current
                            // culture decides the separator, so it can be a comma on some
                            // machines.
                            new_ascii_value_uint.Name = result.ToString(number_format);
                            // ValueNames may already hold names from <type_int_value> elements.
                            // ParseTypeIntValue treats an ArgumentException from Add as a
                            // duplicate value; here such an exception would reach the general
                            // catch in Read.
                            int_type.ValueNames.Add(new_ascii_value_uint);

                            /* Make sure we're not creating too many value names, and stop at the range's end before the counter wraps. */
                            if (int_type.ValueNames.Count > 100000 || number == int_type.StopRangeU)
                            {
                                // The count includes names added before this loop, so existing
                                // names reduce how many are generated.
                                break;
                            }
                        }
                    }
                    else
                    {
                        decimal_places = 0;

                        /* Determine the maximum count of decimal places to use. */
                        for (int number = int_type.StartRangeS; number <= int_type.StopRangeS; number++)
                        {
                            variables["x"] = number;
                            result = expression.Calculate(variables);

                            decimal_places = Math.Max(decimal_places, NumberOfDecimalPlaces(result.ToString()));

                            /* Only the numbers that get a value name below count; the range's end stops the loop before the counter wraps. */
                            if (number == int_type.StopRangeS || number - int_type.StartRangeS >= 100000)
                            {
                                // Same bounds as the unsigned pass. Stopping on number ==
                                // StopRangeS keeps number++ from overflowing past int.MaxValue.
                                break;
                            }
                        }

                        /* Generate format for number conversion. */
                        number_format = string.Format("f{0}", decimal_places);

                        // Signed counterpart, using ValueNameInt32 to match the type's StartRangeS
                        // and StopRangeS.
                        for (int number = int_type.StartRangeS; number <= int_type.StopRangeS; number++)
                        {
                            variables["x"] = number;
                            new_ascii_value_int = new IrdDevice.TypeInt.ValueNameInt32();
                            new_ascii_value_int.Start = number;
                            new_ascii_value_int.Stop = number;
                            result = expression.Calculate(variables);
                            new_ascii_value_int.Name = result.ToString(number_format);
                            int_type.ValueNames.Add(new_ascii_value_int);

                            /* Make sure we're not creating too many value names, and stop at the range's end before the counter wraps. */
                            if (int_type.ValueNames.Count > 100000 || number == int_type.StopRangeS)
                            {
                                break;
                            }
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Read the IRD file into a new device: open it through CreateXmlReader, hand each node to its
        /// Parse method, stop after the header if m_header_only is set, and close the streams.
        /// </summary>
        /// <param name="filename">The path to the IRD file to load.</param>
        /// <returns>The content of the IRD file.</returns>
        IrdDevice ReadBackend(string filename)
        {
            IrdDevice ird_device = new IrdDevice();
            IrdDevice.TypeInt current_int = null;
            IrdDevice.TypeAscii current_ascii = null;
            IrdDevice.Value current_value = null;

            // Reset for each file because the flag is only set when a DOCTYPE is seen.
            m_dtd_specified = false;
            m_xml_reader = CreateXmlReader(filename);
            try
            {
                // DOCTYPE and comment nodes are handled first and all other non-element nodes are
                // skipped. Header elements have their own cases below; every other element goes to
                // the default branch.
                while (m_xml_reader.Read() == true)
                {
                    if (m_xml_reader.NodeType == XmlNodeType.DocumentType)
                    {
                        ParseDocumentType();
                        continue;
                    }
                    if (m_xml_reader.NodeType == XmlNodeType.Comment)
                    {
                        ParseComment(ird_device);
                        continue;
                    }
                    if (m_xml_reader.NodeType != XmlNodeType.Element)
                    {
                        continue;
                    }

                    switch (m_xml_reader.LocalName)
                    {
                        case "device":
                            ParseDevice();
                            break;
                        case "i2c_addresses":
                            // This is a container with no data. It is listed here so that it does
                            // not end the header.
                            break;
                        case "i2c_address":
                            ird_device.I2cAddresses.Add(ParseI2cAddress());
                            break;
                        case "i2c_address_range":
                            ird_device.I2cAddresses.Add(ParseI2cAddressRange());
                            break;
                        case "manufacturer":
                            // ReadString consumes the element's text and leaves the reader on its
                            // end tag, so the next Read moves past it.
                            ird_device.Manufacturer = m_xml_reader.ReadString();
                            break;
                        case "name":
                            ird_device.Name = m_xml_reader.ReadString();
                            break;
                        case "description":
                            ird_device.Description = m_xml_reader.ReadString();
                            break;
                        case "device_type":
                            ird_device.DeviceType = m_xml_reader.ReadString();
                            break;
                        case "sub_addr":
                            ParseSubAddr(ird_device);
                            break;
                        case "auto_inc":
                            ParseSubAddrAutoInc(ird_device);
                            break;
                        case "bus_type":
                            ParseBusType(ird_device);
                            break;
                        case "busy_signal":
                            ParseBusySignal(ird_device);
                            break;
                        case "udid":
                            ParseUdid(ird_device);
                            break;
                        case "type_int_value":
                            // Child elements use the definition most recently started. These four
                            // cases are handled here so that they do not clear that link.
                            ParseTypeIntValue(current_int);
                            break;
                        case "type_ascii_range":
                            ParseTypeAsciiRange(current_ascii);
                            break;
                        case "source":
                            ParseValueSource(current_value);
                            break;
                        case "type":
                            ParseValueType(current_value);
                            break;
                        default:
                            /* The header ends where the registers, types and values begin. */
                            if (m_header_only == true)
                            {
                                // Any element not named in the cases above ends the header,
                                // including a section container. Returning inside try still runs
                                // finally, which closes the streams.
                                return ird_device;
                            }
                            // Cleared so that children attach only to the definition now being
                            // parsed; ParseDefinition sets the one that matches.
                            current_int = null;
                            current_ascii = null;
                            current_value = null;
                            ParseDefinition(ird_device, ref current_int, ref current_ascii, ref current_value);
                            break;
                    }
                }
                return ird_device;
            }
            catch (XmlException e)
            {
                // These exceptions carry their own line. FormatException and OverflowException
                // from number conversion use the reader's current line instead.
                throw this.CreateStandardExceptionWithLine(e.Message, e.LineNumber);
            }
            catch (XmlSchemaException e)
            {
                throw this.CreateStandardExceptionWithLine(e.Message, e.LineNumber);
            }
            catch (FormatException e)
            {
                /* A number attribute which Str2UInt32 or Str2Int32 cannot convert. */
                throw this.CreateStandardExceptionWithLine(e.Message);
            }
            catch (OverflowException e)
            {
                throw this.CreateStandardExceptionWithLine(e.Message);
            }
            finally
            {
                // Closing the reader alone leaves an encrypted file open. m_raw_fs is closed and
                // cleared so that the next file starts without it.
                m_xml_reader.Close();
                if (m_raw_fs != null)
                {
                    m_raw_fs.Close();
                    m_raw_fs = null;
                }
            }
        }


        /// <summary>
        /// Parse a 'register', 'type_int', 'type_ascii', 'type_string', 'type_array' or 'value' element.
        /// </summary>
        void ParseDefinition(IrdDevice ird_device, ref IrdDevice.TypeInt current_int, ref IrdDevice.TypeAscii current_ascii, ref IrdDevice.Value current_value)
        {
            IrdDevice.Register reg;
            IrdDevice.Type type = null;

            switch (m_xml_reader.LocalName)
            {
                case "register":
                    reg = ParseRegister();
                    // Registers and types are checked for duplicates only within their own
                    // dictionaries. Values are added without any ID check here.
                    if (ird_device.Registers.ContainsKey(reg.Id) == true)
                    {
                        throw CreateStandardExceptionWithLine(string.Format("The ID \"{0}\" is used more than once.", reg.Id));
                    }
                    ird_device.Registers.Add(reg.Id, reg);
                    return;
                case "type_int":
                    current_int = ParseTypeInt();
                    // current_int is passed by ref so that the caller's following <type_int_value>
                    // elements attach to this type.
                    type = current_int;
                    break;
                case "type_ascii":
                    current_ascii = ParseTypeAscii();
                    type = current_ascii;
                    break;
                case "type_string":
                    type = ParseTypeString();
                    break;
                case "type_array":
                    type = ParseTypeArray();
                    break;
                case "value":
                    current_value = ParseValue();
                    ird_device.Values.Add(current_value);
                    return;
                default:
                    return;
            }
            // type is non-null here because the default branch returns before this point.
            if (ird_device.Types.ContainsKey(type.Id) == true)
            {
                throw CreateStandardExceptionWithLine(string.Format("The ID \"{0}\" is used more than once.", type.Id));
            }
            ird_device.Types.Add(type.Id, type);
        }


        /// <summary>
        /// Tell whether an XML document uses a DTD (it has a DOCTYPE) or an XML schema.
        /// The stream is left open.
        /// </summary>
        /// <param name="stream">The XML document, at its start.</param>
        /// <returns>True if the document has a DOCTYPE.</returns>
        bool UsesDtd(Stream stream)
        {
            // DTD parsing must be enabled, or the reader would throw on a DOCTYPE instead of
            // reporting a DocumentType node. The null resolver keeps the probe from loading the
            // DTD or anything it references.
            XmlReaderSettings settings = new XmlReaderSettings();
            settings.DtdProcessing = DtdProcessing.Parse;
            settings.XmlResolver = null;
            // The caller owns the stream and closes it; disposing this reader must leave it open.
            settings.CloseInput = false;

            using (XmlReader reader = XmlReader.Create(stream, settings))
            {
                while (reader.Read() == true)
                {
                    if (reader.NodeType == XmlNodeType.DocumentType)
                    {
                        return true;
                    }
                    // A DOCTYPE can only precede the root element, so the first element settles
                    // the answer without reading the rest.
                    if (reader.NodeType == XmlNodeType.Element)
                    {
                        return false;
                    }
                }
            }
            return false;
        }


        /// <summary>
        /// Create an XML reader object for the specifed filename depending on whether the file is encrypted or not.
        /// The reader object has to be closed by the client.
        /// </summary>
        /// <param name="filename">The path to the file for which to create an XML reader.</param>
        /// <returns>The reader component.</returns>
        /// <exception cref="ExceptionIrdReader">If anything goes wrong.</exception>
        XmlReader CreateXmlReader(string filename)
        {
            FileStream raw_fs;

            /* Possible file formats:
             * 1) A file which starts with "IRD_V<version>". This is an encrypted and compressed file which uses either a DTD or an XSD.
             * 2) Otherwise, this is the unencrypted file format which uses either a DTD or an XSD.
             */

            byte[] expected_header = { (byte)'I', (byte)'R', (byte)'D', (byte)'_', (byte)'V', (byte)'2' };
            byte[] actual_header = new byte[expected_header.Length];

            raw_fs = new FileStream(filename, FileMode.Open, FileAccess.Read);
            raw_fs.Read(actual_header, 0, actual_header.Length); // Read the file header.

            /* Is this an encrypted file? */
            int i = 0;
            // Only the first three bytes are compared, so any file starting with "IRD" takes the
            // encrypted path whatever follows. A file shorter than three bytes leaves zeros in
            // actual_header, fails at index 0 and is read as plain XML. The count returned by Read
            // above is not checked.
            do
            {
                if (actual_header[i] != expected_header[i])
                {
                    break;
                }
                i++;
            } while (i < 3);

            /* Is the "IRD" prefix not in the file? */
            if (i < 3)
            {
                // Rewind over the header bytes just read so the probe sees the document from its
                // first byte.
                raw_fs.Seek(0, SeekOrigin.Begin);

                /* Any unencrypted file can use either DTD or Xml Schema. Determine which format to use. */
                bool use_dtd = UsesDtd(raw_fs);
                // UsesDtd leaves raw_fs open. It is closed here because the reader below opens the
                // file again by name.
                raw_fs.Close();
                m_raw_fs = null;
                if (use_dtd == true)
                {
                    // XmlReader.Create with a path opens and closes the file itself, so m_raw_fs
                    // stays null on this path.
                    return XmlReader.Create(filename, m_xml_reader_settings_dtd);
                }
                else
                {
                    return XmlReader.Create(filename, m_xml_reader_settings_xsd);
                }
            }
            else
            {
                /* The last header byte holds the version of the encrypted format. */
                byte encryption_type = expected_header[5];
                // The byte after "IRD_V" is compared numerically with the byte of '2'. A file
                // starting "IRD_V1" is rejected as old, while "IRD_V2" or a higher byte such as
                // "IRD_V3" is read with the same key and layers.
                byte xml_type = actual_header[5];

                // Do not support the old encryption type.
                if (xml_type < encryption_type)
                {
                    // Closed before throwing because nothing else holds this stream.
                    raw_fs.Close();
                    throw this.CreateStandardException("This IRD file uses an old format, which is no longer supported.");
                }

                // This is the same object as m_crypt_algorithm. The key must be set through
                // CryptKey before an encrypted file is read.
                TripleDES decryption_algorithm = m_crypt_algorithm;

                /* Is there no decryption algorithm specified? */
                if (decryption_algorithm == null)
                {
                    raw_fs.Close();
                    throw this.CreateStandardException("This IRD file is encrypted. Please specify a decryption key.");
                }

                /* The content is read through GZipStream -> CryptoStream -> FileStream. */

                /* Check if the file uses a DTD or an XSD. This has to be done separately since we can't decode twice from the same stream. */
                GZipStream decrypted_zip_fs = new GZipStream(new CryptoStream(raw_fs, decryption_algorithm.CreateDecryptor(), CryptoStreamMode.Read), CompressionMode.Decompress);
                bool use_dtd = UsesDtd(decrypted_zip_fs);
                raw_fs.Close();

                raw_fs = new FileStream(filename, FileMode.Open, FileAccess.Read);
                // The ciphertext starts right after the six-byte header. Any other start would
                // feed misaligned blocks to the decryptor.
                raw_fs.Seek(expected_header.Length, SeekOrigin.Begin);

                /* Create a new decrypted and decompressed stream for actual reading. */
                GZipStream inflate_zip_fs = new GZipStream(new CryptoStream(raw_fs, m_crypt_algorithm.CreateDecryptor(), CryptoStreamMode.Read), CompressionMode.Decompress);
                // An XmlReader created over a stream with these settings does not close that
                // stream, since CloseInput is false by default. The file is therefore kept here
                // and closed in the finally block of ReadBackend.
                m_raw_fs = raw_fs;
                if (use_dtd == true)
                {
                    return XmlReader.Create(inflate_zip_fs, m_xml_reader_settings_dtd);
                }
                else
                {
                    return XmlReader.Create(inflate_zip_fs, m_xml_reader_settings_xsd);
                }
            }
        }
    }
}
