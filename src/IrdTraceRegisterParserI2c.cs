#if !LINUX_BUILD
using System;
using System.Collections.Generic;

namespace brabevex.I2cApi.DotNet
{
    internal sealed partial class IrdTraceRegisterParserI2c
    {
        // the list of messages to parse
        private readonly ParsedTracerMessageList m_msgs;

        // the IRD
        private readonly IrdMap m_ird_map;

        // the current known register for each I2C device (necessary to decode devices like autodetec chip with CURRENT_ADDRESS_READ)
        private readonly Dictionary<I2cAddress, object> m_current_reg;

        // this is used to speedup the SearchAddrPointer function, to avoid that the first TX message is being searched multiple times
        private readonly Dictionary<I2cAddress, int> m_no_tx_msg_in_front;

        public IrdTraceRegisterParserI2c(ParsedTracerMessageList msgs, IrdMap ird_map, HardwareInfo hwinfo)
        {
            m_msgs = msgs;
            m_current_reg = new Dictionary<I2cAddress, object>();
            m_no_tx_msg_in_front = new Dictionary<I2cAddress, int>();

            if (hwinfo.SoftwareLicenses.Ird)
            {
                m_ird_map = ird_map;
            }
            else
            {
                m_ird_map = new IrdMap();
            }
        }

        public IrdTraceRegisterDataContainer Parse(int combined_msg_index)
        {
            IrdTraceRegisterDataContainer parsed_msgs = null;

            m_msgs.MutexEnter();
            try
            {
                parsed_msgs = ParseBackend(combined_msg_index);
            }
            finally
            {
                m_msgs.MutexExit();
            }

            return parsed_msgs;
        }

        private IrdTraceRegisterDataContainer ParseBackend(int combined_msg_index)
        {
            m_current_reg.Clear();

            IrdTraceRegisterDataContainer parsed_msgs = new IrdTraceRegisterDataContainer();
            parsed_msgs.CombinedMsgIndex = combined_msg_index;

            parsed_msgs.ParsedMsgs = m_msgs.GetCompleteMessage(combined_msg_index);

            // before we parse the messages, we have to check the validity of this messages
            if (!IsMessageComplete(parsed_msgs.ParsedMsgs))
            {
                parsed_msgs.ParsedRegisters.Add(new IrdTraceRegisterError(IrdTraceRegisterError.Error.ERROR_MSG_INCOMPLETE, new I2cAddress(), ParsedTraceData.I2cAddressComplete.I2C_ADDRESS_MISSING));
                return parsed_msgs;
            }

            try
            {
                if (ParseQuickCommand(parsed_msgs.ParsedMsgs, parsed_msgs.ParsedRegisters))
                {
                    return parsed_msgs;
                }
            }
            catch (IrdTraceRegisterError e)
            {
                parsed_msgs.ParsedRegisters.Add(e);
                return parsed_msgs;
            }

            foreach (ParsedTraceDataBase msg in parsed_msgs.ParsedMsgs)
            {
                ParsedTraceData submsg = msg as ParsedTraceData;

                try
                {
                    switch (submsg.Direction)
                    {
                        case ParsedTraceData.DataDirection.DIRECTION_TX:
                            ParseTxSubmessage(submsg, parsed_msgs.ParsedRegisters);
                            break;

                        case ParsedTraceData.DataDirection.DIRECTION_RX:
                            ParseRxSubmessage(submsg, parsed_msgs.ParsedRegisters, combined_msg_index);
                            break;
                    }
                }
                catch (IrdTraceRegisterError e)
                {
                    parsed_msgs.ParsedRegisters.Add(e);
                }
            }

            return parsed_msgs;
        }

        private UInt32 ParseRegister(ParsedTraceData msg, IrdDevice ird, ref int current_msg_data_pos)
        {
            if (msg.Data.Length < ird.SubAddrWidth)
            {
                throw new IrdTraceRegisterError(IrdTraceRegisterError.Error.ERROR_SUB_ADDR_INCOMPLETE, msg.Address, msg.AddressComplete);
            }

            if (msg.NumberOfAckDataBytes < ird.SubAddrWidth)
            {
                throw new IrdTraceRegisterError(IrdTraceRegisterError.Error.ERROR_SUB_ADDR_NACK, msg.Address, msg.AddressComplete);
            }

            switch (ird.SubAddrWidth)
            {
                case 1:
                {
                    current_msg_data_pos += 1;
                    return msg.Data[0];
                }
                case 2:
                {
                    current_msg_data_pos += 2;

                    if (ird.SubAddrByteOrdering == IrdDevice.ByteOrdering.LITTLE_ENDIAN)
                    {
                        return (((UInt32)msg.Data[1]) << 8) | (UInt32)msg.Data[0];
                    }
                    else
                    {
                        return (((UInt32)msg.Data[0]) << 8) | (UInt32)msg.Data[1];
                    }
                }
                case 4:
                {
                    current_msg_data_pos += 4;

                    if (ird.SubAddrByteOrdering == IrdDevice.ByteOrdering.LITTLE_ENDIAN)
                    {
                        return (((((((UInt32)msg.Data[3]) << 8) | (UInt32)msg.Data[2]) << 8) | (UInt32)msg.Data[1]) << 8) | (UInt32)msg.Data[0];
                    }
                    else
                    {
                        return (((((((UInt32)msg.Data[0]) << 8) | (UInt32)msg.Data[1]) << 8) | (UInt32)msg.Data[2]) << 8) | (UInt32)msg.Data[3];
                    }
                }
            }

            throw new NotImplementedException("This width of the register pointer is not supported.");
        }

        private void ParseData(ParsedTraceData msg, IrdTraceRegisterData result, ref int current_msg_data_pos)
        {
            try
            {
                switch (result.RegIrd.FormatOfRegister)
                {
                    case IrdDevice.Register.Format.BYTE:
                    {
                        if (current_msg_data_pos >= msg.NumberOfAckDataBytes)
                        {
                            result.DataOk = false;
                        }
                            
                        //Byte is default init to { 0x00 }
                        result.Data = new Byte[1];

                        result.Data[0] = msg.Data[current_msg_data_pos];
                        current_msg_data_pos += 1;

                        break;
                    }

                    case IrdDevice.Register.Format.WORD:
                    {
                        if (current_msg_data_pos + 1 >= msg.NumberOfAckDataBytes)
                        {
                            result.DataOk = false;
                        }
                            
                        result.Data = new Byte[2];

                        for (int i = 0; i < 2; i++)
                        {
                            result.Data[i] = msg.Data[current_msg_data_pos];
                            current_msg_data_pos += 1;
                        }
                            
                        break;
                    }

                    case IrdDevice.Register.Format.DWORD:
                    {
                        if (current_msg_data_pos + 3 >= msg.NumberOfAckDataBytes)
                        {
                            result.DataOk = false;
                        }
                            
                        result.Data = new Byte[4];

                        for (int i = 0; i < 4; i++)
                        {
                            result.Data[i] = msg.Data[current_msg_data_pos];
                            current_msg_data_pos += 1;
                        }
                            
                        break;
                    }
                }
            }
            catch (IndexOutOfRangeException)
            {
                throw new IrdTraceRegisterError(IrdTraceRegisterError.Error.ERROR_DATA_INCOMPLETE, msg.Address, msg.AddressComplete);
            }
        }

        private void ParseTxSubmessage(ParsedTraceData msg, List<IrdTraceRegisterDataBase> results)
        {
            if (msg.AddressComplete != ParsedTraceData.I2cAddressComplete.I2C_ADDRESS_COMPLETE)
            {
                throw new IrdTraceRegisterError(IrdTraceRegisterError.Error.ERROR_I2C_ADDRESS, msg.Address, msg.AddressComplete);
            }

            if (msg.AddressStatus != ParsedTraceData.I2cAddressStatus.I2C_ADDRESS_OK)
            {
                if (!IsHighSpeedToken(msg))
                {
                    throw new IrdTraceRegisterError(IrdTraceRegisterError.Error.ERROR_I2C_ADDRESS, msg.Address, msg.AddressComplete);
                }
                else
                {
                    return;
                }
            }

            if (!m_ird_map.Contains(msg.Address))
            {
                throw new IrdTraceRegisterError(IrdTraceRegisterError.Error.ERROR_IRD_DESCRIPTION_NA, msg.Address, msg.AddressComplete);
            }

            IrdDevice ird_device = m_ird_map.GetIrdDevice(msg.Address);
            if (ird_device == null)
            {
                throw new IrdTraceRegisterError(IrdTraceRegisterError.Error.ERROR_IRD_DESCRIPTION_NA, msg.Address, msg.AddressComplete);
            }

            bool is_sendreceive = IsSendReceiveByte(msg, ird_device);

            bool break_out_while_loop_immediately = false;

            UInt32 reg = 0;
            int current_msg_data_pos = 0;

            if (!is_sendreceive)
            {
                reg = ParseRegister(msg, ird_device, ref current_msg_data_pos);

                if (current_msg_data_pos >= msg.Data.Length)
                {
                    break_out_while_loop_immediately = true;
                }
            }
            
            int current_msg_data_pos_old = current_msg_data_pos;

            while (!break_out_while_loop_immediately)
            {
                /* we process all available subaddresses if address is complete, address_status is ok, subaddress is available and is neither SEND_BECEIVE_BYTE nor CURRENT_ADDRESS_READ */
                IrdTraceRegisterData record = new IrdTraceRegisterData();
                
                record.Address = msg.Address;
                record.AddressComplete = msg.AddressComplete;
                record.TransferDirection = IrdTraceRegisterData.Direction.DIRECTION_TX;

                if (!is_sendreceive)
                {
                    record.Reg = reg;
                    record.RegIrd = ird_device.GetRegisterBySubAddrWrite(record.Reg);
                }
                else
                {
                    record.Reg = 0;
                    record.RegIrd = ird_device.GetSendReceiveByteRegister();
                }

                if (record.RegIrd == null)
                {
                    throw new IrdTraceRegisterError(IrdTraceRegisterError.Error.ERROR_SUB_ADDR_INVALID, msg.Address, msg.AddressComplete);
                }

                ParseData(msg, record, ref current_msg_data_pos);

                if (results != null)
                {
                    results.Add(record);
                }
                
                if (is_sendreceive)
                {
                    break;
                }
                    
                if (ird_device.AutoIncrement)
                {
                    reg = NextSubAddr(ird_device, reg);
                }

                if(current_msg_data_pos == current_msg_data_pos_old)
                {
                    // no parsing progress, we stop it here
                    break;
                }
                else
                {
                    current_msg_data_pos_old = current_msg_data_pos;
                }

                if (current_msg_data_pos >= msg.Data.Length)
                {
                    break;
                }
            }    

            if (results != null && current_msg_data_pos < msg.Data.Length)
            {
                results.Add(new IrdTraceRegisterError(IrdTraceRegisterError.Error.ERROR_ADDITIONAL_DATA, msg.Address, msg.AddressComplete));
            }

            if (!is_sendreceive)
            {
                m_current_reg[msg.Address] = reg;
            }
        }

        /// <summary>
        /// The sub-address after reg with auto increment; it wraps at the device's sub-address width.
        /// </summary>
        private static UInt32 NextSubAddr(IrdDevice ird_device, UInt32 reg)
        {
            reg = reg + 1;

            // handle overflow
            if (ird_device.SubAddrWidth == 1)
            {
                reg &= 0xFF;
            }
            else if (ird_device.SubAddrWidth == 2)
            {
                reg &= 0xFFFF;
            }
            return reg;
        }

        /// <summary>
        /// Reads from the device's current register pointer: set by a Tx part before, or found by
        /// SearchAddrPointer in earlier messages (not when combined_msg_index is -1).
        /// </summary>
        private void ParseRxSubmessage(ParsedTraceData msg, List<IrdTraceRegisterDataBase> results, int combined_msg_index)
        {
            if (msg.AddressComplete != ParsedTraceData.I2cAddressComplete.I2C_ADDRESS_COMPLETE)
            {
                throw new IrdTraceRegisterError(IrdTraceRegisterError.Error.ERROR_I2C_ADDRESS, msg.Address, msg.AddressComplete);
            }

            if (msg.AddressStatus != ParsedTraceData.I2cAddressStatus.I2C_ADDRESS_OK)
            {
                throw new IrdTraceRegisterError(IrdTraceRegisterError.Error.ERROR_I2C_ADDRESS, msg.Address, msg.AddressComplete);
            }

            IrdDevice ird_device = m_ird_map.Contains(msg.Address) ? m_ird_map.GetIrdDevice(msg.Address) : null;
            if (ird_device == null)
            {
                throw new IrdTraceRegisterError(IrdTraceRegisterError.Error.ERROR_IRD_DESCRIPTION_NA, msg.Address, msg.AddressComplete);
            }

            bool is_sendreceive = IsSendReceiveByte(msg, ird_device);

            UInt32 reg = 0;
            if (!is_sendreceive)
            {
                if (!m_current_reg.ContainsKey(msg.Address) && combined_msg_index >= 0)
                {
                    SearchAddrPointer(combined_msg_index, msg.Address);
                }

                if (!m_current_reg.ContainsKey(msg.Address))
                {
                    throw new IrdTraceRegisterError(IrdTraceRegisterError.Error.ERROR_SUB_ADDR_UNKNOWN, msg.Address, msg.AddressComplete);
                }
                reg = (UInt32)m_current_reg[msg.Address];
            }

            int current_msg_data_pos = 0;
            while (current_msg_data_pos < msg.Data.Length)
            {
                IrdTraceRegisterData record = new IrdTraceRegisterData();

                record.Address = msg.Address;
                record.AddressComplete = msg.AddressComplete;
                record.TransferDirection = IrdTraceRegisterData.Direction.DIRECTION_RX;
                record.Reg = reg;
                record.RegIrd = is_sendreceive ? ird_device.GetSendReceiveByteRegister() : ird_device.GetRegisterBySubAddrRead(reg);

                if (record.RegIrd == null)
                {
                    throw new IrdTraceRegisterError(IrdTraceRegisterError.Error.ERROR_SUB_ADDR_INVALID, msg.Address, msg.AddressComplete);
                }

                int current_msg_data_pos_old = current_msg_data_pos;
                ParseData(msg, record, ref current_msg_data_pos);

                if (results != null)
                {
                    results.Add(record);
                }

                if (is_sendreceive || current_msg_data_pos == current_msg_data_pos_old)
                {
                    // no parsing progress, we stop it here
                    break;
                }

                if (ird_device.AutoIncrement)
                {
                    reg = NextSubAddr(ird_device, reg);
                }
            }

            if (results != null && current_msg_data_pos < msg.Data.Length)
            {
                results.Add(new IrdTraceRegisterError(IrdTraceRegisterError.Error.ERROR_ADDITIONAL_DATA, msg.Address, msg.AddressComplete));
            }

            if (!is_sendreceive)
            {
                m_current_reg[msg.Address] = reg;
            }
        }

        private void SearchAddrPointer(int combined_msg_index, I2cAddress i2c_addr)
        {
            ParsedTraceData psd;

            int msg_index = combined_msg_index - 1;

            // getting the lower bound
            int lower_bound;

            if (m_no_tx_msg_in_front.ContainsKey(i2c_addr))
            {
                lower_bound = m_msgs.GetTracerMessageList().CombinedStartReferences.GetLowerBound(m_no_tx_msg_in_front[i2c_addr]);

                if (lower_bound == -1)
                {
                    lower_bound = 0;
                }
            }
            else
            {
                lower_bound = 0;
            }

            int tx_index = -1;
            int search_index = msg_index;

            if (msg_index >= lower_bound)
            {
                while (true)
                {
                    ParsedTraceDataBase[] parsed_msgs = m_msgs.GetCompleteMessage(search_index);
                    for (int submsg_index = 0; submsg_index < parsed_msgs.Length; submsg_index++)
                    {
                        psd = parsed_msgs[submsg_index] as ParsedTraceData;
                        if (psd != null)
                        {
                            if (psd.Direction != ParsedTraceData.DataDirection.DIRECTION_RX && psd.Address == i2c_addr)
                            {
                                /* found valid TX submessage */
                                tx_index = search_index;
                                break;
                            }
                        }
                        else
                        {
                            ParsedTraceDataError psd_err = parsed_msgs[submsg_index] as ParsedTraceDataError;
                            if (psd_err.Error == ParsedTraceDataError.ErrorType.TRACER_RESTARTED)
                            {
                                return;
                            }
                        }
                    }
                    if (tx_index != -1)
                    {
                        break;
                    }

                    search_index = search_index - 1;
                    if (search_index < lower_bound)
                    {
                        break;
                    }
                }
            }

            if (tx_index == -1)
            {
                if (msg_index > lower_bound)
                {
                    m_no_tx_msg_in_front[i2c_addr] = m_msgs.GetTracerMessageList().CombinedStartReferences[msg_index];
                }
            }
            else
            {
                /* we reparse the TX data we have found, to restore the correct value for m_current_reg (the content of the result from parsing is ignored) */
                for (int i = tx_index; i < combined_msg_index; i++)
                {
                    ParsedTraceDataBase[] parsed_msgs = m_msgs.GetCompleteMessage(i);
                    foreach (ParsedTraceDataBase submsg in parsed_msgs)
                    {
                        psd = submsg as ParsedTraceData;
                        if (psd != null && psd.Address == i2c_addr)
                        {
                            try
                            {
                                switch (psd.Direction)
                                {
                                    case ParsedTraceData.DataDirection.DIRECTION_TX:
                                        ParseTxSubmessage(psd, null);
                                        break;

                                    case ParsedTraceData.DataDirection.DIRECTION_RX:
                                        ParseRxSubmessage(psd, null, -1);
                                        break;
                                }
                            }
                            catch (Exception)
                            {
                                return;
                            }
                        }
                    }
                }
            }
        }

        private bool ParseQuickCommand(ParsedTraceDataBase[] msgs, List<IrdTraceRegisterDataBase> results)
        {
            if (msgs.Length != 1) return false;

            ParsedTraceData submsg = msgs[0] as ParsedTraceData;

            if (!submsg.StartCond) return false;
            if (!submsg.StopCond) return false;

            if (submsg.Data.Length > 0) return false;

            if (submsg.AddressComplete != ParsedTraceData.I2cAddressComplete.I2C_ADDRESS_COMPLETE)
            {
                throw new IrdTraceRegisterError(IrdTraceRegisterError.Error.ERROR_I2C_ADDRESS, submsg.Address, submsg.AddressComplete);
            }

            if (submsg.AddressStatus != ParsedTraceData.I2cAddressStatus.I2C_ADDRESS_OK)
            {
                if (!IsHighSpeedToken(submsg))
                {
                    throw new IrdTraceRegisterError(IrdTraceRegisterError.Error.ERROR_I2C_ADDRESS, submsg.Address, submsg.AddressComplete);
                }
                else
                {
                    return false;
                }
            }

            if (!m_ird_map.Contains(submsg.Address))
            {
                throw new IrdTraceRegisterError(IrdTraceRegisterError.Error.ERROR_IRD_DESCRIPTION_NA, submsg.Address, submsg.AddressComplete);
            }

            IrdDevice ird_device = m_ird_map.GetIrdDevice(submsg.Address);
            if (ird_device == null)
            {
                throw new IrdTraceRegisterError(IrdTraceRegisterError.Error.ERROR_IRD_DESCRIPTION_NA, submsg.Address, submsg.AddressComplete);
            }

            IrdDevice.Register reg_irdevice = ird_device.GetQuickCommandRegister();
            if (reg_irdevice == null)
            {
                return false;
            }

            IrdTraceRegisterData record = new IrdTraceRegisterData();
            record.Address = submsg.Address;
            record.AddressComplete = submsg.AddressComplete;

            switch (submsg.Direction)
            {
                case ParsedTraceData.DataDirection.DIRECTION_TX:
                    record.TransferDirection = IrdTraceRegisterData.Direction.DIRECTION_TX;
                    break;

                case ParsedTraceData.DataDirection.DIRECTION_RX:
                    record.TransferDirection = IrdTraceRegisterData.Direction.DIRECTION_RX;
                    break;
            }

            record.Reg = 0;
            record.RegIrd = reg_irdevice;

            results.Add(record);

            return true;
        }

        private bool IsSendReceiveByte(ParsedTraceData msg, IrdDevice ird_device)
        {
            if (!msg.StartCond) return false;
            if (msg.Data.Length != 1) return false;

            return (ird_device.GetSendReceiveByteRegister() != null);
        }

        private bool IsMessageComplete(ParsedTraceDataBase[] msgs)
        {
            // the simple check
            int length = msgs.Length;
            if (length < 1)
            {
                return false;
            }

            if (!(msgs[0] as ParsedTraceData).StartCond)
            {
                return false;
            }

            if (!(msgs[length - 1] as ParsedTraceData).StopCond)
            {
                return false;
            }

            return true;
        }

        private bool IsHighSpeedToken(ParsedTraceData msg)
        {
            if (msg.Speed != ParsedTraceData.BusSpeed.HIGH_SPEED)
            {
                return false;
            }

            if (msg.Data.Length > 0)
            {
                return false;
            }

            return !msg.StopCond;
        }
    }
}
#endif
