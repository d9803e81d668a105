using System;
using System.Collections.Generic;

[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("brabevex.I2cApi.DotNet.Tests")]

namespace brabevex.I2cApi.DotNet
{
	/// <summary>
	/// Writes the writable values of an IRD message to the device by putting them into the data of
	/// their registers and sending one bus transaction per register; the Tx twin of IrdMasterRx.
	/// </summary>
	internal sealed class IrdMasterTx
	{
		private readonly Master m_master;            ///<I2C master object that allows interractions to be done with I2c devices.
		private readonly SmbMaster m_master_smb;     ///<SMB master object that allows interractions to be done with SMB devices.
		private readonly IrdMap m_ird_map;           ///<Contains all of the accessible I2c devices supported by an IRD protocol

		/// <summary>
		/// Takes the I2C master of the opened board and creates an SMB master for it.
		/// </summary>
		public IrdMasterTx(Board board, IrdMap ird_map)
		{
			m_master = board.Master;
			m_ird_map = ird_map;

			m_master_smb = new SmbMaster(board);
		}

		/// <summary>
		/// Sends every writable value (and every process call) of msg to the device at msg.Address.
		/// The registers go in the order their values first name them; register bits that no
		/// written value covers are sent as zero. The reply of a process call is stored back into
		/// the message's process-call values.
		/// </summary>
		public void TransferData(IrdMasterMessageTx msg)
		{
			IrdDevice ird_device = m_ird_map.GetIrdDevice(msg.Address);

			List<IrdDevice.Register> regs = new List<IrdDevice.Register>();
			Dictionary<IrdDevice.Register, byte[]> reg_data = new Dictionary<IrdDevice.Register, byte[]>();
			IrdMaster.ValueGroup val_group = msg.ValueGroup;
			for (int loop = 0; loop < val_group.Count; loop++)
			{
				IrdMaster.Value value = val_group[loop];
				if (value.Direction == IrdDevice.Value.Direction.READ_ONLY && !value.IsProcessCall)
				{
					continue;
				}
				foreach (IrdDevice.Value.Source source in value.IrdValue.Sources)
				{
					IrdDevice.Register reg = ird_device.Registers[source.Reg];
					if (!reg_data.ContainsKey(reg))
					{
						regs.Add(reg);
						reg_data.Add(reg, new byte[RegisterLength(reg, ird_device)]);
					}
				}
				ComposeValue(msg, loop, reg_data, ird_device);
			}
			if (regs.Count == 0)
			{
				throw new ExceptionIrdMaster("The given IRD message does not contain any writable values.");
			}

			foreach (IrdDevice.Register reg in regs)
			{
				if (ird_device.I2cBusType == IrdDevice.BusType.I2C)
				{
					m_master.TransferData(CreateI2cMasterMsg(reg, reg_data[reg], ird_device, msg.Address));
				}
				else // SMBus type devices
				{
					reg_data[reg] = TransferSmbMasterMsg(reg, reg_data[reg], ird_device, msg.Address);
				}
			}

			for (int loop = 0; loop < val_group.Count; loop++)
			{
				if (val_group[loop].IsProcessCall)
				{
					IrdMasterRx.StoreValue(msg, loop, reg_data, ird_device);
				}
			}
		}

		/// <summary>
		/// The number of data bytes of a register: fixed by its format; a block holds the bytes up
		/// to the highest stop byte of the device's values in it (a source without stop byte counts
		/// up to its start byte).
		/// </summary>
		internal static int RegisterLength(IrdDevice.Register reg, IrdDevice ird_device)
		{
			switch (reg.FormatOfRegister)
			{
				case IrdDevice.Register.Format.QUICK_CMD:
				case IrdDevice.Register.Format.EMPTY:
					return 0;
				case IrdDevice.Register.Format.SEND_RECV_BYTE:
				case IrdDevice.Register.Format.BYTE:
					return 1;
				case IrdDevice.Register.Format.WORD:
				case IrdDevice.Register.Format.SMB_PC:
					return 2;
				case IrdDevice.Register.Format.DWORD:
					return 4;
			}

			uint length = 0;
			foreach (IrdDevice.Value value in ird_device.Values)
			{
				foreach (IrdDevice.Value.Source source in value.Sources)
				{
					if (source.Reg == reg.Id)
					{
						length = Math.Max(length, (source.StopByte == UInt32.MaxValue ? source.StartByte : source.StopByte) + 1);
					}
				}
			}
			return (int) length;
		}

		/// <summary>
		/// Puts the data of the value at index loop of msg into the bits of its registers. A value
		/// without type has no data: it only triggers its registers.
		/// </summary>
		private static void ComposeValue(IrdMasterMessageTx msg, int loop, Dictionary<IrdDevice.Register, byte[]> reg_data, IrdDevice ird_device)
		{
			IrdMaster.Value value = msg.ValueGroup[loop];

			IrdDevice.TypeInt ps = value.Type as IrdDevice.TypeInt;
			if (ps != null)
			{
				uint data = ps.SignedValue ? unchecked((uint) msg[loop]) : msg.get_DataAsUInt(loop);
				IrdMasterValueDataParser.ComposeUInt32(reg_data, value.IrdValue, ird_device, data);
			}
			else if (value.Type is IrdDevice.TypeString)
			{
				IrdMasterValueDataParser.ComposeString(reg_data, value.IrdValue, ird_device, msg.get_DataAsString(loop));
			}
			else if (value.Type is IrdDevice.TypeArray)
			{
				IrdMasterValueDataParser.ComposeArray(reg_data, value.IrdValue, ird_device, msg.get_DataAsArray(loop));
			}
			else if (value.Type is IrdDevice.TypeAscii)
			{
				IrdMasterValueDataParser.ComposeUInt32(reg_data, value.IrdValue, ird_device, msg.get_DataAsAscii(loop));
			}
		}

		/// <summary>
		/// One I2C write: the write sub-address (as IrdMasterRx sends the read one), then the
		/// register data. A send-byte register has no sub-address; an empty register is the
		/// sub-address alone.
		/// </summary>
		private MasterMessageList CreateI2cMasterMsg(IrdDevice.Register reg, byte[] data, IrdDevice ird_device, I2cAddress i2c_addr)
		{
			MasterMessageTx tx_msg = new MasterMessageTx();
			tx_msg.Address = i2c_addr;

			switch (reg.FormatOfRegister)
			{
				case IrdDevice.Register.Format.SEND_RECV_BYTE:
					break;

				case IrdDevice.Register.Format.EMPTY:
				case IrdDevice.Register.Format.BYTE:
				case IrdDevice.Register.Format.WORD:
				case IrdDevice.Register.Format.DWORD:
				case IrdDevice.Register.Format.BLOCK:
					if (ird_device.SubAddrWidth == 1)
					{
						tx_msg.Data.Add((byte) reg.SubAddrWrite);
					}
					else if (ird_device.SubAddrByteOrdering == IrdDevice.ByteOrdering.LITTLE_ENDIAN)
					{
						tx_msg.Data.Add((byte) reg.SubAddrWrite);
						tx_msg.Data.Add((byte) (reg.SubAddrWrite >> 8));
					}
					else
					{
						tx_msg.Data.Add((byte) (reg.SubAddrWrite >> 8));
						tx_msg.Data.Add((byte) reg.SubAddrWrite);
					}
					break;

				default:
					throw new ExceptionIrdMaster(string.Format("{0} is not a supported value for IrdDevice::Register::format.", reg.FormatOfRegister));
			}
			tx_msg.Data.AddRange(data);

			MasterMessageList msg_list = new MasterMessageList();
			msg_list.Add(tx_msg);
			return msg_list;
		}

		/// <summary>
		/// Sends one register as the SMBus message of its format (data least significant byte
		/// first, the command is the low byte of SubAddrWrite; an empty register is a send byte of
		/// it). Returns the reply of a process call, else the data sent.
		/// </summary>
		private byte[] TransferSmbMasterMsg(IrdDevice.Register reg, byte[] data, IrdDevice ird_device, I2cAddress i2c_addr)
		{
			byte cmd = (byte) reg.SubAddrWrite;
			bool pec = ird_device.PecSupport;

			switch (reg.FormatOfRegister)
			{
				case IrdDevice.Register.Format.QUICK_CMD:
					m_master_smb.TransferData(new SmbMasterMessageQuickCommand(i2c_addr, true));
					break;

				case IrdDevice.Register.Format.EMPTY:
					m_master_smb.TransferData(new SmbMasterMessageSendByte(i2c_addr, cmd, pec));
					break;

				case IrdDevice.Register.Format.SEND_RECV_BYTE:
					m_master_smb.TransferData(new SmbMasterMessageSendByte(i2c_addr, data[0], pec));
					break;

				case IrdDevice.Register.Format.BYTE:
					m_master_smb.TransferData(new SmbMasterMessageWriteByte(i2c_addr, cmd, data[0], pec));
					break;

				case IrdDevice.Register.Format.WORD:
					m_master_smb.TransferData(new SmbMasterMessageWriteWord(i2c_addr, cmd, (ushort) (data[0] | (data[1] << 8)), pec));
					break;

				case IrdDevice.Register.Format.DWORD:
					m_master_smb.TransferData(new SmbMasterMessageWrite32(i2c_addr, cmd, (uint) (data[0] | (data[1] << 8) | (data[2] << 16) | (data[3] << 24)), pec));
					break;

				case IrdDevice.Register.Format.SMB_BLOCK:
					m_master_smb.TransferData(new SmbMasterMessageBlockWrite(i2c_addr, cmd, data, pec));
					break;

				case IrdDevice.Register.Format.SMB_PC:
					{
						SmbMasterMessageCmdProcessCall pc = new SmbMasterMessageCmdProcessCall(i2c_addr, cmd, (ushort) (data[0] | (data[1] << 8)), pec);
						m_master_smb.TransferData(pc);
						return new byte[] { (byte) pc.DataRx, (byte) (pc.DataRx >> 8) };
					}

				case IrdDevice.Register.Format.SMB_BLOCK_PC:
					{
						SmbMasterMessageBlockWriteRead pc = new SmbMasterMessageBlockWriteRead(i2c_addr, cmd, data, pec);
						m_master_smb.TransferData(pc);
						return pc.DataRx.ToArray();
					}

				default:
					throw new ExceptionIrdMaster(string.Format("{0} is not a supported value for IrdDevice::Register::format.", reg.FormatOfRegister));
			}
			return data;
		}
	}
}
