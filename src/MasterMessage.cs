/*
 * Defines the message objects for a raw I2C master and for an SMBus master, plus the SmbMaster
 * class that runs SMBus and PMBus messages on a native master built from a board. MasterMessage
 * keeps a cloned address and a byte list. Its Tx and Rx subclasses use that list for sent or
 * received bytes, and MasterMessageList groups messages for one I2C transfer.
 * SmbMaster.TransferData(SmbMasterMessage) picks a typed overload from the message's runtime type.
 * Each typed overload goes through Run, which rejects use after disposal and turns a
 * NativeException into a managed exception, and read overloads write the reply back into the
 * message object. Once Dispose or the finalizer has run, the native master is null and every later
 * transfer throws ObjectDisposedException.
 */
using System;
using System.Collections.Generic;
using brabevex.I2cApi;
using brabevex.I2cApi.Cpp;

namespace brabevex.I2cApi.DotNet
{
	/// <summary>
	/// The address is cloned when the message is built and whenever Address is set, so later edits
	/// to the caller's I2cAddress do not change the message; Data, by contrast, is handed out as
	/// the live list.
	/// </summary>
	public abstract class MasterMessage : ICloneable, IDisposable
	{
		private  bool m_weak_termination;
		private I2cAddress m_i2c_address;     ///<7-bit I2c address
		/// <summary>
		/// Readonly only fixes the list reference; the Data property returns this same list, so
		/// callers add, clear or read bytes in place.
		/// </summary>
		private readonly List<byte> m_data;

		protected MasterMessage(I2cAddress i2c_address, IEnumerable<byte> data)
		{
			// A null address throws here through the Clone call, before any data is copied.
			m_i2c_address = i2c_address.Clone() as I2cAddress;
			// The sequence is copied into a new list, so the message never shares storage with the
			// caller's collection.
			m_data = new List<byte>(data);
		}

		protected MasterMessage(I2cAddress i2c_address)
		{
			m_i2c_address = i2c_address.Clone() as I2cAddress;
			m_data = new List<byte>();
		}

		protected MasterMessage()
		{
			// The parameterless path starts from a default I2cAddress; callers such as IrdMasterRx
			// set Address afterwards.
			m_i2c_address = new I2cAddress();
			m_data = new List<byte>();
		}

		protected virtual void Dispose(bool disposing)
		{
			// no resources to release
		}

		public abstract object Clone();

		public I2cAddress Address
		{
			// Unlike SmbMasterMessage.Address, this getter returns the stored instance itself, so
			// mutating the returned object changes the message's address.
			get { return (m_i2c_address); }
			// The setter stores a clone, so assigning null throws and the assigned object stays
			// independent of the message.
			set { m_i2c_address = (I2cAddress)value.Clone(); }
		}
		// Send or Rec data
		public List<byte> Data { get { return m_data; } }

		/// <summary>
		/// The flag is only stored here; both subclasses copy it in Clone.
		/// </summary>
		public bool WeakTermination { get { return (m_weak_termination); } set { m_weak_termination = value; } }

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

	}

	/// <summary>
	/// For a write, Data holds the bytes to send; BytesTransferred is a plain settable counter that
	/// starts at 0.
	/// </summary>
	public sealed class MasterMessageTx : MasterMessage
	{
		uint m_bytes_transferred;                            
		public MasterMessageTx(I2cAddress addr, IEnumerable<byte> data): base(addr, data)
			{
				m_bytes_transferred = 0;
			}

		public MasterMessageTx()
		{
			m_bytes_transferred = 0;
		}


		public override object Clone()
		{
			// Passing Address and Data to the constructor makes the base clone the address and
			// copy the bytes, so the clone shares neither with this message.
			MasterMessageTx ret = new MasterMessageTx(Address, Data);
			ret.m_bytes_transferred = m_bytes_transferred;
			ret.WeakTermination = WeakTermination;

			return ret;
		}
		public uint BytesTransferred { get { return m_bytes_transferred; } set { m_bytes_transferred = value; } }
	}

	/// <summary>
	/// NumberOfBytes sets how many bytes to read, and the bytes received land in the inherited Data
	/// list.
	/// </summary>
	public sealed class MasterMessageRx : MasterMessage
	{
		uint m_number_bytes;

		public MasterMessageRx(I2cAddress addr, uint number_bytes)
			: base(addr)
			{
				// number of bytes to receive
				m_number_bytes = number_bytes;
			}

		/// <summary>
		/// Starts with a default address and 0 requested bytes; IrdMasterRx sets Address and
		/// NumberOfBytes after construction.
		/// </summary>
		public MasterMessageRx()
		{
			m_number_bytes = 0;
		}


		public override object Clone()
		{
			MasterMessageRx ret;
			uint num_bytes = m_number_bytes;
			ret = new MasterMessageRx(Address, num_bytes);
			// The clone keeps both the requested count and any bytes already received.
			ret.Data.AddRange(Data);
			ret.WeakTermination = WeakTermination;

			return ret;
		}
		/// <summary>
		/// Derived from Data rather than stored: with NumberOfBytes = 4 and Data holding 2 bytes,
		/// this returns 2.
		/// </summary>
		public uint BytesTransferred { get { return (uint)Data.Count; } }

		public uint NumberOfBytes { get { return m_number_bytes; } set { m_number_bytes = value; } }
	}

	/// <summary>
	/// Holds the messages sent by one Master.TransferData call; IrdMasterRx puts an optional
	/// sub-address write first and the read after it, so the read sits at index 1 when a write is
	/// present and at index 0 otherwise.
	/// </summary>
	public sealed class MasterMessageList : List<MasterMessage>
	{
		public MasterMessageList()
		{
		}
	}

	/////////////////////////////////////////
	// SMB Formatted Messages
	////////////////////////////////////////

	public sealed partial class SmbMaster : IDisposable
	{
		/// <summary>
		/// Null means released; CheckDisposed and ReleaseMaster both depend on that.
		/// </summary>
		CSmbMaster m_smb_master;

		public unsafe SmbMaster(Board board)
		{
			// @@CppMaster is initialized and ready for communications.
			m_smb_master = new CSmbMaster(board.CppBoard); 
		} // end SmbMaster(board)

		/// <summary>
		/// The finalizer path releases the native master through Dispose(false).
		/// </summary>
		~SmbMaster()
		{
			Dispose(false);
		} // end ~SmbMaster()

		private void Destroy()
		{
			ReleaseMaster();
		}

		/// <summary>
		/// Setting the field to null after disposing makes a second release find null and skip the
		/// native Dispose.
		/// </summary>
		private void ReleaseMaster()
		{
			if (m_smb_master != null)
			{
				m_smb_master.Dispose();
			}
			m_smb_master = null;
		}

		/// <summary>
		/// Only the four PMBus byte and word types are tried; a message of any other type returns
		/// without a transfer or an error.
		/// </summary>
		public void TransferData(PmbusMasterMessage msg)
		{
			// Attention Dynamic cast in C# 
			PmbusMasterMessageWriteByte pmb_w_b = msg as PmbusMasterMessageWriteByte;
			if (pmb_w_b != null)
			{
				TransferData(pmb_w_b);
			}
			else
			{


				PmbusMasterMessageReadByte pmb_r_b = msg as PmbusMasterMessageReadByte;
				if (pmb_r_b != null)
				{
					TransferData(pmb_r_b);
				}
				else
				{
					PmbusMasterMessageWriteWord pmb_w_w = msg as PmbusMasterMessageWriteWord;
					if (pmb_w_w != null)
					{
						TransferData(pmb_w_w);
					}
					else
					{
						PmbusMasterMessageReadWord pmb_r_w = msg as PmbusMasterMessageReadWord;
						if (pmb_r_w != null)
						{
							TransferData(pmb_r_w);
						}
					}
				}
			}
		} // end TransferData(PmbusMasterMessage msg)

		/// <summary>
		/// Each cast variable has the concrete type, so the inner TransferData call binds to the
		/// matching typed overload instead of recursing here; a type that matches no branch returns
		/// silently. IrdMasterRx sends all its SMBus reads through this method.
		/// </summary>
		public void TransferData(SmbMasterMessage msg)
		{
			SmbMasterMessageQuickCommand smb_qc = msg as SmbMasterMessageQuickCommand;
			if (smb_qc != null)
			{
				TransferData(smb_qc);
			}
			else
			{
				SmbMasterMessageSendByte smb_s_b = msg as SmbMasterMessageSendByte;
				if (smb_s_b != null)
				{
					TransferData(smb_s_b);
				}
				else
				{
					SmbMasterMessageReceiveByte smb_r_b = msg as SmbMasterMessageReceiveByte;
					if (smb_r_b != null)
					{
						TransferData(smb_r_b);
					}
					else
					{
						SmbMasterMessageWriteByte smb_c_w_b = msg as SmbMasterMessageWriteByte;
						if (smb_c_w_b != null)
						{
							TransferData(smb_c_w_b);
						}
						else
						{
							SmbMasterMessageReadByte smb_c_r_b = msg as SmbMasterMessageReadByte;
							if (smb_c_r_b != null)
							{
								TransferData(smb_c_r_b);
							}
							else
							{
								SmbMasterMessageWriteWord smb_c_w_w = msg as SmbMasterMessageWriteWord;
								if (smb_c_w_w != null)
								{
									TransferData(smb_c_w_w);
								}
								else
								{
									SmbMasterMessageReadWord smb_c_r_w = msg as SmbMasterMessageReadWord;
									if (smb_c_r_w != null)
									{
										TransferData(smb_c_r_w);
									}
									else
									{
										SmbMasterMessageWrite32 smb_c_w_d = msg as SmbMasterMessageWrite32;
										if (smb_c_w_d != null)
										{
											TransferData(smb_c_w_d);
										}
										else
										{
											SmbMasterMessageRead32 smb_c_r_d = msg as SmbMasterMessageRead32;
											if (smb_c_r_d != null)
											{
												TransferData(smb_c_r_d);
											}
											else
											{
												SmbMasterMessageWrite64 smb_c_w_l = msg as SmbMasterMessageWrite64;
												if (smb_c_w_l != null)
												{
													TransferData(smb_c_w_l);
												}
												else
												{
													SmbMasterMessageRead64 smb_c_r_l = msg as SmbMasterMessageRead64;
													if (smb_c_r_l != null)
													{
														TransferData(smb_c_r_l);
													}
													else
													{
														SmbMasterMessageCmdProcessCall smb_p_b = msg as SmbMasterMessageCmdProcessCall;
														if (smb_p_b != null)
														{
															TransferData(smb_p_b);
														}
														else
														{
															SmbMasterMessageBlockWrite smb_b_w = msg as SmbMasterMessageBlockWrite;
															if (smb_b_w != null)
															{
																TransferData(smb_b_w);
															}
															else
															{
																SmbMasterMessageBlockRead smb_b_r = msg as SmbMasterMessageBlockRead;
																if (smb_b_r != null)
																{
																	TransferData(smb_b_r);
																}
																else
																{
																	SmbMasterMessageBlockWriteRead smb_b_w_r = msg as SmbMasterMessageBlockWriteRead;
																	if (smb_b_w_r != null)
																	{
																		TransferData(smb_b_w_r);
																	}
																	else
																	{
																		SmbMasterMessageHostNotify smb_h = msg as SmbMasterMessageHostNotify;
																		if (smb_h != null)
																		{
																			TransferData(smb_h);
																		}
																	}
																}
															}
														}
													}
												}
											}
										}
									}
								}
							}
						}
					}
				}
			}
		} // end TransferData(SmbMasterMessage msg)

		private void CheckDisposed()
		{
			if (m_smb_master == null)
			{
				// The full type name goes into the exception, so a transfer after disposal reports
				// which class was used.
				throw new ObjectDisposedException(GetType().FullName);
			}
		}

		/// <summary>
		/// Runs one message on the native SMBus master, turning a native error into its managed
		/// exception.
		/// </summary>
		private void Run(Action transfer)
		{
			// Checking first gives an ObjectDisposedException instead of a NullReferenceException
			// from the null native master inside the lambda.
			CheckDisposed();
			try
			{
				transfer();
			}
			catch (NativeException e)
			{
				// Only NativeException is mapped; any other exception from the transfer propagates
				// unchanged.
				throw ExceptionMapping.ToManaged(e);
			}
		}

		public void TransferData(SmbMasterMessageQuickCommand msg)
		{
			// The quick command carries just the direction bit in TxDirection, with no data byte
			// and no PEC.
			Run(() => m_smb_master.QuickCommand(msg.Address.Address, msg.TxDirection));
		}

		public void TransferData(SmbMasterMessageSendByte msg)
		{
			Run(() => m_smb_master.SendByte(msg.Address.Address, msg.Data, msg.WithPec));
		}

		public void TransferData(SmbMasterMessageReceiveByte msg)
		{
			// The reply is assigned inside the lambda, so if the native call throws, msg.Data
			// keeps its previous value.
			Run(() => msg.Data = m_smb_master.ReceiveByte(msg.Address.Address, msg.WithPec));
		}

		public void TransferData(SmbMasterMessageWriteByte msg)
		{
			// The command byte is wrapped in a one-element array, and the count 1 is the data
			// width in bytes.
			Run(() => m_smb_master.WriteCommand(msg.Address.Address, new byte[] { msg.Command }, msg.Data, 1, msg.WithPec));
		}

		public void TransferData(SmbMasterMessageReadByte msg)
		{
			// The width argument asks for one byte, and the cast keeps the low 8 bits of the
			// returned value.
			Run(() => msg.Data = (byte) m_smb_master.ReadCommand(msg.Address.Address, new byte[] { msg.Command }, 1, msg.WithPec));
		}

		public void TransferData(SmbMasterMessageWriteWord msg)
		{
			Run(() => m_smb_master.WriteCommand(msg.Address.Address, new byte[] { msg.Command }, msg.Data, 2, msg.WithPec));
		}

		public void TransferData(SmbMasterMessageReadWord msg)
		{
			// The cast keeps the low 16 bits; IrdMasterRx later splits this value low byte first,
			// so 0x1234 becomes bytes 0x34, 0x12.
			Run(() => msg.Data = (ushort) m_smb_master.ReadCommand(msg.Address.Address, new byte[] { msg.Command }, 2, msg.WithPec));
		}

		public void TransferData(SmbMasterMessageWrite32 msg)
		{
			Run(() => m_smb_master.WriteCommand(msg.Address.Address, new byte[] { msg.Command }, msg.Data, 4, msg.WithPec));
		}

		public void TransferData(SmbMasterMessageRead32 msg)
		{
			// The width 4 requests a 32-bit value; IrdMasterRx splits it into four bytes, least
			// significant first.
			Run(() => msg.Data = (uint) m_smb_master.ReadCommand(msg.Address.Address, new byte[] { msg.Command }, 4, msg.WithPec));
		}

		public void TransferData(SmbMasterMessageWrite64 msg)
		{
			Run(() => m_smb_master.WriteCommand(msg.Address.Address, new byte[] { msg.Command }, msg.Data, 8, msg.WithPec));
		}

		public void TransferData(SmbMasterMessageRead64 msg)
		{
			Run(() => msg.Data = m_smb_master.ReadCommand(msg.Address.Address, new byte[] { msg.Command }, 8, msg.WithPec));
		}

		public void TransferData(SmbMasterMessageCmdProcessCall msg)
		{
			// DataTx is sent with the command, and the device's reply is stored in DataRx.
			Run(() => msg.DataRx = m_smb_master.ProcessCall(msg.Address.Address, msg.Command, msg.DataTx, msg.WithPec));
		}

		public void TransferData(SmbMasterMessageBlockWrite msg)
		{
			// ToArray takes a snapshot of Data as it is when the transfer runs.
			Run(() => m_smb_master.BlockWrite(msg.Address.Address, msg.Command, msg.Data.ToArray(), msg.WithPec));
		}

		public void TransferData(SmbMasterMessageBlockRead msg)
		{
			Run(() =>
			{
				// The read happens before Clear, so a failed read leaves the old Data in place.
				byte[] data = m_smb_master.BlockRead(msg.Address.Address, msg.Command, msg.WithPec);
				// Clearing first makes Data hold only this reply instead of appending it to an
				// earlier one.
				msg.Data.Clear();
				msg.Data.AddRange(data);
			});
		}

		public void TransferData(SmbMasterMessageBlockWriteRead msg)
		{
			Run(() =>
			{
				byte[] data = m_smb_master.BlockWriteRead(msg.Address.Address, msg.Command, msg.DataTx.ToArray(), msg.WithPec);
				// DataRx is replaced the same way, while DataTx is left as sent.
				msg.DataRx.Clear();
				msg.DataRx.AddRange(data);
			});
		}

		public void TransferData(SmbMasterMessageHostNotify msg)
		{
			Run(() => m_smb_master.HostNotify(msg.Address.Address, msg.Data));
		}

		/// <summary>
		/// PMBus messages send the command extension byte before the command.
		/// </summary>
		public void TransferData(PmbusMasterMessageWriteByte msg)
		{
			Run(() => m_smb_master.WriteCommand(msg.Address.Address, new byte[] { msg.CommandExtension, msg.Command }, msg.Data, 1, msg.WithPec));
		}

		public void TransferData(PmbusMasterMessageReadByte msg)
		{
			// The two-byte command array puts the extension byte first, and the one-byte read is
			// cast to byte as in the SMBus read.
			Run(() => msg.Data = (byte) m_smb_master.ReadCommand(msg.Address.Address, new byte[] { msg.CommandExtension, msg.Command }, 1, msg.WithPec));
		}

		public void TransferData(PmbusMasterMessageWriteWord msg)
		{
			Run(() => m_smb_master.WriteCommand(msg.Address.Address, new byte[] { msg.CommandExtension, msg.Command }, msg.Data, 2, msg.WithPec));
		}

		public void TransferData(PmbusMasterMessageReadWord msg)
		{
			Run(() => msg.Data = (ushort) m_smb_master.ReadCommand(msg.Address.Address, new byte[] { msg.CommandExtension, msg.Command }, 2, msg.WithPec));
		}

		/// <summary>
		/// Both branches end in ReleaseMaster; the managed path simply reaches it through Destroy.
		/// </summary>
		protected void Dispose(bool disposing)
		{
			if (disposing)
			{
				Destroy();
			}
			else
			{
				//
				// Release unmanaged resources.
				//
				ReleaseMaster();
			}
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

	} // end class SmbMaster

	#region SMBus Message Types
	/// <summary>
	/// The base for SMBus messages; the address is checked by VerifySMBAddress on every assignment,
	/// including construction, and reads return a copy.
	/// </summary>
	public abstract class SmbMasterMessage : ICloneable, IDisposable
	{
		private I2cAddress m_i2c_address;

		public abstract object Clone();

		public I2cAddress Address
		{
			// The getter returns a fresh clone on each read, so msg.Address.X = y changes only
			// that copy; assign a whole address to change the message.
			get { return m_i2c_address.Clone() as I2cAddress; }
			set
			{
				// Verification runs before storing, so if it throws, the previous address stays in
				// place.
				value.VerifySMBAddress();
				m_i2c_address = value.Clone() as I2cAddress;
			}
		}

		protected SmbMasterMessage(I2cAddress i2c_address)
		{
			// Going through the setter applies the same verification and cloning to the
			// constructor argument.
			Address = i2c_address;
		}

		protected virtual void Dispose(bool disposing)
		{
			// no resources to release
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
	}
	/**
	* \class @@SmbMasterMessageQuickCommand SmbMasterMessageQuickCommand.h "SmbMasterMessageQuickCommand.h"
	* An SMB basic master message formatted as per page 46 of the
	*  @htmlonly
	*  <a href="http://smbus.org/specs/smbus20.pdf" target="_blank">Smbus Spec Version 2.0: August 3, 2000</a>
	*  @endhtmlonly
	*/
	public sealed class SmbMasterMessageQuickCommand : SmbMasterMessage
	{
		private bool m_tx_direction;                            //!< The direction of a read command.

		public SmbMasterMessageQuickCommand(I2cAddress i2c_address, bool tx_direction)
			: base(i2c_address)
		{
			m_tx_direction = tx_direction;
		}

		/// <summary>
		/// With no arguments, TxDirection defaults to true.
		/// </summary>
		public SmbMasterMessageQuickCommand()
			: base(new I2cAddress())
		{
			// Tx direction are defaulted to its true value
			m_tx_direction = true;
		}

		public override object Clone()
		{
			SmbMasterMessageQuickCommand ret = new SmbMasterMessageQuickCommand();
			// Assigning Address clones twice, once in the getter and once in the setter, and runs
			// the verification again on the copy.
			ret.Address = Address;
			ret.m_tx_direction = m_tx_direction;
			return ret as Object;
		}


		public bool TxDirection { get { return m_tx_direction; } set { m_tx_direction = value; } }
	}
	/**
	* \class @@SmbMasterMessageSendByte SmbMasterMessageSendByte.h "SmbMasterMessageSendByte.h"
	* An SMB basic master message formatted as per page 46 of the
	*  @htmlonly
	*  <a href="http://smbus.org/specs/smbus20.pdf" target="_blank">Smbus Spec Version 2.0: August 3, 2000</a>
	*  @endhtmlonly
	*/
	public sealed class SmbMasterMessageSendByte : SmbMasterMessage
	{
		private byte m_data;                                   //!< The data to be sent over the write transaction
		private bool m_with_pec;                                     //!< The desired pec behavior

		public SmbMasterMessageSendByte(I2cAddress i2c_address, byte data, bool with_pec)
			: base(i2c_address)
		{
			m_data = data;
			m_with_pec = with_pec;
		}

		public SmbMasterMessageSendByte()
			: base(new I2cAddress())
		{
			m_data = 0;
			m_with_pec = false;
		}


		public override object Clone()
		{
			SmbMasterMessageSendByte ret = new SmbMasterMessageSendByte();
			ret.Address = Address;
			ret.m_data = m_data;
			ret.m_with_pec = m_with_pec;
			return ret as Object;
		}
		/// <summary>
		/// The byte sent by SmbMaster.SendByte; it is settable, so the same message can be reused
		/// with a new value.
		/// </summary>
		public byte Data { get { return m_data; } set { m_data = value; } }

		public bool WithPec { get { return m_with_pec; } set { m_with_pec = value; } }
	}
	/**
	* \class @@SmbMasterMessageReceiveByte SmbMasterMessageReceiveByte.h "SmbMasterMessageReceiveByte.h"
	* An SMB basic master message formatted as per page 46 of the
	*  @htmlonly
	*  <a href="http://smbus.org/specs/smbus20.pdf" target="_blank">Smbus Spec Version 2.0: August 3, 2000</a>
	*  @endhtmlonly
	*/
	public sealed class SmbMasterMessageReceiveByte : SmbMasterMessage
	{
		/// <summary>
		/// Filled by SmbMaster.TransferData for a receive byte and read by IrdMasterRx as a
		/// one-byte register.
		/// </summary>
		private byte m_data;                                   //!< The data received over the read transaction
		private bool m_with_pec;                                     //!< The desired pec behavior

		public SmbMasterMessageReceiveByte(I2cAddress i2c_address, bool with_pec)
			: base(i2c_address)
		{
			m_with_pec = with_pec;
		}

		public SmbMasterMessageReceiveByte()
			: base(new I2cAddress())
		{
			m_with_pec = false;
		}


		public override object Clone()
		{
			SmbMasterMessageReceiveByte ret = new SmbMasterMessageReceiveByte();
			ret.Address = Address;
			// The clone also copies the received byte, so it carries the result of an earlier
			// transfer.
			ret.m_data = m_data;
			ret.m_with_pec = m_with_pec;
			return ret as Object;
		}
		public byte Data { get { return m_data; } set { m_data = value; } }

		public bool WithPec { get { return m_with_pec; } set { m_with_pec = value; } }

	}
	/**
	* \class @@SmbMasterMessageCmd SmbMasterMessageCmd.h "SmbMasterMessageCmd.h"
	* An SMB basic master message formatted as per page 47 of the
	*  @htmlonly
	*  <a href="http://smbus.org/specs/smbus20.pdf" target="_blank">Smbus Spec Version 2.0: August 3, 2000</a>
	*  @endhtmlonly
	*/
	public abstract class SmbMasterMessageCmd : SmbMasterMessage
	{
		private byte m_cmd;                                //!< The command to send master.
		private bool m_with_pec;                                     //!< The desired pec behavior

		/// <summary>
		/// SmbMaster sends this as a one-element command array; IrdMasterRx fills it from the low
		/// byte of the register's read sub-address.
		/// </summary>
		public byte Command { get { return m_cmd; } set { m_cmd = value; } }

		public bool WithPec { get { return m_with_pec; } set { m_with_pec = value; } }

		protected SmbMasterMessageCmd(I2cAddress i2c_address, byte cmd, bool with_pec)
			: base(i2c_address)
		{
			m_cmd = cmd;
			m_with_pec = with_pec;
		}
	}
	/**
	* \class @@SmbMasterMessageCmdByte SmbMasterMessageCmdByte.h "SmbMasterMessageCmdByte.h"
	* An SMB basic master message formatted as per page 47 of the
	*  @htmlonly
	*  <a href="http://smbus.org/specs/smbus20.pdf" target="_blank">Smbus Spec Version 2.0: August 3, 2000</a>
	*  @endhtmlonly
	*/
	public abstract class SmbMasterMessageCmdByte : SmbMasterMessageCmd
	{
		/// <summary>
		/// For a write this byte is sent; for a read it starts at 0 and SmbMaster overwrites it
		/// with the reply.
		/// </summary>
		private byte m_data;//!< The data to write or read from the device

		public byte Data { get { return m_data; } set { m_data = value; } }

		protected SmbMasterMessageCmdByte(I2cAddress i2c_address, byte cmd, byte data, bool with_pec)
			: base(i2c_address, cmd, with_pec)
		{
			m_data = data;
		}
	}
	/**
	* \class @@SmbMasterMessageWriteByte SmbMasterMessageWriteByte.h "SmbMasterMessageWriteByte.h"
	* An SMB basic master message formatted as per page 47 of the
	*  @htmlonly
	*  <a href="http://smbus.org/specs/smbus20.pdf" target="_blank">Smbus Spec Version 2.0: August 3, 2000</a>
	*  @endhtmlonly
	*/
	public sealed class SmbMasterMessageWriteByte : SmbMasterMessageCmdByte
	{
		public SmbMasterMessageWriteByte(I2cAddress i2c_address, byte cmd, byte data, bool with_pec)
			: base(i2c_address, cmd, data, with_pec)
		{
		}

		public SmbMasterMessageWriteByte()
			: base(new I2cAddress(), 0, 0, false)
		{
		}


		public override object Clone()
		{
			SmbMasterMessageWriteByte ret = new SmbMasterMessageWriteByte();

			ret.Address = Address;
			ret.Command = Command;
			ret.Data = Data;
			ret.WithPec = WithPec;
			
			return (ret as Object);
		}

	}
	/**
	* \class @@SmbMasterMessageReadByte SmbMasterMessageReadByte.h "SmbMasterMessageReadByte.h"
	* An SMB basic master message formatted as per page 48 of the
	*  @htmlonly
	*  <a href="http://smbus.org/specs/smbus20.pdf" target="_blank">Smbus Spec Version 2.0: August 3, 2000</a>
	*  @endhtmlonly
	*/
	public sealed class SmbMasterMessageReadByte : SmbMasterMessageCmdByte
	{
		/// <summary>
		/// Data starts at 0 until SmbMaster fills it from the device.
		/// </summary>
		public SmbMasterMessageReadByte(I2cAddress i2c_address, byte cmd, bool with_pec)
			: base(i2c_address, cmd, 0, with_pec)
		{
		}

		public SmbMasterMessageReadByte()
			: base(new I2cAddress(), 0, 0, false)
		{
		}


		public override object Clone()
		{
			SmbMasterMessageReadByte ret = new SmbMasterMessageReadByte();

			ret.Address = Address;
			ret.Command = Command;
			// Copying Data means a clone of a completed read keeps the value that was read.
			ret.Data = Data;
			ret.WithPec = WithPec;

			return (ret as Object);
		}
	}
	/**
	* \class @@SmbMasterMessageCmdWord SmbMasterMessageCmdWord.h "SmbMasterMessageCmdWord.h"
	* An SMB basic master message formatted as per page 49 of the
	*  @htmlonly
	*  <a href="http://smbus.org/specs/smbus20.pdf" target="_blank">Smbus Spec Version 2.0: August 3, 2000</a>
	*  @endhtmlonly
	*/
	public abstract class SmbMasterMessageCmdWord : SmbMasterMessageCmd
	{
		/// <summary>
		/// SmbMaster stores a word read here after a ushort cast, and IrdMasterRx takes the low
		/// byte as the first register byte.
		/// </summary>
		private ushort m_data;//!< The data to write or read from the device

		public ushort Data { get { return (m_data); } set { m_data = value; } }

		/// <summary>
		/// Word messages share the command and PEC flag from SmbMasterMessageCmd and add only the
		/// 16-bit payload.
		/// </summary>
		protected SmbMasterMessageCmdWord(I2cAddress i2c_address, byte cmd, ushort data, bool with_pec)
			: base(i2c_address, cmd, with_pec)
		{
			m_data = data;
		}
	}

	#endregion //!< SMBus Message Types
}
