using System;

namespace brabevex.I2cApi.DotNet
{
	/// @brief Parser for I2C trace data
	/// 
	/// This parser provides register level data by converting the serial
	/// bus traffic using the IRD description. The register level data is
	/// stored as IrdTraceRegisterData. The list of IrdTraceRegisterData is a
	/// IrdTraceRegisterDataContainer. There could be several register
	/// transfers with a I2C transfer.
	/// 
	/// The following data is included in the IrdTraceRegisterData:
	/// 
	///   * Technical I2C address destails like address, Rx/Tx direction, and Hi/Lo nibble
	///   * Technical I2C transfer errors like FrameError, AB_Byte, AB_Bit, and ClockStretchingTimeout
	///   * High level I2C transfer errors, i.e. the I2C address or the sub address was not acknowledged
	///   * Register type details (see IrdDevice.Register)
	///   * The sub address of the accessed register (if applicable)
	///   * Accessed address
	///   * Data written or read from the register
	internal sealed class IrdTraceRegisterParserSmb
	{
		/// <summary>
		/// Lookup table for the byte-wise CRC8 used by CalculateCrc8. It has 256 entries, one for
		/// every value of crc XOR data, so the index is always in range.
		/// </summary>
		private static readonly Byte[] CRC_TABLE = {
			0, 7, 14, 9, 28, 27, 18, 21, 56, 63, 54, 49, 36, 35, 42, 45,
			112, 119, 126, 121, 108, 107, 98, 101, 72, 79, 70, 65, 84, 83, 90, 93,
			224, 231, 238, 233, 252, 251, 242, 245, 216, 223, 214, 209, 196, 195, 202, 205,
			144, 151, 158, 153, 140, 139, 130, 133, 168, 175, 166, 161, 180, 179, 186, 189,
			199, 192, 201, 206, 219, 220, 213, 210, 255, 248, 241, 246, 227, 228, 237, 234,
			183, 176, 185, 190, 171, 172, 165, 162, 143, 136, 129, 134, 147, 148, 157, 154,
			39, 32, 41, 46, 59, 60, 53, 50, 31, 24, 17, 22, 3, 4, 13, 10,
			87, 80, 89, 94, 75, 76, 69, 66, 111, 104, 97, 102, 115, 116, 125, 122,
			137, 142, 135, 128, 149, 146, 155, 156, 177, 182, 191, 184, 173, 170, 163, 164,
			249, 254, 247, 240, 229, 226, 235, 236, 193, 198, 207, 200, 221, 218, 211, 212,
			105, 110, 103, 96, 117, 114, 123, 124, 81, 86, 95, 88, 77, 74, 67, 68,
			25, 30, 23, 16, 5, 2, 11, 12, 33, 38, 47, 40, 61, 58, 51, 52,
			78, 73, 64, 71, 82, 85, 92, 91, 118, 113, 120, 127, 106, 109, 100, 99,
			62, 57, 48, 55, 34, 37, 44, 43, 6, 1, 8, 15, 26, 29, 20, 19,
			174, 169, 160, 167, 178, 181, 188, 187, 150, 145, 152, 159, 138, 141, 132, 131,
			222, 217, 208, 215, 194, 197, 204, 203, 230, 225, 232, 239, 250, 253, 244, 243 };

		/// <summary>
		/// This list is shared. This class reads it only inside Parse, between MutexEnter and
		/// MutexExit.
		/// </summary>
		private readonly ParsedTracerMessageList m_msgs;
		private readonly IrdMap m_ird_map;

		public IrdTraceRegisterParserSmb(ParsedTracerMessageList msgs, IrdMap ird_map, HardwareInfo hwinfo)
		{
			// Comparing against this constant is the same as testing SoftwareLicenses.Ird for
			// true.
			Boolean SOFTWARELICENSE_IRD = true;		// temporary fix TFS167021
			m_msgs = msgs;

			// Without the IRD license flag, a freshly constructed IrdMap replaces the one passed
			// in, so the devices described in ird_map are not used for parsing.
			if (hwinfo.SoftwareLicenses.Ird == SOFTWARELICENSE_IRD) {	// TFS167021
				m_ird_map = ird_map;
			} else {
				m_ird_map = new IrdMap();
			}
		}

		/// @brief Store SMBus transfer data in IrdTraceRegisterDataContainer
		/// 
		/// This functions combine parts of a SMBus transfer to ParsedTraceData
		/// messages. The SMBus transfer can consist of two ParsedTraceData messages,
		/// i.e. a separate Tx and Rx message. The function calls ParseBackend()
		/// to parse the content of the SMBus transfer. On success, the parsed
		/// SMBus transfer
		/// is stored in an IrdTraceRegisterDataContainer to combined_msg_index.
		/// In case of an error, an IrdTraceRegisterError exception is thrown.
		/// 
		/// @param[in] combined_msg_index  reference to the combined message
		/// 
		/// @return IrdTraceRegisterDataContainer
		public IrdTraceRegisterDataContainer Parse(int combined_msg_index)
		{
			// Declared outside the try so that the catch can attach an error to the same container
			// the caller receives.
			IrdTraceRegisterDataContainer result = null;

			// The lock covers both fetching the combined message and the whole parse, because the
			// parsed messages come from the shared list. MutexExit in finally releases it on every
			// path, including exceptions other than IrdTraceRegisterError, which are not caught
			// here and reach the caller.
			m_msgs.MutexEnter();
			try {
				result = new IrdTraceRegisterDataContainer();
				result.CombinedMsgIndex = combined_msg_index;

				// The array holds the messages of one transfer. IsValidSmbTransfer rejects more
				// than two.
				ParsedTraceDataBase[] msgs = m_msgs.GetCompleteMessage(combined_msg_index);
				result.ParsedMsgs = msgs;
				ParseBackend(combined_msg_index, result);

				//success
				return result;
			} catch (IrdTraceRegisterError e) {
				// A parse failure is stored as an entry instead of being rethrown. ParseBackend
				// adds its register record only after every check passes, so on this path it has
				// added nothing and the error is the record for this transfer.
				if (result != null)
					result.ParsedRegisters.Add(e);
			} finally {
				m_msgs.MutexExit();
			}

			// Reached only after a caught IrdTraceRegisterError. The caller gets the container
			// with the error entry rather than an exception.
			return result;
		}

		/// @brief An internal function to calculate a CRC8 value 
		/// 
		/// This function calculates the CRC8 per SMBus specifications
		/// Polynomial used is: X8 + X2 + X1 + 1
		/// 
		/// @param[in]     data    the new byte
		/// @param[in,out] crc     new CRC value updated according to data
		/// 
		/// @return void
		private static void CalculateCrc8(Byte data, ref Byte crc)
		{
			/* Using lookup table based implementation */
			crc = CRC_TABLE[crc ^ data];
		}

		/// @brief An internal function to verify the PEC byte of an combined SMBus transfer 
		///
		/// This function calculates the CRC8 value of all data received
		/// from address byte to PEC byte. The sent address is calculated
		/// from the received one, but appending the received Rx/Tx bit.
		/// The received PEC byte is compared to the calculated one and
		/// the result is returned as a boolean.
		/// 
		/// @param[in]     tx_msg   a pointer to the Tx part of the SMBus transfer
		/// @param[in]     rx_msg   a pointer to the Rx part of the SMBus transfer
		/// 
		/// @return bool
		[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
		internal static Boolean IsPecOk(ParsedTraceData tx_msg, ParsedTraceData rx_msg)
		{
			// The checksum starts from 0 and must be fed every byte in bus order, address bytes
			// included. Reordering or skipping a byte changes the result.
			Byte crc = 0;
			Byte address;

			/* first tx part */
			address = (Byte)(tx_msg.Address.Address << 1);
			// The write address byte is the address shifted left with bit 0 clear. For address
			// 0x50 that is 0xA0. The cast to Byte drops anything shifted past bit 7.
			CalculateCrc8(address, ref crc);

			// Every Tx byte is fed in, because in a combined transfer only the Rx part ends in a
			// PEC.
			for (Int32 byteIdx = 0; byteIdx < tx_msg.Data.Length; byteIdx++) {
				CalculateCrc8(tx_msg.Data[byteIdx], ref crc);
			}
			address = (Byte)((rx_msg.Address.Address << 1) | 1);
			// After the Tx data comes the repeated-start address byte in read form, with bit 0 set
			// (0xA1 for address 0x50). It sits between the Tx data and the Rx data in the
			// checksum.
			CalculateCrc8(address, ref crc);

			/* second rx part without last PEC value */
			for (Int32 byteIdx = 0; byteIdx < rx_msg.Data.Length - 1; byteIdx++) {
				CalculateCrc8(rx_msg.Data[byteIdx], ref crc);
			}
			// The final Rx byte is the received PEC and is only compared, never fed in. Callers
			// reach this only when rx_msg holds a byte beyond its payload, so there are at least
			// two Rx bytes here.
			return (crc == rx_msg.Data[rx_msg.Data.Length - 1]);
		}

		/// @brief An internal function to verify the PEC byte of an SMBus transfer 
		///
		/// This function calculates the CRC8 value of all data received
		/// from address byte to PEC byte. The received PEC byte is
		/// compared to the calculated one and the result is returned as
		/// a boolean, i.e. true when pec value is ok.
		/// 
		/// @param[in]     msg      a pointer to the SMBus transfer message
		/// 
		/// @return bool
		[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
		internal static Boolean IsPecOk(ParsedTraceData msg)
		{
			// Same scheme as the combined check, but with a single address byte whose bit 0
			// follows the message direction: 0xA0 for a Tx message to 0x50, 0xA1 otherwise.
			Byte crc = 0;
			Byte address;

			if (msg.Direction == ParsedTraceData.DataDirection.DIRECTION_TX)
				address = (Byte)(msg.Address.Address << 1);
			else
				address = (Byte)((msg.Address.Address << 1) | 1);
			CalculateCrc8(address, ref crc);

			// Feeds every byte except the last. The bound Length - 2 is inclusive. For Data [reg,
			// lo, hi, pec], indices 0 to 2 are fed and index 3 is compared.
			for (Int32 byteIdx = 0; byteIdx <= msg.Data.Length - 2; byteIdx++) {
				CalculateCrc8(msg.Data[byteIdx], ref crc);
			}
			// Callers get here only when Data is longer than the payload they expect, so a last
			// byte always exists to compare.
			return (crc == msg.Data[msg.Data.Length - 1]);
		}

		/// @brief An internal function to verify the overall integrity  SMBus transfer 
		///
		/// This function verifies the overall integrity of an SMBus transfer,
		/// i.e. that there are pairs of @ref ParsedTraceData which have the
		/// same address, and start and stop conditions. On an error, an
		/// exception is thrown.
		/// 
		/// @param[in]     msgs     a pointer to the list of combined messages
		/// 
		/// @return void
		private void IsValidSmbTransfer(ParsedTraceDataBase[] msgs)
		{
			ParsedTraceData tx_msg;
			ParsedTraceData rx_msg;
			// More than two messages cannot be matched to one address, so the error carries an
			// empty I2cAddress and I2C_ADDRESS_MISSING.
			Int32 num_msgs = msgs.Length;

			/* there can be 1 or 2 message to form a SMBus transfer */
			if (num_msgs > 2) {
				/* No valid combines trace data found */
				throw new IrdTraceRegisterError(
					IrdTraceRegisterError.Error.ERROR_SMB_INVALID,
					new I2cAddress(),
					ParsedTraceData.I2cAddressComplete.I2C_ADDRESS_MISSING);
			}

			// With a single message this is the only message, whatever its direction. The name
			// tx_msg is used in both branches.
			tx_msg = msgs[0] as ParsedTraceData;
			// The checks run in a fixed order: address completion, then acknowledgement status,
			// then start/stop and direction. The error reported is the first one that fails.
			if (num_msgs == 1) {
				/* check address completion */
				if (tx_msg.AddressComplete !=
				    ParsedTraceData.I2cAddressComplete.I2C_ADDRESS_COMPLETE)
					throw new IrdTraceRegisterError(
						IrdTraceRegisterError.Error.ERROR_I2C_ADDRESS, tx_msg.Address,
						tx_msg.AddressComplete);

				/* check address status */
				if (tx_msg.AddressStatus !=
				    ParsedTraceData.I2cAddressStatus.I2C_ADDRESS_OK)
					throw new IrdTraceRegisterError(
						IrdTraceRegisterError.Error.ERROR_I2C_ADDRESS, tx_msg.Address,
						tx_msg.AddressComplete);

				/* start and stop condition must be present of complete single message */
				if (tx_msg.StartCond && tx_msg.StopCond) {
					/* direction must be known for single messages */
					if (tx_msg.Direction == ParsedTraceData.DataDirection.DIRECTION_UNKNOWN)
						throw new IrdTraceRegisterError(
							IrdTraceRegisterError.Error.ERROR_DATA_INCOMPLETE,
							tx_msg.Address, tx_msg.AddressComplete);
				} else {
					// A single message lacking its start or its stop condition is reported as
					// incomplete data.
					throw new IrdTraceRegisterError(
						IrdTraceRegisterError.Error.ERROR_DATA_INCOMPLETE,
						tx_msg.Address, tx_msg.AddressComplete);
				}
			} else {
				// Two messages form a combined transfer. The first must open with a start and end
				// without a stop, because a repeated start follows. The second must have both a
				// start and a stop.
				rx_msg = msgs[1] as ParsedTraceData;

				/* check address completion */
				if (tx_msg.AddressComplete != ParsedTraceData.I2cAddressComplete.I2C_ADDRESS_COMPLETE)
					throw new IrdTraceRegisterError(
						IrdTraceRegisterError.Error.ERROR_I2C_ADDRESS, tx_msg.Address,
						tx_msg.AddressComplete);
				// Completion of both messages is checked before either acknowledgement status. An
				// incomplete Rx address is therefore reported even when the Tx address was not
				// acknowledged.
				if (rx_msg.AddressComplete != ParsedTraceData.I2cAddressComplete.I2C_ADDRESS_COMPLETE)
					throw new IrdTraceRegisterError(
						IrdTraceRegisterError.Error.ERROR_I2C_ADDRESS, rx_msg.Address,
						rx_msg.AddressComplete);

				/* check address status */
				if (tx_msg.AddressStatus != ParsedTraceData.I2cAddressStatus.I2C_ADDRESS_OK)
					throw new IrdTraceRegisterError(
						IrdTraceRegisterError.Error.ERROR_I2C_ADDRESS, tx_msg.Address,
						tx_msg.AddressComplete);
				if (rx_msg.AddressStatus != ParsedTraceData.I2cAddressStatus.I2C_ADDRESS_OK)
					throw new IrdTraceRegisterError(
						IrdTraceRegisterError.Error.ERROR_I2C_ADDRESS, rx_msg.Address,
						rx_msg.AddressComplete);

				/* address must be the same */
				if (!(tx_msg.Address == rx_msg.Address))
					throw new IrdTraceRegisterError(
						IrdTraceRegisterError.Error.ERROR_SMB_INVALID,
						new I2cAddress(),
						ParsedTraceData.I2cAddressComplete.I2C_ADDRESS_MISSING);

				/* start and stop condition must be present of complete second message, start of first, and no stop in first message */
				if (tx_msg.StartCond && tx_msg.StopCond != true) {
					// In the combined form the first message must be Tx and the second Rx. Two
					// writes, or a read followed by anything, are reported as incomplete.
					if (rx_msg.StartCond && rx_msg.StopCond) {
						/* direction must be known for combined messages */
						if (tx_msg.Direction != ParsedTraceData.DataDirection.DIRECTION_TX)
							throw new IrdTraceRegisterError(
								IrdTraceRegisterError.Error.ERROR_DATA_INCOMPLETE,
								tx_msg.Address, tx_msg.AddressComplete);
						// The addresses were already found equal, so the Tx address also
						// identifies the Rx part in this error.
						if (rx_msg.Direction != ParsedTraceData.DataDirection.DIRECTION_RX)
							throw new IrdTraceRegisterError(
								IrdTraceRegisterError.Error.ERROR_DATA_INCOMPLETE,
								tx_msg.Address, tx_msg.AddressComplete);
					} else {
						throw new IrdTraceRegisterError(
							IrdTraceRegisterError.Error.ERROR_DATA_INCOMPLETE,
							tx_msg.Address, tx_msg.AddressComplete);
					}
				} else {
					// A stop after the first message, or a missing start on it, means the two
					// messages are not one transfer.
					throw new IrdTraceRegisterError(
						IrdTraceRegisterError.Error.ERROR_DATA_INCOMPLETE,
						tx_msg.Address, tx_msg.AddressComplete);
				}
			}
		}

		/// @brief An internal function to parse the sub address of an SMBus transfer 
		///
		/// This function returns the sub address as Uint32. The length
		/// of the data must be long enough to contain the sub address.
		/// Otherwise, an exception is thrown.
		/// 
		/// @param[in]     msg      a pointer to the SMBus transfer message
		/// 
		/// @return Uint32
		private UInt32 ParseRegister(ParsedTraceData msg)
		{
			// The first data byte after the address byte is taken as the sub address. An empty
			// message cannot supply one.
			if (msg.Data.Length < 1)
				throw new IrdTraceRegisterError(
					IrdTraceRegisterError.Error.ERROR_SUB_ADDR_INCOMPLETE,
					msg.Address, msg.AddressComplete);
			// The sub address must also have been acknowledged. A NACKed first byte is reported
			// separately from a missing one.
			if (msg.NumberOfAckDataBytes < 1)
				throw new IrdTraceRegisterError(
					IrdTraceRegisterError.Error.ERROR_SUB_ADDR_NACK, msg.Address,
					msg.AddressComplete);

			// Widened from a byte, so the result is always in the range 0 to 255.
			return msg.Data[0];
		}

		/// @brief An internal function to parse an SMBus quick command access
		///
		/// This function doesn't add any additional data to the parsed
		/// Ird data element. They are filled in outside of this function.
		/// 
		/// @param[in]     msg      a pointer to the SMBus transfer message
		/// @param[in,out] result   IrdTraceRegisterData
		/// 
		/// @return void
		private void ParseQuickCmd(ParsedTraceData msg, IrdTraceRegisterData result)
		{
			// A quick command carries no data bytes. Its only content is the address and the
			// read/write bit, which ParseBackend records as the direction.
			if (msg.Data.Length > 0)	//only address expected
				throw new IrdTraceRegisterError(
					IrdTraceRegisterError.Error.ERROR_SMB_INVALID, msg.Address,
					msg.AddressComplete);
		}

		/// @brief An internal function to parse an SMBus register access with empty data field, i.e. read or write of size 0
		///
		/// This function assumes just an address, and pointer, i.e. a minimum
		/// of two data bytes. Additionally, the PEC is evaluated if present.
		///
		/// @param[in]     msg      a pointer to the SMBus transfer message
		/// @param[in,out] result   IrdTraceRegisterData
		/// 
		/// @return void
		private void ParseEmpty(ParsedTraceData msg, IrdTraceRegisterData result)
		{
			// The message must hold at least the register byte. A second byte is taken as PEC, and
			// anything longer is invalid, so the valid lengths are 1 and 2.
			if (msg.Data.Length < 1)	//only address expected
				throw new IrdTraceRegisterError(
					IrdTraceRegisterError.Error.ERROR_DATA_INCOMPLETE, msg.Address,
					msg.AddressComplete);

			// DataOk is only ever cleared in this class, never set. A missing acknowledge never
			// throws; it only marks the record.
			if (msg.Data.Length > 2)	//address and optional pec expected
				throw new IrdTraceRegisterError(
					IrdTraceRegisterError.Error.ERROR_SMB_INVALID, msg.Address,
					msg.AddressComplete);

			/* check if ACK is valid */
			if (msg.NumberOfAckDataBytes < 1)
				result.DataOk = false;

			/* check if ACK for PEC fits */
			if (msg.Data.Length == 1) {
				// The PEC state follows the length and the acknowledge count. The exact payload
				// length means no PEC. One extra byte that was not acknowledged gives PEC_NACK.
				// Only an acknowledged extra byte is checked against the CRC.
				result.SmBusPec = IrdTraceRegisterData.Pec.PEC_NA;	/* No PEC data transferred */
			} else if (msg.NumberOfAckDataBytes < 2) {
				result.SmBusPec = IrdTraceRegisterData.Pec.PEC_NACK;	/* PEC data nonacknowledged */
			} else {
				if (IsPecOk(msg))
					result.SmBusPec = IrdTraceRegisterData.Pec.PEC_OK;	/* All data ok */
				else
					result.SmBusPec = IrdTraceRegisterData.Pec.PEC_CHECKSUM_ERROR;	/* PEC data corrupted */
			}
		}

		/// @brief An internal function to parse an SMBus register access Send Byte
		///
		/// This function is based on ParseWriteByte, but where no register
		/// data is affected, (i.e. no sub register). See ParseWriteByte.
		///
		/// @param[in]     msg      a pointer to the SMBus transfer message
		/// @param[in,out] result   IrdTraceRegisterData
		/// 
		/// @return void
		private void ParseSendByte(ParsedTraceData msg, IrdTraceRegisterData result)
		{
			// For Send Byte, Data[0] is the byte sent, not a sub address. The valid lengths are 1
			// (the byte) and 2 (the byte and a PEC).
			if (msg.Data.Length < 1)	//only address expected
				throw new IrdTraceRegisterError(
					IrdTraceRegisterError.Error.ERROR_DATA_INCOMPLETE, msg.Address,
					msg.AddressComplete);

			if (msg.Data.Length > 2)	//address and optional pec expected
				throw new IrdTraceRegisterError(
					IrdTraceRegisterError.Error.ERROR_SMB_INVALID, msg.Address,
					msg.AddressComplete);

			/* store data in local buffer */
			result.Data = new Byte[1];
			// Example: Data [0x12] stores 0x12 with PEC_NA. Data [0x12, pec] with both bytes
			// acknowledged has its PEC checked over the write address byte and 0x12.
			result.Data[0] = msg.Data[0];

			/* check if ACK is valid */
			if (msg.NumberOfAckDataBytes < 1)
				result.DataOk = false;

			/* check if ACK for PEC fits */
			if (msg.Data.Length == 1) {
				result.SmBusPec = IrdTraceRegisterData.Pec.PEC_NA;	/* No PEC data transferred */
			} else if (msg.NumberOfAckDataBytes < 2) {
				result.SmBusPec = IrdTraceRegisterData.Pec.PEC_NACK;	/* PEC data nonacknowledged */
			} else {
				if (IsPecOk(msg))
					result.SmBusPec = IrdTraceRegisterData.Pec.PEC_OK;	/* All data ok */
				else
					result.SmBusPec = IrdTraceRegisterData.Pec.PEC_CHECKSUM_ERROR;	/* PEC data corrupted */
			}
		}

		/// @brief An internal function to parse an SMBus register access Receive Byte
		///
		/// This function is the same as the function ParseReadByte. There
		/// is no suport for 8bit addressing without the sub address.
		/// 
		/// @param[in]     msg      a pointer to the SMBus transfer message
		/// @param[in,out] result   IrdTraceRegisterData
		/// 
		/// @return void
		private void ParseReceiveByte(ParsedTraceData msg, IrdTraceRegisterData result)
		{
			// Receive Byte uses the single-message PEC check, so the address byte is built in read
			// form from the message direction.
			if (msg.Data.Length < 1)	//only address expected
				throw new IrdTraceRegisterError(
					IrdTraceRegisterError.Error.ERROR_DATA_INCOMPLETE, msg.Address,
					msg.AddressComplete);

			if (msg.Data.Length > 2)	//address and optional pec expected
				throw new IrdTraceRegisterError(
					IrdTraceRegisterError.Error.ERROR_SMB_INVALID, msg.Address,
					msg.AddressComplete);

			/* store data in local buffer */
			result.Data = new Byte[1];
			result.Data[0] = msg.Data[0];

			/* check if ACK is valid */
			if (msg.NumberOfAckDataBytes < 1)
				result.DataOk = false;

			/* check if ACK for PEC fits */
			if (msg.Data.Length == 1) {
				result.SmBusPec = IrdTraceRegisterData.Pec.PEC_NA;	/* No PEC data transferred */
			} else if (msg.NumberOfAckDataBytes < 2) {
				result.SmBusPec = IrdTraceRegisterData.Pec.PEC_NACK;	/* PEC data nonacknowledged */
			} else {
				if (IsPecOk(msg))
					result.SmBusPec = IrdTraceRegisterData.Pec.PEC_OK;	/* All data ok */
				else
					result.SmBusPec = IrdTraceRegisterData.Pec.PEC_CHECKSUM_ERROR;	/* PEC data corrupted */
			}
		}

		/// @brief An internal function to parse an SMBus register write Byte    
		///
		/// This function assumes a single byte message (excluding the sub
		/// address, address byte, and optional PEC). Thus, the lenght of the
		/// data must be 2 (address and sub address) or 3 (addditionally a PEC).
		/// All other lengths are invalid. On success, the data byte is
		/// stored in the ParsedTraceData's data field.
		/// 
		/// @param[in]     msg      a pointer to the SMBus transfer message
		/// @param[in,out] result   IrdTraceRegisterData
		/// 
		/// @return void
		private void ParseWriteByte(ParsedTraceData msg, IrdTraceRegisterData result)
		{
			// Data[0] is the sub address and Data[1] the value. The valid lengths are 2 and 3, the
			// third byte being the PEC.
			if (msg.Data.Length < 2)	//address and sub address expected
				throw new IrdTraceRegisterError(
					IrdTraceRegisterError.Error.ERROR_DATA_INCOMPLETE, msg.Address,
					msg.AddressComplete);

			if (msg.Data.Length > 3)	//address, sub address and optional pec expected
				throw new IrdTraceRegisterError(
					IrdTraceRegisterError.Error.ERROR_SMB_INVALID, msg.Address,
					msg.AddressComplete);

			/* store data in local buffer */
			result.Data = new Byte[1];
			result.Data[0] = msg.Data[1];

			/* check if ACK is valid */
			if (msg.NumberOfAckDataBytes < 2)
				result.DataOk = false;

			/* check if ACK for PEC fits */
			if (msg.Data.Length == 2) {
				// For [reg, val] the PEC is not applicable. For [reg, val, pec] it is checked only
				// if all three bytes were acknowledged.
				result.SmBusPec = IrdTraceRegisterData.Pec.PEC_NA;	/* No PEC data transferred */
			} else if (msg.NumberOfAckDataBytes < 3) {
				result.SmBusPec = IrdTraceRegisterData.Pec.PEC_NACK;	/* PEC data nonacknowledged */
			} else {
				if (IsPecOk(msg))
					result.SmBusPec = IrdTraceRegisterData.Pec.PEC_OK;	/* All data ok */
				else
					result.SmBusPec = IrdTraceRegisterData.Pec.PEC_CHECKSUM_ERROR;	/* PEC data corrupted */
			}
		}

		/// @brief An internal function to parse an SMBus register read Byte
		///
		/// This function expects a combined message, where the first
		/// message is a write sub address, and the second message
		/// is a read data message. The addresses must be the same for
		/// both messages. The second message's lenght must be 1
		/// (excluding the address byte and optional PEC). Thus, the
		/// lenght of the second message's data must be 2 (address and
		/// data byte) or 3 (addditionally a PEC). All other lengths
		/// are invalid. On success, the data byte is stored in the
		/// ParsedTraceData's data field.
		/// 
		/// @param[in]     tx_msg   a pointer to the Tx part of the SMBus transfer
		/// @param[in]     rx_msg   a pointer to the Rx part of the SMBus transfer
		/// @param[in,out] result   IrdTraceRegisterData
		/// 
		/// @return void
		private void ParseReadByte(ParsedTraceData tx_msg, ParsedTraceData rx_msg, IrdTraceRegisterData result)
		{
			/* tx part must contain only the sub address */
			if (tx_msg.Data.Length > 1)
				throw new IrdTraceRegisterError(
					IrdTraceRegisterError.Error.ERROR_SMB_INVALID, tx_msg.Address,
					tx_msg.AddressComplete);

			// Together with the check above and ParseRegister, this leaves the Tx part as exactly
			// the sub address byte. The Rx part must hold the data byte, optionally followed by a
			// PEC, so 1 or 2 bytes.
			if (rx_msg.Data.Length < 1)	//only address expected, data missing
				throw new IrdTraceRegisterError(
					IrdTraceRegisterError.Error.ERROR_DATA_INCOMPLETE, tx_msg.Address,
					tx_msg.AddressComplete);

			if (rx_msg.Data.Length > 2)	//address, data byte and optional pec expected
				throw new IrdTraceRegisterError(
					IrdTraceRegisterError.Error.ERROR_SMB_INVALID, tx_msg.Address,
					tx_msg.AddressComplete);

			/* store data in local buffer */
			result.Data = new Byte[1];
			result.Data[0] = rx_msg.Data[0];

			/* check if ACK is valid */
			if (rx_msg.NumberOfAckDataBytes < 1)
				result.DataOk = false;

			/* check if ACK for PEC fits */
			if (rx_msg.Data.Length == 1) {
				result.SmBusPec = IrdTraceRegisterData.Pec.PEC_NA;	/* No PEC data transferred */
			} else if (rx_msg.NumberOfAckDataBytes < 2) {
				result.SmBusPec = IrdTraceRegisterData.Pec.PEC_NACK;	/* PEC data nonacknowledged */
			} else {
				// The PEC of a combined read covers, in order, the write address, the sub address,
				// the read address and the data byte.
				if (IsPecOk(tx_msg, rx_msg))
					result.SmBusPec = IrdTraceRegisterData.Pec.PEC_OK;	/* All data ok */
				else
					result.SmBusPec = IrdTraceRegisterData.Pec.PEC_CHECKSUM_ERROR;	/* PEC data corrupted */
			}
		}

		/// @brief An internal function to parse an SMBus register write Word    
		///
		/// This function assumes a single word (16bit) message (excluding
		/// the sub address, address byte, and optional PEC). Thus, the lenght
		/// of the data must be 4 (address, sub address, and 16 bit data) or 5
		/// (addditionally a PEC). All other lengths are invalid. On success,
		/// the data byte is stored in the ParsedTraceData's data field.
		/// 
		/// @param[in]     msg      a pointer to the SMBus transfer message
		/// @param[in,out] result   IrdTraceRegisterData
		/// 
		/// @return void
		private void ParseWriteWord(ParsedTraceData msg, IrdTraceRegisterData result)
		{
			// The message is [reg, b0, b1] or [reg, b0, b1, pec], so the valid lengths are 3 and
			// 4.
			if (msg.Data.Length < 3)	//address and word expected
				throw new IrdTraceRegisterError(
					IrdTraceRegisterError.Error.ERROR_DATA_INCOMPLETE, msg.Address,
					msg.AddressComplete);

			if (msg.Data.Length > 4)	//address, word and pec expected
				throw new IrdTraceRegisterError(
					IrdTraceRegisterError.Error.ERROR_SMB_INVALID, msg.Address,
					msg.AddressComplete);

			/* store data in local buffer */
			result.Data = new Byte[2];
			// The two data bytes are copied in bus order. No byte swapping or reassembly into a
			// number is done here.
			result.Data[0] = msg.Data[1];
			result.Data[1] = msg.Data[2];

			/* check if ACK is valid */
			if (msg.NumberOfAckDataBytes < 3)
				result.DataOk = false;

			/* check if ACK for PEC fits */
			if (msg.Data.Length == 3) {
				result.SmBusPec = IrdTraceRegisterData.Pec.PEC_NA;	/* No PEC data transferred */
			} else if (msg.NumberOfAckDataBytes < 4) {
				result.SmBusPec = IrdTraceRegisterData.Pec.PEC_NACK;	/* PEC data nonacknowledged */
			} else {
				if (IsPecOk(msg))
					result.SmBusPec = IrdTraceRegisterData.Pec.PEC_OK;	/* All data ok */
				else
					result.SmBusPec = IrdTraceRegisterData.Pec.PEC_CHECKSUM_ERROR;	/* PEC data corrupted */
			}
		}

		/// @brief An internal function to parse an SMBus register read Word
		///
		/// This function expects a combined message, where the first
		/// message is a write sub address, and the second message
		/// is a read data message. The addresses must be the same for
		/// both messages. The second message's lenght must be 2
		/// (excluding the address byte and optional PEC). Thus, the
		/// lenght of the second message's data must be 3 (address and
		/// data word) or 4 (addditionally a PEC). All other lengths
		/// are invalid. On success, the data word is stored in the
		/// ParsedTraceData's data field.
		/// 
		/// @param[in]     tx_msg   a pointer to the Tx part of the SMBus transfer
		/// @param[in]     rx_msg   a pointer to the Rx part of the SMBus transfer
		/// @param[in,out] result   IrdTraceRegisterData
		/// 
		/// @return void
		private void ParseReadWord(ParsedTraceData tx_msg, ParsedTraceData rx_msg, IrdTraceRegisterData result)
		{
			/* tx part must contain only the sub address */
			if (tx_msg.Data.Length > 1)
				throw new IrdTraceRegisterError(
					IrdTraceRegisterError.Error.ERROR_SMB_INVALID, tx_msg.Address,
					tx_msg.AddressComplete);

			// The Rx part holds the two data bytes and an optional PEC, so 2 or 3 bytes.
			if (rx_msg.Data.Length < 2)	//only address expected, data missing
				throw new IrdTraceRegisterError(
					IrdTraceRegisterError.Error.ERROR_DATA_INCOMPLETE, tx_msg.Address,
					tx_msg.AddressComplete);

			if (rx_msg.Data.Length > 3)	//address, 16bit word and optional pec expected
				throw new IrdTraceRegisterError(
					IrdTraceRegisterError.Error.ERROR_SMB_INVALID, tx_msg.Address,
					tx_msg.AddressComplete);

			/* store data in local buffer */
			result.Data = new Byte[2];
			result.Data[0] = rx_msg.Data[0];
			result.Data[1] = rx_msg.Data[1];

			/* check if ACK is valid */
			if (rx_msg.NumberOfAckDataBytes < 2)
				result.DataOk = false;

			/* check if ACK for PEC fits */
			if (rx_msg.Data.Length == 2) {
				result.SmBusPec = IrdTraceRegisterData.Pec.PEC_NA;	/* No PEC data transferred */
			} else if (rx_msg.NumberOfAckDataBytes < 3) {
				result.SmBusPec = IrdTraceRegisterData.Pec.PEC_NACK;	/* PEC data nonacknowledged */
			} else {
				if (IsPecOk(tx_msg, rx_msg))
					result.SmBusPec = IrdTraceRegisterData.Pec.PEC_OK;	/* All data ok */
				else
					result.SmBusPec = IrdTraceRegisterData.Pec.PEC_CHECKSUM_ERROR;	/* PEC data corrupted */
			}
		}

		/// @brief An internal function to parse an SMBus register write DWord    
		///
		/// This function assumes a single word (32 bit) message (excluding
		/// the sub address, address byte, and optional PEC). Thus, the lenght
		/// of the data must be 6 (address, sub address, and 32 bit data) or 7
		/// (addditionally a PEC). All other lengths are invalid. On success,
		/// the data dword is stored in the ParsedTraceData's data field.
		/// 
		/// @param[in]     msg      a pointer to the SMBus transfer message
		/// @param[in,out] result   IrdTraceRegisterData
		/// 
		/// @return void
		private void ParseWriteDWord(ParsedTraceData msg, IrdTraceRegisterData result)
		{
			// The message is the sub address followed by four data bytes, so the valid lengths are
			// 5 and 6, the last being the PEC.
			if (msg.Data.Length < 5)	//address and word expected
				throw new IrdTraceRegisterError(
					IrdTraceRegisterError.Error.ERROR_DATA_INCOMPLETE, msg.Address,
					msg.AddressComplete);

			if (msg.Data.Length > 6)	//address, dword and pec expected
				throw new IrdTraceRegisterError(
					IrdTraceRegisterError.Error.ERROR_SMB_INVALID, msg.Address,
					msg.AddressComplete);

			/* store data in local buffer */
			result.Data = new Byte[4];
			// Data[1] to Data[4] are copied in bus order, without reassembly into a 32-bit value.
			result.Data[0] = msg.Data[1];
			result.Data[1] = msg.Data[2];
			result.Data[2] = msg.Data[3];
			result.Data[3] = msg.Data[4];

			/* check if ACK is valid */
			if (msg.NumberOfAckDataBytes < 5)
				result.DataOk = false;

			/* check if ACK for PEC fits */
			if (msg.Data.Length == 5) {
				result.SmBusPec = IrdTraceRegisterData.Pec.PEC_NA;	/* No PEC data transferred */
			} else if (msg.NumberOfAckDataBytes < 6) {
				result.SmBusPec = IrdTraceRegisterData.Pec.PEC_NACK;	/* PEC data nonacknowledged */
			} else {
				if (IsPecOk(msg))
					result.SmBusPec = IrdTraceRegisterData.Pec.PEC_OK;	/* All data ok */
				else
					result.SmBusPec = IrdTraceRegisterData.Pec.PEC_CHECKSUM_ERROR;	/* PEC data corrupted */
			}
		}

		/// @brief An internal function to parse an SMBus register read DWord
		///
		/// This function expects a combined message, where the first
		/// message is a write sub address, and the second message
		/// is a read data message. The addresses must be the same for
		/// both messages. The second message's lenght must be 4
		/// (excluding the address byte and optional PEC). Thus, the
		/// lenght of the second message's data must be 5 (address and
		/// data word) or 6 (addditionally a PEC). All other lengths
		/// are invalid. On success, the data word is stored in the
		/// ParsedTraceData's data field.
		/// 
		/// @param[in]     tx_msg   a pointer to the Tx part of the SMBus transfer
		/// @param[in]     rx_msg   a pointer to the Rx part of the SMBus transfer
		/// @param[in,out] result   IrdTraceRegisterData
		/// 
		/// @return void
		private void ParseReadDWord(ParsedTraceData tx_msg, ParsedTraceData rx_msg, IrdTraceRegisterData result)
		{
			/* tx part must contain only the sub address */
			if (tx_msg.Data.Length > 1)
				throw new IrdTraceRegisterError(
					IrdTraceRegisterError.Error.ERROR_SMB_INVALID, tx_msg.Address,
					tx_msg.AddressComplete);

			// The Rx part holds four data bytes and an optional PEC, so 4 or 5 bytes.
			if (rx_msg.Data.Length < 4)	//only address expected, data missing
				throw new IrdTraceRegisterError(
					IrdTraceRegisterError.Error.ERROR_DATA_INCOMPLETE, tx_msg.Address,
					tx_msg.AddressComplete);

			if (rx_msg.Data.Length > 5)	//address, 32bit dword and optional pec expected
				throw new IrdTraceRegisterError(
					IrdTraceRegisterError.Error.ERROR_SMB_INVALID, tx_msg.Address,
					tx_msg.AddressComplete);

			/* store data in local buffer */
			result.Data = new Byte[4];
			result.Data[0] = rx_msg.Data[0];
			result.Data[1] = rx_msg.Data[1];
			result.Data[2] = rx_msg.Data[2];
			result.Data[3] = rx_msg.Data[3];

			/* check if ACK is valid */
			if (rx_msg.NumberOfAckDataBytes < 4)
				result.DataOk = false;

			/* check if ACK for PEC fits */
			if (rx_msg.Data.Length == 4) {
				result.SmBusPec = IrdTraceRegisterData.Pec.PEC_NA;	/* No PEC data transferred */
			} else if (rx_msg.NumberOfAckDataBytes < 5) {
				result.SmBusPec = IrdTraceRegisterData.Pec.PEC_NACK;	/* PEC data nonacknowledged */
			} else {
				if (IsPecOk(tx_msg, rx_msg))
					result.SmBusPec = IrdTraceRegisterData.Pec.PEC_OK;	/* All data ok */
				else
					result.SmBusPec = IrdTraceRegisterData.Pec.PEC_CHECKSUM_ERROR;	/* PEC data corrupted */
			}
		}

		/// @brief An internal function to parse an SMBus ProcessCall
		///
		/// This function assumes a specific combined message format, where the first
		/// message is a write sub address and a data word, and the second message
		/// is a read data message and a data word. The addresses must be the same for
		/// both messages. The second message's lenght must be 2
		/// (excluding the address byte and optional PEC). Thus, the
		/// lenght of the second message's data must be 3 (address and
		/// data word) or 4 (addditionally a PEC). All other lengths
		/// are invalid. On success, the data word is stored in the
		/// ParsedTraceData's data1st and the data2nd field.
		/// 
		/// @param[in]     tx_msg   a pointer to the Tx part of the SMBus transfer
		/// @param[in]     rx_msg   a pointer to the Rx part of the SMBus transfer
		/// @param[in,out] result   IrdTraceRegisterData
		/// 
		/// @return void
		private void ParseProcessCall(ParsedTraceData tx_msg, ParsedTraceData rx_msg, IrdTraceRegisterData result)
		{
			// The process call Tx part must be exactly [reg, b0, b1]: the register byte plus the
			// written word. The Tx part never carries a PEC.
			if (tx_msg.Data.Length < 3)	//address and word data expected, sub address already found
				throw new IrdTraceRegisterError(
					IrdTraceRegisterError.Error.ERROR_DATA_INCOMPLETE, tx_msg.Address,
					tx_msg.AddressComplete);
			if (tx_msg.Data.Length > 3)	//address, sub address and word data expected
				throw new IrdTraceRegisterError(
					IrdTraceRegisterError.Error.ERROR_SMB_INVALID, tx_msg.Address,
					tx_msg.AddressComplete);

			// The Rx reply is the returned word, optionally followed by a PEC, so 2 or 3 bytes.
			if (rx_msg.Data.Length < 2)	//address and word data expected
				throw new IrdTraceRegisterError(
					IrdTraceRegisterError.Error.ERROR_DATA_INCOMPLETE, tx_msg.Address,
					tx_msg.AddressComplete);
			if (rx_msg.Data.Length > 3)	//address, word data and optional pec expected
				throw new IrdTraceRegisterError(
					IrdTraceRegisterError.Error.ERROR_SMB_INVALID, tx_msg.Address,
					tx_msg.AddressComplete);

			/* store data in local buffer */
			result.Data = new Byte[2];
			// Data holds the word written and Data2nd the word returned, each copied in bus order.
			result.Data[0] = tx_msg.Data[1];
			result.Data[1] = tx_msg.Data[2];
			result.Data2nd = new Byte[2];
			result.Data2nd[0] = rx_msg.Data[0];
			result.Data2nd[1] = rx_msg.Data[1];

			/* check if ACK is valid */
			if ((tx_msg.NumberOfAckDataBytes < 3) || (rx_msg.NumberOfAckDataBytes < 2))
				result.DataOk = false;

			/* check if ACK for PEC fits */
			if (rx_msg.Data.Length == 2) {
				// Only the Rx part may end in a PEC. It covers the whole transfer, through both
				// address bytes.
				result.SmBusPec = IrdTraceRegisterData.Pec.PEC_NA;	/* No PEC data transferred */
			} else if (rx_msg.NumberOfAckDataBytes < 3) {
				result.SmBusPec = IrdTraceRegisterData.Pec.PEC_NACK;	/* PEC data nonacknowledged */
			} else {
				if (IsPecOk(tx_msg, rx_msg))
					result.SmBusPec = IrdTraceRegisterData.Pec.PEC_OK;	/* All data ok */
				else
					result.SmBusPec = IrdTraceRegisterData.Pec.PEC_CHECKSUM_ERROR;	/* PEC data corrupted */
			}
		}

		/// @brief An internal function to parse an SMBus Block Write
		///
		/// This function assumes a SMBus block write access. Thus, the data
		/// byte contains the number of transfered data itself (excluding the 
		/// byte transfering the number of incl. data). On success, the data 
		/// is stored in the ParsedTraceData's data field.
		/// 
		/// @param[in]     msg      a pointer to the SMBus transfer message
		/// @param[in,out] result   IrdTraceRegisterData
		/// 
		/// @return void
		private void ParseBlockWrite(ParsedTraceData msg, IrdTraceRegisterData result)
		{
			// Data[0] is the register, Data[1] the byte count, then that many data bytes and an
			// optional PEC.
			if (msg.Data.Length < 2)	//address and sub address expected
				throw new IrdTraceRegisterError(
					IrdTraceRegisterError.Error.ERROR_DATA_INCOMPLETE, msg.Address,
					msg.AddressComplete);

			/* get number of transferred bytes */
			System.Int32 numOfBytes = msg.Data[1];
			// Example: a count of 3 needs at least 5 bytes, [reg, 3, a, b, c]. With exactly 5
			// there is no PEC, and a sixth byte is treated as the PEC. A count of 0 is accepted
			// and gives an empty Data array.
			if (msg.Data.Length < numOfBytes + 2)	//address, sub address and number of data bytes
				throw new IrdTraceRegisterError(
					IrdTraceRegisterError.Error.ERROR_SMB_INVALID, msg.Address,
					msg.AddressComplete);

			/* store data in local buffer */
			result.Data = new Byte[numOfBytes];
			Int32 dataIdx;
			// The payload starts at index 2, after the register and count bytes.
			for (dataIdx = 0; dataIdx < numOfBytes; dataIdx++) {
				result.Data[dataIdx] = msg.Data[dataIdx + 2];
			}

			/* check if ACK is valid */
			if (msg.NumberOfAckDataBytes < numOfBytes + 2)
				result.DataOk = false;

			/* check if ACK for PEC fits */
			if (msg.Data.Length == numOfBytes + 2) {
				result.SmBusPec = IrdTraceRegisterData.Pec.PEC_NA;	/* No PEC data transferred */
			} else if (msg.NumberOfAckDataBytes < numOfBytes + 3) {
				result.SmBusPec = IrdTraceRegisterData.Pec.PEC_NACK;	/* PEC data nonacknowledged */
			} else {
				if (IsPecOk(msg))
					result.SmBusPec = IrdTraceRegisterData.Pec.PEC_OK;	/* All data ok */
				else
					result.SmBusPec = IrdTraceRegisterData.Pec.PEC_CHECKSUM_ERROR;	/* PEC data corrupted */
			}
		}

		/// @brief An internal function to parse an SMBus Block Read
		///
		/// This function asumme a SMBus block read access. Thus, the data
		/// byte of the second message contains the number of tranfered
		/// data itself (excluding the byte transfering the number of incl. data).
		/// The addresses must be the same for both messages. The second 
		/// message contains the expected response from slave. On success, the 
		/// data is stored in the ParsedTraceData's data field.
		/// 
		/// @param[in]     tx_msg   a pointer to the Tx part of the SMBus transfer
		/// @param[in]     rx_msg   a pointer to the Rx part of the SMBus transfer
		/// @param[in,out] result   IrdTraceRegisterData
		/// 
		/// @return void
		private void ParseBlockRead(ParsedTraceData tx_msg, ParsedTraceData rx_msg, IrdTraceRegisterData result)
		{
			/* tx part must contain only the sub address */
			if (tx_msg.Data.Length > 1)
				throw new IrdTraceRegisterError(
					IrdTraceRegisterError.Error.ERROR_SMB_INVALID, tx_msg.Address,
					tx_msg.AddressComplete);

			// Rx Data[0] is the byte count returned by the device. The data and an optional PEC
			// follow it.
			if (rx_msg.Data.Length < 1)	//address and number of data bytes expected
				throw new IrdTraceRegisterError(
					IrdTraceRegisterError.Error.ERROR_DATA_INCOMPLETE, tx_msg.Address,
					tx_msg.AddressComplete);

			/* get number of transferred bytes */
			System.Int32 numOfBytes = rx_msg.Data[0];
			// Example: a count of 2 needs [2, a, b], and a fourth byte is the PEC. The count comes
			// from a byte, so numOfBytes + 1 is at most 256.
			if (rx_msg.Data.Length < numOfBytes + 1)	//number of data bytes and data expected
				throw new IrdTraceRegisterError(
					IrdTraceRegisterError.Error.ERROR_SMB_INVALID, tx_msg.Address,
					tx_msg.AddressComplete);

			/* store data in local buffer */
			result.Data = new Byte[numOfBytes];
			Int32 dataIdx;
			for (dataIdx = 0; dataIdx < numOfBytes; dataIdx++) {
				// The payload starts at index 1, after the count byte.
				result.Data[dataIdx] = rx_msg.Data[dataIdx + 1];
			}

			/* check if ACK is valid */
			if (rx_msg.NumberOfAckDataBytes < numOfBytes + 1)
				result.DataOk = false;

			/* check if ACK for PEC fits */
			if (rx_msg.Data.Length == numOfBytes + 1) {
				result.SmBusPec = IrdTraceRegisterData.Pec.PEC_NA;	/* No PEC data transferred */
			} else if (rx_msg.NumberOfAckDataBytes < numOfBytes + 2) {
				result.SmBusPec = IrdTraceRegisterData.Pec.PEC_NACK;	/* PEC data nonacknowledged */
			} else {
				if (IsPecOk(tx_msg, rx_msg))
					result.SmBusPec = IrdTraceRegisterData.Pec.PEC_OK;	/* All data ok */
				else
					result.SmBusPec = IrdTraceRegisterData.Pec.PEC_CHECKSUM_ERROR;	/* PEC data corrupted */
			}
		}

		/// @brief An internal function to parse an SMBus combined BlockWriteReadProcessCall
		///
		/// This function assumes a specific combined message format, where the first message
		/// is a block write sub address and data bytes, and the second message
		/// is a block read response from slave. The addresses must be the same for
		/// both messages. On success, the amount of data bytes in block write are stored in 
		/// the ParsedTraceData's data1st and the block read response in the data2nd field.
		/// 
		/// @param[in]     tx_msg   a pointer to the Tx part of the SMBus transfer
		/// @param[in]     rx_msg   a pointer to the Rx part of the SMBus transfer
		/// @param[in,out] result   IrdTraceRegisterData
		/// 
		/// @return void
		private void ParseBlockWriteReadProcessCall(ParsedTraceData tx_msg, ParsedTraceData rx_msg, IrdTraceRegisterData result)
		{
			// The Tx part is [reg, count, data...] with no PEC. The Rx part is [count, data...,
			// optional PEC]. Example: Tx [reg, 2, x, y] and Rx [3, p, q, r, pec].
			System.Int32 noOfTxBytes;
			System.Int32 noOfRxBytes;
			if (tx_msg.Data.Length < 2)	//address and word data expected, sub address already found
				throw new IrdTraceRegisterError(
					IrdTraceRegisterError.Error.ERROR_DATA_INCOMPLETE, tx_msg.Address,
					tx_msg.AddressComplete);
			noOfTxBytes = tx_msg.Data[1];
			if (tx_msg.Data.Length < (noOfTxBytes + 2))	//address, sub address and word data expected
				throw new IrdTraceRegisterError(
					IrdTraceRegisterError.Error.ERROR_SMB_INVALID, tx_msg.Address,
					tx_msg.AddressComplete);

			if (rx_msg.Data.Length < 1)	//address and word data expected
				throw new IrdTraceRegisterError(
					IrdTraceRegisterError.Error.ERROR_DATA_INCOMPLETE, tx_msg.Address,
					tx_msg.AddressComplete);
			noOfRxBytes = rx_msg.Data[0];
			// Together the two counts may not exceed 255. For example, 200 bytes written plus 60
			// returned is rejected.
			if ((noOfTxBytes + noOfRxBytes) > 255)
				throw new IrdTraceRegisterError(
					IrdTraceRegisterError.Error.ERROR_SMB_INVALID, tx_msg.Address,
					tx_msg.AddressComplete);
			if (rx_msg.Data.Length < (noOfRxBytes + 1))	//address, word data and optional pec expected
				throw new IrdTraceRegisterError(
					IrdTraceRegisterError.Error.ERROR_SMB_INVALID, tx_msg.Address,
					tx_msg.AddressComplete);

			/* store data in local buffer */
			result.Data = new Byte[noOfTxBytes];
			{
				Int32 dataIdx;
				for (dataIdx = 0; dataIdx < noOfTxBytes; dataIdx++) {
					// The written payload starts at index 2 in Tx; the returned payload starts at
					// index 1 in Rx.
					result.Data[dataIdx] = tx_msg.Data[dataIdx + 2];
				}
			}
			result.Data2nd = new Byte[noOfRxBytes];
			{
				Int32 dataIdx;
				for (dataIdx = 0; dataIdx < noOfRxBytes; dataIdx++) {
					result.Data2nd[dataIdx] = rx_msg.Data[dataIdx + 1];
				}
			}

			/* check if ACK is valid */
			if ((tx_msg.NumberOfAckDataBytes < (noOfTxBytes + 2)) || (rx_msg.NumberOfAckDataBytes < (noOfRxBytes + 1)))
				result.DataOk = false;

			/* check if ACK for PEC fits */
			if (rx_msg.Data.Length == (noOfRxBytes + 1)) {
				result.SmBusPec = IrdTraceRegisterData.Pec.PEC_NA;	/* No PEC data transferred */
			} else if (rx_msg.NumberOfAckDataBytes < (noOfRxBytes + 2)) {
				result.SmBusPec = IrdTraceRegisterData.Pec.PEC_NACK;	/* PEC data nonacknowledged */
			} else {
				if (IsPecOk(tx_msg, rx_msg))
					result.SmBusPec = IrdTraceRegisterData.Pec.PEC_OK;	/* All data ok */
				else
					result.SmBusPec = IrdTraceRegisterData.Pec.PEC_CHECKSUM_ERROR;	/* PEC data corrupted */
			}
		}

		/// @brief An internal function to parse SMBus traffic and store the parsed structure into a IrdTraceRegisterData struct
		///
		/// This functions combines infromation from the IRD map and the register traffic. A
		/// two ParsedTraceData messages are combined into one IrdTraceRegisterData. The first
		/// message is always the Tx message, and the second the Rx message. Optionally if the
		/// first Tx message contains a sub address, i.e. a write of a sub address, the second
		/// message is expected to be a Rx message. Some modes, each requiring a special message
		/// content format. 
		/// 
		/// @param[in]     combined_msg_index   the index of the combined message content
		/// @param[in,out] result_c             IrdTraceRegisterDataContainer
		/// 
		/// @return void
		private void ParseBackend(Int32 combined_msg_index, IrdTraceRegisterDataContainer result_c)
		{
			// Each transfer yields one record. It is added to result_c only at the end of a
			// successful path, so a thrown error leaves no half-filled record in the container.
			IrdTraceRegisterData result;
			ParsedTraceData tx_msg, rx_msg = null;

			result = new IrdTraceRegisterData();

			/* check if transfer contains one or two messages and complete */
			IsValidSmbTransfer(result_c.ParsedMsgs);

			// After validation there are one or two messages. rx_msg stays null for a single
			// message, and that null selects the write branch below.
			tx_msg = result_c.ParsedMsgs[0] as ParsedTraceData;
			if (result_c.ParsedMsgs.Length == 2)
				rx_msg = result_c.ParsedMsgs[1] as ParsedTraceData;

			/* no IRD description available */
			if (m_ird_map.Contains(tx_msg.Address) != true)
				throw new IrdTraceRegisterError(
					IrdTraceRegisterError.Error.ERROR_IRD_DESCRIPTION_NA, tx_msg.Address, tx_msg.AddressComplete);

			// An unknown address and a null device are both reported as ERROR_IRD_DESCRIPTION_NA.
			IrdDevice irdDevice = m_ird_map.GetIrdDevice(tx_msg.Address);
			if (irdDevice == null)
				throw new IrdTraceRegisterError(
					IrdTraceRegisterError.Error.ERROR_IRD_DESCRIPTION_NA, tx_msg.Address, tx_msg.AddressComplete);

			// Address and completion come from the first message. For combined transfers,
			// validation has already made them equal to the second message's.
			result.Address = tx_msg.Address;
			result.AddressComplete = tx_msg.AddressComplete;

			/* store found data */
			result.RegIrd = irdDevice.GetQuickCommandRegister();
			// Lookups are tried in a fixed order. A described quick command register takes
			// precedence. Next comes a send/receive byte register. Only devices with neither use
			// the first data byte as a sub address.
			if (result.RegIrd != null) {
				/* its a quick command */
				ParseQuickCmd(tx_msg, result);

				// Only the first message is examined. For a quick command, its direction is the
				// read/write bit.
				if (tx_msg.Direction == ParsedTraceData.DataDirection.DIRECTION_TX)
					result.TransferDirection = IrdTraceRegisterData.Direction.DIRECTION_TX;
				else
					result.TransferDirection = IrdTraceRegisterData.Direction.DIRECTION_RX;

				/* store data to result container */
				result_c.ParsedRegisters.Add(result);
			} else {
				// Send/receive byte registers have no sub address, so the first data byte is the
				// value itself.
				result.RegIrd = irdDevice.GetSendReceiveByteRegister();
				if (result.RegIrd != null) {
					/* its a SendByte or ReceiveByte */
					if (tx_msg.Direction == ParsedTraceData.DataDirection.DIRECTION_TX) {
						result.TransferDirection = IrdTraceRegisterData.Direction.DIRECTION_TX;
						ParseSendByte(tx_msg, result);
					} else {
						result.TransferDirection = IrdTraceRegisterData.Direction.DIRECTION_RX;
						ParseReceiveByte(tx_msg, result);
					}

					/* store data to result container */
					result_c.ParsedRegisters.Add(result);
				} else {

					// From here on the first data byte selects the register. ParseRegister throws
					// if that byte is missing or not acknowledged.
					result.Reg = ParseRegister(tx_msg);
					if (rx_msg != null) {
						/* Tx.Rx access */
						result.TransferDirection = IrdTraceRegisterData.Direction.DIRECTION_RX;
						// A combined transfer is first looked up as a register read. If no read
						// register exists at that sub address, the write register is accepted only
						// as a process call or block process call, the formats that write and read
						// in one transfer.
						result.RegIrd = irdDevice.GetRegisterBySubAddrRead(result.Reg);
						if (result.RegIrd == null) {
							/* possibly process call, get the write version of that register in that case */
							result.RegIrd = irdDevice.GetRegisterBySubAddrWrite(result.Reg);
							result.TransferDirection = IrdTraceRegisterData.Direction.DIRECTION_TX_RX;
							if ((result.RegIrd == null) || ((result.RegIrd.FormatOfRegister != IrdDevice.Register.Format.SMB_PC)
							&&(result.RegIrd.FormatOfRegister != IrdDevice.Register.Format.SMB_BLOCK_PC)))
								throw new IrdTraceRegisterError(
									IrdTraceRegisterError.Error.ERROR_SUB_ADDR_INVALID,
									tx_msg.Address, tx_msg.AddressComplete);
						}

						// Formats not listed here leave Data and SmBusPec unassigned, but the
						// record is still added below.
						switch (result.RegIrd.FormatOfRegister) {
							case IrdDevice.Register.Format.BYTE:
								ParseReadByte(tx_msg, rx_msg, result);
								break;

							case IrdDevice.Register.Format.WORD:
								ParseReadWord(tx_msg, rx_msg, result);
								break;

							case IrdDevice.Register.Format.DWORD:
								ParseReadDWord(tx_msg, rx_msg, result);
								break;

							case IrdDevice.Register.Format.SMB_PC:
								ParseProcessCall(tx_msg, rx_msg, result);
								// Forced to TX_RX because a process call found through the read
								// lookup still carries the DIRECTION_RX set above.
								result.TransferDirection = IrdTraceRegisterData.Direction.DIRECTION_TX_RX;
								break;

							case IrdDevice.Register.Format.SMB_BLOCK:
								ParseBlockRead(tx_msg, rx_msg, result);
								break;

							case IrdDevice.Register.Format.SMB_BLOCK_PC:
								ParseBlockWriteReadProcessCall(tx_msg, rx_msg, result);
								result.TransferDirection = IrdTraceRegisterData.Direction.DIRECTION_TX_RX;
								break;
						}
					} else {
						/* Tx access */
						result.TransferDirection = IrdTraceRegisterData.Direction.DIRECTION_TX;
						result.RegIrd = irdDevice.GetRegisterBySubAddrWrite(result.Reg);
						if (result.RegIrd == null)
							throw new IrdTraceRegisterError(
								IrdTraceRegisterError.Error.ERROR_SUB_ADDR_INVALID,
								tx_msg.Address, tx_msg.AddressComplete);

						// EMPTY means the sub address byte alone, with an optional PEC, is the
						// whole write. Formats not listed here, including the process-call
						// formats, are added without data parsing.
						switch (result.RegIrd.FormatOfRegister) {
							case IrdDevice.Register.Format.EMPTY:
								ParseEmpty(tx_msg, result);
								break;

							case IrdDevice.Register.Format.BYTE:
								ParseWriteByte(tx_msg, result);
								break;

							case IrdDevice.Register.Format.WORD:
								ParseWriteWord(tx_msg, result);
								break;

							case IrdDevice.Register.Format.DWORD:
								ParseWriteDWord(tx_msg, result);
								break;

							case IrdDevice.Register.Format.SMB_BLOCK:
								ParseBlockWrite(tx_msg, result);
								break;
						}
					}

					/* store data to result container */
					result_c.ParsedRegisters.Add(result);                                       
				}
			}
		}
	}
}
