/*
 * IrdMaster splits the IRD values of a device into groups, where values that share any register
 * end up in the same group, and it routes transfer messages to a sending or receiving helper.
 * GetValueGroups puts each value in its own group. FindGroups then merges overlapping groups in
 * place until none overlap, and Convert wraps every value in a Value that resolves its type and
 * works out its power-on default and process-call flag. TransferData checks the board and its Ird
 * license on every call and then chooses IrdMasterTx or IrdMasterRx by the message's runtime type.
 */
using System;
using System.Collections.Generic;

namespace brabevex.I2cApi.DotNet
{
	public sealed partial class IrdMaster
	{
		#region Nested types

		public sealed partial class Value
		{
			private readonly IrdDevice.Value m_value;
			private readonly IrdDevice.Type m_type;
			private readonly IrdDevice.TypeAscii m_type_ascii;
			/// <summary>
			/// Boxed power-on default; its runtime type follows m_type as chosen in CalculatePor,
			/// and it stays null in the other cases.
			/// </summary>
			private object m_por;
			private bool m_is_process_call;		// REQUIRED: define as bool and not as DataType.BOOL_s, otherwise casting must be used

            /// <summary>
            /// The type is looked up only for a non-empty TypeName. A string type also resolves its
            /// AllowedAscii name, and the as cast yields null when that entry is not a TypeAscii.
            /// CalculatePor reads m_type, so it must run after the type fields are set.
            /// </summary>
            public Value(IrdDevice.Value val, IrdDevice ird_device)
            {
                m_value = val;
                if ((String.Equals(val.TypeName, "") == false))
                {
                    m_type = ird_device.Types[val.TypeName];
                }
                else
                {
                    m_type = null;
                }

                if (m_type is IrdDevice.TypeString)
                {
                    m_type_ascii = ird_device.Types[((IrdDevice.TypeString)m_type).AllowedAscii] as IrdDevice.TypeAscii;
                }
                else
                {
                    m_type_ascii = null;
                }
                CalculatePor(ird_device);
                CalculateIsProcessCall(ird_device);
            }

			public string Name
			{
				get { return m_value.Name; }
			}

			public IrdDevice.Type Type
			{
				get { return m_type; }
			}

			public IrdDevice.TypeAscii TypeAscii
			{
				get { return m_type_ascii; }
			}

			public IrdDevice.Value.Direction Direction
			{
				get { return m_value.DirectionOfValue; }
			}

			public string Unit
			{
				get { return m_value.Unit; }
			}

			public string Id
			{
				get { return m_value.Id; }
			}

			public object Por
			{
				get { return m_por; }
			}

			public bool IsProcessCall
			{
				[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
				get { return m_is_process_call; }
			}

            internal IrdDevice.Value IrdValue
            {
                get { return m_value; }
            }

			#region Calculate power-on default

			/// <summary>
			/// The power-on default is cut from the por of the value's source registers (least
			/// significant byte first, as a read of them gives it) in the form the message stores for
			/// the type: uint, char, string or byte list. It stays null when the value has no type,
			/// no sources, or a source register without por.
			/// </summary>
			private void CalculatePor(IrdDevice ird_device)
			{
				m_por = null;
				Dictionary<IrdDevice.Register, byte[]> reg_data = new Dictionary<IrdDevice.Register, byte[]>();
				foreach (IrdDevice.Value.Source src in m_value.Sources)
				{
					IrdDevice.Register reg = ird_device.Registers[src.Reg];
					// A single source register without por leaves m_por null for the whole value,
					// even when the other sources have one.
					if (!reg.PorAvailable)
					{
						return;
					}
					// The buffer has the register's full length, but Por fills at most its first 4
					// bytes, least significant byte first. For example, Por 0x1234 in a 2-byte
					// register gives {0x34, 0x12}, and bytes past the fourth stay zero.
					byte[] por = new byte[IrdMasterTx.RegisterLength(reg, ird_device)];
					for (int i = 0; i < por.Length && i < 4; i++)
					{
						por[i] = (byte)(reg.Por >> (8 * i));
					}
					reg_data[reg] = por;
				}
				// A value with no sources has no power-on default.
				if (reg_data.Count == 0)
				{
					return;
				}

				// A null type, or any type other than these four, leaves m_por null.
				if (m_type is IrdDevice.TypeInt)
				{
					m_por = IrdMasterValueDataParser.ParseUInt32(reg_data, m_value, ird_device);
				}
				else if (m_type is IrdDevice.TypeAscii)
				{
					// An ASCII value is stored as the char of the parsed integer.
					m_por = (char)IrdMasterValueDataParser.ParseUInt32(reg_data, m_value, ird_device);
				}
				else if (m_type is IrdDevice.TypeString)
				{
					m_por = IrdMasterValueDataParser.ParseString(reg_data, m_value, ird_device);
				}
				else if (m_type is IrdDevice.TypeArray)
				{
					m_por = new List<byte>(IrdMasterValueDataParser.ParseArray(reg_data, m_value, ird_device));
				}
			}

			#endregion

			#region Calculate process call

			/// <summary>
			/// The flag is true as soon as any source register uses SMB_PC or SMB_BLOCK_PC format;
			/// the first match ends the scan.
			/// </summary>
			private void CalculateIsProcessCall(IrdDevice ird_device)
            {
                foreach (IrdDevice.Value.Source src in m_value.Sources)
                {
                    IrdDevice.Register reg = ird_device.Registers[src.Reg];

                    if (reg.FormatOfRegister == IrdDevice.Register.Format.SMB_PC || reg.FormatOfRegister == IrdDevice.Register.Format.SMB_BLOCK_PC)
                    {
						m_is_process_call = true;
                        return;
                    }
                }
                m_is_process_call = false;
			}

			#endregion
		}

		[System.Reflection.DefaultMember("Item")]
		public sealed class ValueGroup : System.Collections.Generic.List<Value>
		{
            /// <summary>
            /// Linear search by string equality that returns the first matching index, or -1 when
            /// no value has that Id.
            /// </summary>
            public int FindIndexById(string id)
			{
                int count = this.Count;
				for (int idx = 0; idx < count; idx++)
				{
					if (this[idx].Id == id)
					{
						return idx;
					}
				}
				return -1;
			}
		}

		[System.Reflection.DefaultMember("Item")]
        public sealed class ValueGroups : System.Collections.Generic.List<ValueGroup>
		{
            /// <summary>
            /// Returns the index of the first group that holds a value with this Id, or -1 when no
            /// group does.
            /// </summary>
            public int FindIndexById(string id)
			{
                int count = this.Count;
				for (int idx = 0; idx < count; idx++)
				{
					if (this[idx].FindIndexById(id) != -1)
					{
						return idx;
					}
				}
				return -1;
			}
		}
		#endregion

		#region Members
		private readonly Board m_board;
		private readonly IrdMap m_ird_map;
		private readonly IrdMasterTx m_tx;
		private readonly IrdMasterRx m_rx;
		#endregion Members

        #region Constructors

        /// <summary>
        /// A null board skips the license check and leaves both helpers null, so value groups can
        /// still be built without hardware. With a board, a missing Ird license throws before the
        /// helpers are created.
        /// </summary>
        public IrdMaster(Board board, IrdMap ird_map)
        {
			m_board = board;
			m_ird_map = ird_map;
			if (board == null)
			{
				m_tx = null;
				m_rx = null;
			}
			else
			{
				if (!m_board.HardwareInfoOfOpenBoard.SoftwareLicenses.Ird)
				{
					throw new ExceptionIrdLicense();
				}
				m_tx = new IrdMasterTx(board, ird_map);
				m_rx = new IrdMasterRx(board, ird_map);
			}
		}

        #endregion

        #region Methods
		public ValueGroups GetValueGroups(I2cAddress i2c_addr)
        {
			// Each value starts in its own group; FindGroups then merges these lists in place.
			List<List<IrdDevice.Value>> values = new List<List<IrdDevice.Value>>();

			IrdDevice ird_device = m_ird_map.GetIrdDevice(i2c_addr);
			if (ird_device == null)
			{
				throw new ExceptionIrdMaster("No IRD description is available for this I2C address.");
			}
            foreach (IrdDevice.Value val in ird_device.Values)
			{
				List<IrdDevice.Value> group = new List<IrdDevice.Value>();
				group.Add(val);
				values.Add(group);
			}
			FindGroups(values);
			return Convert(values, ird_device);
		}

		/// <summary>
		/// A null board raises the license exception as well. A message that is neither the Tx nor
		/// the Rx kind passes both casts as null and nothing happens.
		/// </summary>
		public void TransferData(IrdMasterMessage msg)
		{
			if (m_board == null)
			{
				throw new ExceptionIrdLicense();
			}
			if (!m_board.HardwareInfoOfOpenBoard.SoftwareLicenses.Ird)
			{
				throw new ExceptionIrdLicense();
			}

            IrdMasterMessageTx msg_tx = msg as IrdMasterMessageTx;
            if (msg_tx != null)
            {
                m_tx.TransferData(msg_tx);
            }
            else
            {
                IrdMasterMessageRx msg_rx = msg as IrdMasterMessageRx;
                if (msg_rx != null)
                {
                    m_rx.TransferData(msg_rx);
                }
            }
		}
        #endregion Methods

        #region Auxiliary functions

        #region Ird value groups

		/// <summary>
		/// Two values share a register when any source of one names the same register string as any
		/// source of the other, using ordinal comparison.
		/// </summary>
		[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
		private bool ContainSameRegister(IrdDevice.Value val1, IrdDevice.Value val2)
        {
			foreach (IrdDevice.Value.Source src1 in val1.Sources)
			{
				foreach (IrdDevice.Value.Source src2 in val2.Sources)
				{
					if(string.Equals(src1.Reg, src2.Reg))
                    {
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Two groups must merge when any value in one shares a register with any value in the
		/// other.
		/// </summary>
		[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
		private bool IsMergeNecessary(List<IrdDevice.Value> val1, List<IrdDevice.Value> val2)
        {
			foreach (IrdDevice.Value val_entry1 in val1)
			{
				foreach (IrdDevice.Value val_entry2 in val2)
				{
					if (ContainSameRegister(val_entry1, val_entry2))
                    {
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// The group at index2 is appended to the group at index1 and then removed. FindGroups
		/// always passes index2 greater than index1, so index1 stays valid.
		/// </summary>
		private void Merge(List<List<IrdDevice.Value>> values, int index1, int index2)
        {
			List<IrdDevice.Value> group = values[index1];
            foreach (IrdDevice.Value val_to_merge in values[index2])
			{
				group.Add(val_to_merge);
			}
			values.RemoveAt(index2);
		}

		/// <summary>
		/// Groups are merged until no two overlap. For example, with A(R1), B(R2) and C(R1,R2), {A}
		/// first absorbs C, and the rescan of the larger group then absorbs B, leaving one group.
		/// </summary>
		private void FindGroups(List<List<IrdDevice.Value>> values)
        {
			for (int i = 0; i < values.Count - 1; i++)
			{
                List<IrdDevice.Value> group1 = values[i];
                int j = i + 1;
                // The count is read once per scan; this is safe because the scan breaks right
                // after any merge changes the list.
                int count2 = values.Count;
                while (j < count2)
				{
                    List<IrdDevice.Value> group2 = values[j];
                    if (IsMergeNecessary(group1, group2))
                    {
						Merge(values, i, j);
                        // repeat search loop for group1
                        --i;
                        break;
					}
                    else
                    {
                        ++j;
                    }
				}
            }
		}
        #endregion

        #region Convert to value groups format 
		/// <summary>
		/// The order of groups and of values within each group is kept. Each Value constructor
		/// looks up that value's types and registers in ird_device.
		/// </summary>
		private ValueGroups Convert(List<List<IrdDevice.Value>> groups, IrdDevice ird_device)
		{
			ValueGroup by_id_group;

			ValueGroups by_id_groups = new ValueGroups();

			foreach (List<IrdDevice.Value> group in groups)
			{
				by_id_group = new ValueGroup();
				by_id_groups.Add(by_id_group);
                foreach (IrdDevice.Value ird_val in group)
				{
					Value by_id_val = new Value(ird_val, ird_device);
					by_id_group.Add(by_id_val);
				}
			}
			return by_id_groups;
		}
		#endregion
        #endregion
    }
}
