using System;
using System.Collections.Generic;

using brabevex.I2cApi;
using brabevex.I2cApi.Cpp;

namespace brabevex.I2cApi.DotNet
{
	/// <summary>
	/// Reads the readable values of an IRD message from the device by building one bus transaction
	/// per register, running them, and parsing the returned bytes back into the message.
	/// </summary>
	internal sealed class IrdMasterRx
	{
		private readonly Master m_master;            ///<I2C master object that allows interractions to be done with I2c devices.
		private readonly SmbMaster m_master_smb;     ///<SMB master object that allows interractions to be done with SMB devices.
		private readonly IrdMap m_ird_map;           ///<Contains all of the accessible I2c devices supported by an IRD protocol

		/**
		* Takes the I2C master of the board and creates an SMB master for it.
		* @param[in] board - A board that is already initialzed and opened.
		* @param[in] ird_map - A device map of with IRDs that match those on the 
		*  board passed in to the first argument.
		*/
		public IrdMasterRx(Board board, IrdMap ird_map)
		{
			m_master = board.Master;
			m_ird_map = ird_map;

			m_master_smb = new SmbMaster(board);
		}

		/// <summary>
		/// Fills every non-write-only value of msg with data read from the device at msg.Address.
		/// Only one of the I2C or SMBus paths is built, decided once by the device's bus type, so
		/// the unused dictionary and list stay null.
		/// </summary>
		public void TransferData(IrdMasterMessageRx msg)
		{
			int loop; // generic loop counter

			IrdDevice ird_device = m_ird_map.GetIrdDevice(msg.Address);

			// Register names come back without duplicates, so a register shared by several values
			// is read only once.
			List<string> reg_names    = FindRxRegisters(msg);
			// Attention SB master versus I2C match
			Dictionary<IrdDevice.Register, SmbMasterMessage> smb_reg_msgs = null;
			Dictionary<IrdDevice.Register, MasterMessageList> i2c_reg_msgs = null;
			if (ird_device.I2cBusType == IrdDevice.BusType.I2C)
			{
				i2c_reg_msgs = new Dictionary<IrdDevice.Register, MasterMessageList>();
			}
			else // SMBus type devices
			{
				smb_reg_msgs = new Dictionary<IrdDevice.Register, SmbMasterMessage>();
			}

			List<MasterMessageList>  i2c_masters = null;
			List<SmbMasterMessage> smb_masters = null;

			if (ird_device.I2cBusType == IrdDevice.BusType.I2C)
			{
				// The I2C path keys each register to its message list so the received bytes can be
				// found again after the transfer.
				i2c_masters = CreateI2cMasterMsgsFromRegisters(reg_names, i2c_reg_msgs, ird_device, msg.Address);
			}
			else // SMBus type devices
			{
				smb_masters = CreateSmbMasterMsgsFromRegisters(reg_names, smb_reg_msgs, ird_device, msg.Address);
			}
				
			//////////////////////////////// 
			// Transfer the registers
			////////////////////////////////
			if (ird_device.I2cBusType == IrdDevice.BusType.I2C)
			{
				TransferMasterMsgs( i2c_masters);
			}
			else // SMBus type devices
			{
				TransferMasterMsgs(smb_masters);
			}

			// The dictionary is keyed by register object, not by name, and each value's parser
			// looks up its own source registers here.
			Dictionary<IrdDevice.Register, byte[]> reg_data;
			if (ird_device.I2cBusType == IrdDevice.BusType.I2C)
			{
				reg_data = ConvertI2cMsgToArray(i2c_reg_msgs);
			}
			else // SMBus type devices
			{
				reg_data = ConvertSmbMsgToArray(smb_reg_msgs);
			}


			///////////////////////////////////////////
			// Parse the registers and store the data
			///////////////////////////////////////////
			IrdMaster.ValueGroup val_group = msg.ValueGroup;
			// The index loop matters here: loop is the slot written back into msg, so it has to
			// match the position in the value group.
			for (loop = 0; loop < val_group.Count; loop++)
			{
				IrdMaster.Value value = val_group[loop];
				// Write-only values had no registers requested for them and have no data to parse.
				if (value.Direction == IrdDevice.Value.Direction.WRITE_ONLY)
				{
					continue;
				}
				StoreValue(msg, loop, reg_data, ird_device);
			}
		}

		/// <summary>
		/// Parses the value at index of msg from the register data and stores it in msg in the form
		/// of its type (IrdMasterTx stores the reply of a process call with it too).
		/// </summary>
		internal static void StoreValue(IrdMasterMessage msg, int loop, Dictionary<IrdDevice.Register, byte[]> reg_data, IrdDevice ird_device)
		{
			IrdMaster.Value value = msg.ValueGroup[loop];
			IrdDevice.Type value_type = value.Type;

			IrdDevice.TypeInt ps = value_type as IrdDevice.TypeInt;
			if (ps != null)
			{
				if (ps.SignedValue == false)
				{
					// Unsigned ints keep the full 32-bit pattern, so for example 0xFFFFFFFF is
					// stored as 4294967295.
					uint data = (uint) IrdMasterValueDataParser.ParseUInt32(reg_data, value.IrdValue, ird_device);
					msg.set_DataAsUInt(loop, data);
				}
				else // assume SignedValue == true
				{
					// The same 32-bit pattern is reinterpreted as signed, so 0xFFFFFFFF
					// becomes -1. Any sign extension of narrower fields is left to the parser.
					int data = (int) (IrdMasterValueDataParser.ParseUInt32(reg_data, value.IrdValue, ird_device));
					msg[loop] = data;
				}
			}
			else if (value_type is IrdDevice.TypeString)
			{
				string data = (string) (IrdMasterValueDataParser.ParseString(reg_data, value.IrdValue, ird_device));
				msg.set_DataAsString(loop, data);
			}
			else if (value_type is IrdDevice.TypeArray)
			{
				byte[] data = IrdMasterValueDataParser.ParseArray(reg_data, value.IrdValue, ird_device);
				msg.set_DataAsArray(loop, new System.Collections.Generic.List<byte>(data));
			}
			else if (value_type is IrdDevice.TypeAscii)
			{
				// The low 16 bits of the parsed value become the character. For example, 0x41
				// becomes 'A'.
				uint data = IrdMasterValueDataParser.ParseUInt32(reg_data, value.IrdValue, ird_device);
				msg.set_DataAsAscii(loop, (char) data);
			}
		}

		/**
		 * Looks through all of the @@IrdMasterMessageRx::Value and for non-write-only
		 *  values and keeps track of everything in a list. It is done in this manner
		 *  to ensure that registers can be reused.
		 */
		private List<string> FindRxRegisters(IrdMasterMessageRx msg)
		{
			List<string> msg_regs = new List<string>();

			bool found = false;
			IrdMaster.ValueGroup val_group = msg.ValueGroup;
			List<IrdMaster.Value>.Enumerator val_itr   = val_group.GetEnumerator();
			while (val_itr.MoveNext())
			{
				IrdMaster.Value value = val_itr.Current;
				if (value.Direction != IrdDevice.Value.Direction.WRITE_ONLY)
				{
					found = true;
					List<IrdDevice.Value.Source>.Enumerator source_itr = value.IrdValue.Sources.GetEnumerator();
					while (source_itr.MoveNext())
					{
						IrdDevice.Value.Source source = source_itr.Current;
						// The list keeps first-seen order, and that order is the transfer order of
						// the registers.
						if (!msg_regs.Contains(source.Reg))
						{
							msg_regs.Add(source.Reg);
						}
					}
				}
			}

			if (found == false)
			{
				throw new ExceptionIrdMaster("The given IRD message does not contain any readable values.");
			}
			return msg_regs;
		}

		/**
		* Takes each of the register names held in @@reg_names and uses the register
		*  map of the @@IrdDevice to create a @@MasterMessageList holding an optional
		*  sub address @@MasterMessageTx and a @@MasterMessageRx set to receive
		*  the correct number of bytes for a full valid register. The list is stored
		*  in @@reg_msgs for each register and in the returned list in the same
		*  order as the names were found in @@reg_names.
		*
		* @exception @@ExceptionIrdMaster Exception is thrown if an unsupported
		*  @@IrdDevice::Register::format value is given.
		* @returns A list of the I2c messages to use to transfer the data to and from the device using @I2cMaster.
		*/

		private List<MasterMessageList> CreateI2cMasterMsgsFromRegisters(List<string> reg_names, Dictionary<IrdDevice.Register, MasterMessageList> reg_msgs, IrdDevice ird_device, I2cAddress i2c_addr)
		{
			List<MasterMessageList> master_msgs = new List<MasterMessageList>(reg_names.Count);

			List<string>.Enumerator reg_itr = reg_names.GetEnumerator();
			while (reg_itr.MoveNext())
			{
				string reg_name = reg_itr.Current;
				IrdDevice.Register reg = ird_device.Registers[reg_name];


				MasterMessageList msg_list = new MasterMessageList();
				master_msgs.Add(msg_list);
				reg_msgs.Add(reg, msg_list);

				// EMPTY and SEND_RECV_BYTE registers are read without first writing a sub-address,
				// so their list holds only the receive message. ConvertI2cMsgToArray relies on
				// that when it picks index 0 or 1.
				if (reg.FormatOfRegister != IrdDevice.Register.Format.EMPTY &&
					reg.FormatOfRegister != IrdDevice.Register.Format.SEND_RECV_BYTE)
				{
					MasterMessageTx tx_msg = new MasterMessageTx();

					tx_msg.Address = i2c_addr;
					// lsb
					if (ird_device.SubAddrWidth == 1)
					{
						tx_msg.Data.Add((byte) reg.SubAddrRead);
					}
					else
					{
						// Sub-address 0x1234 is sent as 34 12 when little endian and as 12 34
						// otherwise.
						if (ird_device.SubAddrByteOrdering == IrdDevice.ByteOrdering.LITTLE_ENDIAN)
						{
							tx_msg.Data.Add((byte) reg.SubAddrRead);
							tx_msg.Data.Add((byte) ((byte)(reg.SubAddrRead >> (byte)8)));
						}
						else
						{
							// msb
							tx_msg.Data.Add((byte) ((byte)(reg.SubAddrRead >> (byte)8)));
							tx_msg.Data.Add((byte) reg.SubAddrRead);
						}
					}

					msg_list.Add(tx_msg);
				}

				// The receive message is always last in the list, after the optional sub-address
				// write.
				MasterMessageRx master_message_rx = new MasterMessageRx();
				msg_list.Add(master_message_rx);

				master_message_rx.Address = i2c_addr;

				// find the number of bytes of the transaction
				switch (reg.FormatOfRegister)
				{
					case IrdDevice.Register.Format.EMPTY:
						master_message_rx.NumberOfBytes = 0;
						break;

					case IrdDevice.Register.Format.SEND_RECV_BYTE:
					case IrdDevice.Register.Format.BYTE:
						master_message_rx.NumberOfBytes = 1;
						break;

					case IrdDevice.Register.Format.WORD:
						master_message_rx.NumberOfBytes = 2;
						break;

					case IrdDevice.Register.Format.DWORD:
						master_message_rx.NumberOfBytes = (uint) 4;
						break;

					case IrdDevice.Register.Format.BLOCK:
						master_message_rx.NumberOfBytes = (uint) IrdMasterTx.RegisterLength(reg, ird_device);
						break;
 
					default:
						throw new ExceptionIrdMaster(string.Format("{0} is not a supported value for IrdDevice::Register::format.", reg.FormatOfRegister));
				} // end switch (reg.format)
			} 

			return master_msgs;
		}

		/// <summary>
		/// Builds one SMBus message per register in reg_names order. The command byte is the low
		/// byte of SubAddrRead, so any upper byte is dropped.
		/// </summary>
		private List<SmbMasterMessage> CreateSmbMasterMsgsFromRegisters(List<string> reg_names, Dictionary<IrdDevice.Register, SmbMasterMessage> reg_msgs, IrdDevice ird_device, I2cAddress i2c_addr)
		{
			SmbMasterMessage msg;
			IrdDevice.Register reg;

			List<SmbMasterMessage> master_msgs = new List<SmbMasterMessage>(reg_names.Count);
			List<string>.Enumerator reg_itr = reg_names.GetEnumerator();
			while (reg_itr.MoveNext())
			{
				string reg_name = reg_itr.Current;
				reg = ird_device.Registers[reg_name];

				switch (reg.FormatOfRegister)
				{
					case IrdDevice.Register.Format.QUICK_CMD:
						// Quick command is built with tx_direction false and never uses PEC.
						msg = new SmbMasterMessageQuickCommand(i2c_addr, false);
						break;

					case IrdDevice.Register.Format.SEND_RECV_BYTE:
						msg = new SmbMasterMessageReceiveByte(i2c_addr, ird_device.PecSupport);
						break;

					case IrdDevice.Register.Format.BYTE:
						// SmbMaster assumes a Read-byte
						// ie. set Command, read one byte
						msg = new SmbMasterMessageReadByte(i2c_addr, (byte) reg.SubAddrRead, ird_device.PecSupport);
						break;

					case IrdDevice.Register.Format.WORD:
						msg = new SmbMasterMessageReadWord(i2c_addr, (byte) reg.SubAddrRead, ird_device.PecSupport);
						break;

					case IrdDevice.Register.Format.DWORD:
						msg = new SmbMasterMessageRead32(i2c_addr, (byte) reg.SubAddrRead, ird_device.PecSupport);
						break;

					case IrdDevice.Register.Format.SMB_BLOCK:
						msg = new SmbMasterMessageBlockRead(i2c_addr, (byte) reg.SubAddrRead, ird_device.PecSupport);
						break;

					default:
						// Unsupported formats throw before anything is added for that register.
						throw new ExceptionIrdMaster(string.Format("{0} is not a supported value for IrdDevice::Register::format.", reg.FormatOfRegister));
				} 

				
				master_msgs.Add(msg);
				reg_msgs.Add(reg, msg);
			} 

			return master_msgs;
		}
		/**
		 * Takes each of the @@Master::MasterMessage sent in sends them to the i2c master.
		 *
		 * @exception @@ExceptionI2cMaster Exception is thrown if any of the @@Master.TransferData()
		 *  functions fail.
		*/
		private void TransferMasterMsgs(List<SmbMasterMessage> msgs)
		{
			foreach (SmbMasterMessage msg in msgs)
			{
				m_master_smb.TransferData(msg);
			}
		}

		/// <summary>
		/// Each list is handed to the I2C master as one unit, so the sub-address write and the read
		/// go to the device together.
		/// </summary>
		private void TransferMasterMsgs(List<MasterMessageList> msgs)
		{
			foreach (MasterMessageList msg in msgs)
			{
				// Added support for array of master messages to one I2C address
				m_master.TransferData(msg);
			}
		}

		/**
		 * Uses the data held in the provided @@MasterMessageRx objects to populate an
		 *  array of bytes, indexed by @@IrdMasterValue::IrdValue.regs, that
		 *  that holds the register data to parse to find the data to use for
		 *  the returned @@IrdMasterMessageRx message.
		 *
		 * @exception @@ExceptionIrdMaster Exception is thrown if an unsuported
		 *  @@IrdDevice.Register.Format enumeration is passed in.
		 */
		private Dictionary<IrdDevice.Register, byte[]> ConvertI2cMsgToArray(Dictionary<IrdDevice.Register, MasterMessageList> regs)
		{
			Dictionary<IrdDevice.Register, byte[]> reg_data = new Dictionary<IrdDevice.Register, byte[]>();

			Dictionary<IrdDevice.Register, MasterMessageList>.Enumerator reg_itr = regs.GetEnumerator();
			while (reg_itr.MoveNext())
			{
				KeyValuePair<IrdDevice.Register, MasterMessageList> pair = reg_itr.Current;

				IrdDevice.Register reg = pair.Key;
				MasterMessageList rx_msg_list = pair.Value;

				byte[] read_result;
				switch (reg.FormatOfRegister)
				{
					// there should be no data to parse since no data
					// was requested
					case IrdDevice.Register.Format.EMPTY:
						// EMPTY yields a zero-length array, so there is still a key for every
						// register that was requested.
						read_result = new byte[0];
						break;

					case IrdDevice.Register.Format.SEND_RECV_BYTE:
						read_result = rx_msg_list[0].Data.ToArray();
						break;

					case IrdDevice.Register.Format.BYTE:
					case IrdDevice.Register.Format.WORD:
					case IrdDevice.Register.Format.DWORD:
					case IrdDevice.Register.Format.BLOCK:
						read_result = rx_msg_list[1].Data.ToArray();
						break;

					default:
						throw new ExceptionIrdMaster(string.Format("{0} is not a supported value for IrdDevice::Register::format.", reg.FormatOfRegister));
				}

				reg_data.Add(reg, read_result);
			}
			return reg_data;
		}

		/// <summary>
		/// Turns SMBus results into byte arrays in least-significant-byte-first order, matching the
		/// layout the I2C path gets for little-endian data. The casts rely on the message type each
		/// format was given in CreateSmbMasterMsgsFromRegisters.
		/// </summary>
		private Dictionary<IrdDevice.Register, byte[]> ConvertSmbMsgToArray(Dictionary<IrdDevice.Register, SmbMasterMessage> regs)
		{
			List<byte> read_result;
			SmbMasterMessage msg;

			Dictionary<IrdDevice.Register, byte[]> reg_data = new Dictionary<IrdDevice.Register, byte[]>();

			Dictionary<IrdDevice.Register, SmbMasterMessage>.Enumerator reg_itr = regs.GetEnumerator();
			IrdDevice.Register reg;
			while (reg_itr.MoveNext())
			{
				KeyValuePair<IrdDevice.Register, SmbMasterMessage> pair = reg_itr.Current;

				reg = pair.Key;
				msg = pair.Value;

				read_result = new List<byte>();

				switch (reg.FormatOfRegister)
				{
					// there should be no data to parse since no data
					// was requested
					case IrdDevice.Register.Format.QUICK_CMD:
						break;

					case IrdDevice.Register.Format.SEND_RECV_BYTE:
						{
							read_result.Add(((SmbMasterMessageReceiveByte)msg).Data);
						}
						break;

					case IrdDevice.Register.Format.BYTE:
						{
							read_result.Add(((SmbMasterMessageReadByte)msg).Data);
						}
						break;

						
					case IrdDevice.Register.Format.WORD:
						{
							SmbMasterMessageReadWord word;
							word = (SmbMasterMessageReadWord)msg;

							// A word of 0xABCD is stored as CD AB.
							read_result.Add((byte)word.Data);		//LSB
							read_result.Add((byte)(word.Data>>8));	//MSB
						
						}
						break;

					case IrdDevice.Register.Format.DWORD:
						{
							SmbMasterMessageRead32 big;
							big = (SmbMasterMessageRead32)msg;

							// A value of 0x11223344 is stored as 44 33 22 11.
							read_result.Add((byte)big.Data);		//LSB
							read_result.Add((byte)(big.Data>>8));
							read_result.Add((byte)(big.Data>>16));
							read_result.Add((byte)(big.Data>>24));	//MSB
						}
						break;

					case IrdDevice.Register.Format.SMB_BLOCK:
						{
							SmbMasterMessageBlockRead block;
							block = (SmbMasterMessageBlockRead)msg;

							// The block read's byte list is used directly in place of the empty
							// list, so its length is whatever the device returned.
							read_result = block.Data;
						} 
						break;

					default:
						throw new ExceptionIrdMaster(string.Format("{0} is not a supported value for IrdDevice::Register::format.", reg.FormatOfRegister));
				}

				reg_data.Add(reg, read_result.ToArray());
			}
			return reg_data;
		}

	}
}
