// Stand-in for the native layer brabevex.I2cApi.Cpp (not in the tree): the negative tester.
// CNegativeTesterMaster and CNegativeTesterSlave build programs of timed bus levels in unmanaged
// vectors: each master command appends the SCL/SDA levels with the times of its settings (ns,
// turned into ticks of mv ns), each slave command its receiver/transmitter steps. The board's
// negative tester runs a master program on the board's simulated bus (SimBus).
using System;
using System.Runtime.InteropServices;

namespace brabevex.I2cApi.Cpp
{
	/// <summary>
	/// The board's negative tester part and the program types of the negative tester.
	/// </summary>
	public unsafe struct CNegativeTester
	{
		public IntPtr handle;

		public enum ENackBehaviour { NACK_RELEASE_SCL_SDA, NACK_GENERATE_STOP, NACK_RESTART }

		public enum EStopTrigger { STOP_TRIGGER_NONE, STOP_TRIGGER_ARBITRATION_LOST, STOP_TRIGGER_ARBITRATION_NOT_LOST }

		public enum EResult { RESULT_OK, RESULT_ARBITRATION_LOST, RESULT_NACK }

		public struct SLevelsMaster
		{
			public bool m_scl, m_sda, m_testpin1, m_testpin2;
			public uint m_time;
			public EStopTrigger m_stop_trigger;
			public bool m_ignore_stretching, m_drive_sda, m_high_speed_current_source;
		}

		public struct SMessagesMaster
		{
			public SLevelsMaster* m_levels;
			public int m_count, m_capacity;
			public ushort m_loop_cnt;
			public ENackBehaviour m_nack_behaviour;
		}

		public struct SLevelsSlave
		{
			public bool m_scl, m_sda, m_testpin1, m_testpin2;
			public uint m_time;
			public bool m_drive_sda;
		}

		public struct SMessageSlave
		{
			public SLevelsSlave* m_levels;
			public int m_count, m_capacity;
		}

		public struct SMessagesSlave
		{
			public SMessageSlave* m_msgs;
			public int m_count, m_capacity;
			public bool m_restart_after_nack_or_stop, m_loop;
			public byte m_slave_addr, m_slave_addr_dc;
		}
	}

	/// <summary>
	/// The board's negative tester: holds the completion converter registered through akl and
	/// runs master programs on the board's bus.
	/// </summary>
	public sealed unsafe class SimNegativeTester
	{
		public long ConvertCompletion;
		public long CompletionMethod;
		readonly SimBus m_bus;

		public SimNegativeTester(SimBoard board)
		{
			m_bus = board.Bus;
		}

		/// <summary>
		/// Runs the program once and then LoopCnt times again, reading the bus from its levels:
		/// SDA falling or rising while SCL stays high is a START or STOP, each SCL rising edge a bit,
		/// 9 bits a byte with its ACK bit. Where the master releases SDA the memory slave drives it:
		/// its ACK of a byte it takes, the bits of a byte it sends. An ACK bit whose stop trigger is
		/// STOP_TRIGGER_ARBITRATION_NOT_LOST (a received ACK bit that does not ignore a NACK) ends
		/// the program on a NACK as the NACK behaviour says. One master on the bus never loses
		/// arbitration.
		/// </summary>
		public CNegativeTester.EResult Run(CNegativeTester.SMessagesMaster* program)
		{
			CNegativeTester.EResult result = CNegativeTester.EResult.RESULT_OK;
			m_bus.Transfer(() =>
			{
				ulong time = m_bus.NowNs;
				bool scl = true, sda = true, is_address = false, slave_ack = false, slave_sends = false;
				int bits = 0, value = 0;
				byte slave_byte = 0;
				bool ended = false;
				for (int loop = 0; loop <= program->m_loop_cnt && !ended; loop++)
				{
					for (int i = 0; i < program->m_count; i++)
					{
						CNegativeTester.SLevelsMaster* level = &program->m_levels[i];
						ulong duration = Module1.akn(level->m_time);
						bool nack = false;
						bool line = level->m_drive_sda ? level->m_sda
							: bits < 8 ? !slave_sends || ((slave_byte >> (7 - bits)) & 1) != 0
							: slave_sends || !slave_ack;
						if (level->m_scl && scl && line != sda)
						{
							m_bus.Record(line ? SimBusEventKind.STOP : SimBusEventKind.START, 0, false, false, time);
							bits = value = 0;
							is_address = !line;
							slave_sends = false;
						}
						else if (level->m_scl && !scl && bits < 8)
						{
							value = (value << 1) | (line ? 1 : 0);
							if (++bits == 8 && !slave_sends)
								slave_ack = m_bus.SlaveTakes((byte) value, is_address);
						}
						else if (level->m_scl && !scl)
						{
							m_bus.Record(SimBusEventKind.BYTE, (byte) value, !line, is_address, time + duration);
							slave_sends = (is_address || slave_sends) && !line && m_bus.SlaveTransmits;
							if (slave_sends)
								slave_byte = m_bus.SlaveSends();
							bits = value = 0;
							is_address = false;
							nack = line && level->m_stop_trigger == CNegativeTester.EStopTrigger.STOP_TRIGGER_ARBITRATION_NOT_LOST;
						}
						scl = level->m_scl;
						sda = line;
						time += duration;
						if (nack)
						{
							result = CNegativeTester.EResult.RESULT_NACK;
							// NACK_RESTART: the next loop begins with the program's START.
							ended = program->m_nack_behaviour != CNegativeTester.ENackBehaviour.NACK_RESTART;
							if (program->m_nack_behaviour == CNegativeTester.ENackBehaviour.NACK_GENERATE_STOP)
								m_bus.Record(SimBusEventKind.STOP, 0, false, false, time);
							break;
						}
					}
				}
				m_bus.NowNs = time;
			});
			return result;
		}
	}

	/// <summary>
	/// Converter of the negative tester's completion: a GCHandle of the NegativeTester at offset 0.
	/// </summary>
	public unsafe struct ConvertCompletion
	{
		public long handle;

		/// <summary>
		/// Hands the result of a program the board has run to the managed NegativeTester.
		/// </summary>
		public static void Completion(ConvertCompletion* converter, CNegativeTester.EResult result)
		{
			GCHandle neg_tester = GCHandle.FromIntPtr(new IntPtr(converter->handle));
			((brabevex.I2cApi.DotNet.NegativeTester) neg_tester.Target).OnCompletion((brabevex.I2cApi.DotNet.NegativeTester.EResult) result);
		}
	}

	/// <summary>
	/// Master program (an SMessagesMaster, extended by the timing settings in ns).
	/// </summary>
	public unsafe struct CNegativeTesterMaster
	{
		public CNegativeTester.SMessagesMaster m_messages;
		public uint m_bitrate, m_bitrate_hs;
		public uint m_low_before_high, m_low_after_high, m_high, m_buf, m_su_sta, m_hd_sta, m_su_sto, m_sp;
		public uint m_hs_low_before_high, m_hs_low_after_high, m_hs_high, m_hs_su_sta, m_hs_hd_sta, m_hs_su_sto;
		public bool m_ignore_stretching, m_stop_at_arbitration_lost, m_create_spikes, m_testpin1, m_testpin2;
		public byte m_high_speed_token;
	}

	/// <summary>
	/// Slave program (an SMessagesSlave, extended by the slave settings).
	/// </summary>
	public unsafe struct CNegativeTesterSlave
	{
		public CNegativeTester.SMessagesSlave m_messages;
		public bool m_testpin1, m_testpin2;
		public uint m_stretching;
	}

	public static unsafe partial class Module1
	{
		/// <summary>Tick of the negative tester's clock in ns.</summary>
		public static readonly uint mv = 10;

		public static CNegativeTester* BoardGetNegativeTester(CBoard* board)
		{
			return (CNegativeTester*) SimBoard.From(board).Part("negative tester", sizeof(CNegativeTester), b => new SimNegativeTester(b));
		}

		/// <summary>Registers the completion converter and its method (0, 0 unregisters).</summary>
		public static void akl(CNegativeTester* neg_tester, long convert_completion, long method)
		{
			SimNegativeTester sim = SimBoard.Sim<SimNegativeTester>(neg_tester);
			sim.ConvertCompletion = convert_completion;
			sim.CompletionMethod = method;
		}

		/// <summary>
		/// Runs a master program on the board's bus, then calls the completion converter with its
		/// result.
		/// </summary>
		public static void NegativeTesterTransferData(CNegativeTester* neg_tester, CNegativeTester.SMessagesMaster* program)
		{
			SimNegativeTester sim = SimBoard.Sim<SimNegativeTester>(neg_tester);
			CNegativeTester.EResult result = sim.Run(program);
			if (sim.ConvertCompletion != 0 && sim.CompletionMethod != 0)
				((delegate*<ConvertCompletion*, CNegativeTester.EResult, void>) sim.CompletionMethod)((ConvertCompletion*) sim.ConvertCompletion, result);
		}

		public static uint akm(ulong nanoseconds)
		{
			return (uint) ((nanoseconds + mv / 2) / mv);
		}

		public static ulong akn(uint ticks)
		{
			return (ulong) ticks * mv;
		}

		/// <summary>Makes room for one more item in an unmanaged vector.</summary>
		static T* Grow<T>(T* items, int count, ref int capacity) where T : unmanaged
		{
			if (count < capacity)
				return items;
			int new_capacity = capacity == 0 ? 64 : capacity * 2;
			T* bigger = (T*) @new((ulong) (new_capacity * sizeof(T)));
			for (int i = 0; i < count; i++)
				bigger[i] = items[i];
			delete(items);
			capacity = new_capacity;
			return bigger;
		}

		#region Master

		public static CNegativeTesterMaster* akp(CNegativeTesterMaster* master)
		{
			master->m_sp = 50;
			master->m_high_speed_token = 0x08;
			akq(master, 100000);
			aks(master, 3400000);
			return master;
		}

		public static void wp(CNegativeTester.SMessagesMaster* messages)
		{
			delete(messages->m_levels);
			*messages = default(CNegativeTester.SMessagesMaster);
		}

		public static CNegativeTester.SMessagesMaster* anu(CNegativeTesterMaster* master)
		{
			return &master->m_messages;
		}

		public static void ami(CNegativeTesterMaster* master)
		{
			master->m_messages.m_count = 0;
		}

		/// <summary>Sets the bitrate and the normal speed times it gives: SCL high half a bit, low a quarter before and after it.</summary>
		public static void akq(CNegativeTesterMaster* master, uint bitrate)
		{
			master->m_bitrate = bitrate;
			if (bitrate == 0)
				return;
			uint period = 1000000000u / bitrate;
			master->m_high = master->m_buf = master->m_su_sta = master->m_hd_sta = master->m_su_sto = period / 2;
			master->m_low_before_high = master->m_low_after_high = period / 4;
		}

		public static uint akr(CNegativeTesterMaster* master) { return master->m_bitrate; }

		/// <summary>Sets the high speed bitrate and the high speed times it gives.</summary>
		public static void aks(CNegativeTesterMaster* master, uint bitrate)
		{
			master->m_bitrate_hs = bitrate;
			if (bitrate == 0)
				return;
			uint period = 1000000000u / bitrate;
			master->m_hs_high = master->m_hs_su_sta = master->m_hs_hd_sta = master->m_hs_su_sto = period / 2;
			master->m_hs_low_before_high = master->m_hs_low_after_high = period / 4;
		}

		public static uint akt(CNegativeTesterMaster* master) { return master->m_bitrate_hs; }
		public static uint aku(CNegativeTesterMaster* master) { return master->m_low_before_high; }
		public static void akv(CNegativeTesterMaster* master, uint time) { master->m_low_before_high = time; }
		public static uint akw(CNegativeTesterMaster* master) { return master->m_low_after_high; }
		public static void akx(CNegativeTesterMaster* master, uint time) { master->m_low_after_high = time; }
		public static uint aky(CNegativeTesterMaster* master) { return master->m_high; }
		public static void akz(CNegativeTesterMaster* master, uint time) { master->m_high = time; }
		public static uint ala(CNegativeTesterMaster* master) { return master->m_buf; }
		public static void alb(CNegativeTesterMaster* master, uint time) { master->m_buf = time; }
		public static uint alc(CNegativeTesterMaster* master) { return master->m_su_sta; }
		public static void ald(CNegativeTesterMaster* master, uint time) { master->m_su_sta = time; }
		public static uint ale(CNegativeTesterMaster* master) { return master->m_hd_sta; }
		public static void alf(CNegativeTesterMaster* master, uint time) { master->m_hd_sta = time; }
		public static uint alg(CNegativeTesterMaster* master) { return master->m_su_sto; }
		public static void alh(CNegativeTesterMaster* master, uint time) { master->m_su_sto = time; }
		public static uint ali(CNegativeTesterMaster* master) { return master->m_sp; }
		public static void alj(CNegativeTesterMaster* master, uint time) { master->m_sp = time; }
		public static uint alk(CNegativeTesterMaster* master) { return master->m_hs_low_before_high; }
		public static void all(CNegativeTesterMaster* master, uint time) { master->m_hs_low_before_high = time; }
		public static uint alm(CNegativeTesterMaster* master) { return master->m_hs_low_after_high; }
		public static void aln(CNegativeTesterMaster* master, uint time) { master->m_hs_low_after_high = time; }
		public static uint alo(CNegativeTesterMaster* master) { return master->m_hs_high; }
		public static void alp(CNegativeTesterMaster* master, uint time) { master->m_hs_high = time; }
		public static uint alq(CNegativeTesterMaster* master) { return master->m_hs_su_sta; }
		public static void alr(CNegativeTesterMaster* master, uint time) { master->m_hs_su_sta = time; }
		public static uint als(CNegativeTesterMaster* master) { return master->m_hs_hd_sta; }
		public static void alt(CNegativeTesterMaster* master, uint time) { master->m_hs_hd_sta = time; }
		public static uint alu(CNegativeTesterMaster* master) { return master->m_hs_su_sto; }
		public static void alv(CNegativeTesterMaster* master, uint time) { master->m_hs_su_sto = time; }
		public static bool alx(CNegativeTesterMaster* master) { return master->m_ignore_stretching; }
		public static void alw(CNegativeTesterMaster* master, bool value) { master->m_ignore_stretching = value; }
		public static bool alz(CNegativeTesterMaster* master) { return master->m_stop_at_arbitration_lost; }
		public static void aly(CNegativeTesterMaster* master, bool value) { master->m_stop_at_arbitration_lost = value; }
		public static ushort amb(CNegativeTesterMaster* master) { return master->m_messages.m_loop_cnt; }
		public static void ama(CNegativeTesterMaster* master, ushort value) { master->m_messages.m_loop_cnt = value; }
		public static CNegativeTester.ENackBehaviour amd(CNegativeTesterMaster* master) { return master->m_messages.m_nack_behaviour; }
		public static void amc(CNegativeTesterMaster* master, CNegativeTester.ENackBehaviour value) { master->m_messages.m_nack_behaviour = value; }
		public static bool amf(CNegativeTesterMaster* master) { return master->m_create_spikes; }
		public static void ame(CNegativeTesterMaster* master, bool value) { master->m_create_spikes = value; }
		public static byte amh(CNegativeTesterMaster* master) { return master->m_high_speed_token; }
		public static void amg(CNegativeTesterMaster* master, byte value) { master->m_high_speed_token = value; }
		public static bool amk(CNegativeTesterMaster* master) { return master->m_testpin1; }
		public static void amj(CNegativeTesterMaster* master, bool value) { master->m_testpin1 = value; }
		public static bool amm(CNegativeTesterMaster* master) { return master->m_testpin2; }
		public static void aml(CNegativeTesterMaster* master, bool value) { master->m_testpin2 = value; }

		/// <summary>Appends one level held for time_ns; the test pins and stretching come from the settings.</summary>
		static CNegativeTester.SLevelsMaster* MasterLevel(CNegativeTesterMaster* master, bool scl, bool sda, uint time_ns, bool drive_sda)
		{
			CNegativeTester.SMessagesMaster* messages = &master->m_messages;
			messages->m_levels = Grow(messages->m_levels, messages->m_count, ref messages->m_capacity);
			CNegativeTester.SLevelsMaster* level = &messages->m_levels[messages->m_count++];
			*level = default(CNegativeTester.SLevelsMaster);
			level->m_scl = scl;
			level->m_sda = sda;
			level->m_time = akm(time_ns);
			level->m_drive_sda = drive_sda;
			level->m_testpin1 = master->m_testpin1;
			level->m_testpin2 = master->m_testpin2;
			level->m_ignore_stretching = master->m_ignore_stretching;
			return level;
		}

		/// <summary>
		/// One bit: SCL low (with a spike of the spike time when spikes are on), high, low; SDA
		/// holds the bit all through, driven by the master or released for receiving.
		/// </summary>
		static void MasterBit(CNegativeTesterMaster* master, bool data, bool drive_sda, bool high_speed, bool current_source, bool check_ack)
		{
			uint low_before = high_speed ? master->m_hs_low_before_high : master->m_low_before_high;
			if (master->m_create_spikes)
			{
				MasterLevel(master, false, data, low_before / 2, drive_sda);
				MasterLevel(master, true, data, master->m_sp, drive_sda);
				MasterLevel(master, false, data, low_before - low_before / 2, drive_sda);
			}
			else
			{
				MasterLevel(master, false, data, low_before, drive_sda);
			}
			CNegativeTester.SLevelsMaster* high = MasterLevel(master, true, data, high_speed ? master->m_hs_high : master->m_high, drive_sda);
			high->m_high_speed_current_source = current_source;
			// A NACK (SDA not pulled low by the slave) is the arbitration that was not lost.
			if (check_ack)
				high->m_stop_trigger = CNegativeTester.EStopTrigger.STOP_TRIGGER_ARBITRATION_NOT_LOST;
			if (master->m_stop_at_arbitration_lost && drive_sda && data)
				high->m_stop_trigger = CNegativeTester.EStopTrigger.STOP_TRIGGER_ARBITRATION_LOST;
			MasterLevel(master, false, data, high_speed ? master->m_hs_low_after_high : master->m_low_after_high, drive_sda);
		}

		static void MasterByte(CNegativeTesterMaster* master, byte data, bool high_speed)
		{
			for (int bit = 7; bit >= 0; bit--)
				MasterBit(master, ((data >> bit) & 1) != 0, true, high_speed, high_speed, false);
		}

		static void MasterReceiveByte(CNegativeTesterMaster* master, bool high_speed)
		{
			for (int bit = 0; bit < 8; bit++)
				MasterBit(master, true, false, high_speed, high_speed, false);
		}

		static void MasterRepeatedStart(CNegativeTesterMaster* master, uint low, uint su_sta, uint hd_sta)
		{
			MasterLevel(master, false, true, low, true);
			MasterLevel(master, true, true, su_sta, true);
			MasterLevel(master, true, false, hd_sta, true);
		}

		static void MasterStop(CNegativeTesterMaster* master, uint low, uint su_sto)
		{
			MasterLevel(master, false, false, low, true);
			MasterLevel(master, true, false, su_sto, true);
			MasterLevel(master, true, true, master->m_buf, true);
		}

		public static void amn(CNegativeTesterMaster* master)
		{
			MasterLevel(master, true, false, master->m_hd_sta, true);
		}

		public static void amo(CNegativeTesterMaster* master)
		{
			MasterRepeatedStart(master, master->m_low_before_high, master->m_su_sta, master->m_hd_sta);
		}

		public static void amp(CNegativeTesterMaster* master)
		{
			MasterStop(master, master->m_low_before_high, master->m_su_sto);
		}

		public static void amq(CNegativeTesterMaster* master)
		{
			MasterRepeatedStart(master, master->m_hs_low_before_high, master->m_hs_su_sta, master->m_hs_hd_sta);
		}

		public static void amr(CNegativeTesterMaster* master)
		{
			MasterStop(master, master->m_hs_low_before_high, master->m_hs_su_sto);
		}

		public static void ams(CNegativeTesterMaster* master, bool data) { MasterBit(master, data, true, false, false, false); }
		public static void amt(CNegativeTesterMaster* master, byte data) { MasterByte(master, data, false); }
		public static void amu(CNegativeTesterMaster* master) { MasterBit(master, false, true, false, false, false); }
		public static void amv(CNegativeTesterMaster* master) { MasterBit(master, true, true, false, false, false); }
		public static void amw(CNegativeTesterMaster* master, bool data, bool current_source) { MasterBit(master, data, true, true, current_source, false); }
		public static void amx(CNegativeTesterMaster* master, byte data) { MasterByte(master, data, true); }
		public static void amy(CNegativeTesterMaster* master) { MasterBit(master, false, true, true, false, false); }
		public static void amz(CNegativeTesterMaster* master) { MasterBit(master, true, true, true, false, false); }
		public static void ana(CNegativeTesterMaster* master) { MasterBit(master, true, false, false, false, false); }
		public static void anb(CNegativeTesterMaster* master) { MasterReceiveByte(master, false); }
		public static void anc(CNegativeTesterMaster* master, bool ignore_nack) { MasterBit(master, true, false, false, false, !ignore_nack); }
		public static void ane(CNegativeTesterMaster* master, bool current_source) { MasterBit(master, true, false, true, current_source, false); }
		public static void anf(CNegativeTesterMaster* master) { MasterReceiveByte(master, true); }
		public static void ang(CNegativeTesterMaster* master, bool ignore_nack) { MasterBit(master, true, false, true, false, !ignore_nack); }

		/// <summary>The high speed master code in normal speed, answered by a NACK that is ignored.</summary>
		public static void anj(CNegativeTesterMaster* master)
		{
			MasterByte(master, master->m_high_speed_token, false);
			MasterBit(master, true, false, false, false, false);
		}

		/// <summary>Holds the last levels (the idle bus at the beginning) for time ns.</summary>
		public static void ant(CNegativeTesterMaster* master, uint time)
		{
			CNegativeTester.SMessagesMaster* messages = &master->m_messages;
			if (messages->m_count == 0)
			{
				MasterLevel(master, true, true, time, false);
				return;
			}
			CNegativeTester.SLevelsMaster last = messages->m_levels[messages->m_count - 1];
			MasterLevel(master, last.m_scl, last.m_sda, time, last.m_drive_sda);
		}

		#endregion

		#region Slave

		public static CNegativeTesterSlave* anv(CNegativeTesterSlave* slave)
		{
			return slave;
		}

		public static void NegativeTesterSlaveDestruct(CNegativeTesterSlave* slave)
		{
			anw(slave);
			delete(slave->m_messages.m_msgs);
			slave->m_messages = default(CNegativeTester.SMessagesSlave);
		}

		public static CNegativeTester.SMessagesSlave* aov(CNegativeTesterSlave* slave)
		{
			return &slave->m_messages;
		}

		public static void anw(CNegativeTesterSlave* slave)
		{
			CNegativeTester.SMessagesSlave* messages = &slave->m_messages;
			for (int i = 0; i < messages->m_count; i++)
				delete(messages->m_msgs[i].m_levels);
			messages->m_count = 0;
		}

		public static bool any(CNegativeTesterSlave* slave) { return slave->m_testpin1; }
		public static void anx(CNegativeTesterSlave* slave, bool value) { slave->m_testpin1 = value; }
		public static bool aoa(CNegativeTesterSlave* slave) { return slave->m_testpin2; }
		public static void anz(CNegativeTesterSlave* slave, bool value) { slave->m_testpin2 = value; }
		public static uint aoc(CNegativeTesterSlave* slave) { return slave->m_stretching; }
		public static void aob(CNegativeTesterSlave* slave, uint value) { slave->m_stretching = value; }
		public static byte aoe(CNegativeTesterSlave* slave) { return slave->m_messages.m_slave_addr; }
		public static void aod(CNegativeTesterSlave* slave, byte value) { slave->m_messages.m_slave_addr = value; }
		public static byte aog(CNegativeTesterSlave* slave) { return slave->m_messages.m_slave_addr_dc; }
		public static void aof(CNegativeTesterSlave* slave, byte value) { slave->m_messages.m_slave_addr_dc = value; }
		public static bool aoi(CNegativeTesterSlave* slave) { return slave->m_messages.m_restart_after_nack_or_stop; }
		public static void aoh(CNegativeTesterSlave* slave, bool value) { slave->m_messages.m_restart_after_nack_or_stop = value; }
		public static bool aok(CNegativeTesterSlave* slave) { return slave->m_messages.m_loop; }
		public static void aoj(CNegativeTesterSlave* slave, bool value) { slave->m_messages.m_loop = value; }

		/// <summary>A new message: the slave waits for the next START.</summary>
		public static void aol(CNegativeTesterSlave* slave)
		{
			CNegativeTester.SMessagesSlave* messages = &slave->m_messages;
			messages->m_msgs = Grow(messages->m_msgs, messages->m_count, ref messages->m_capacity);
			messages->m_msgs[messages->m_count++] = default(CNegativeTester.SMessageSlave);
		}

		/// <summary>
		/// One bit step of the current message: the slave holds SCL low for the stretching time
		/// (SCL false, none: true), then puts SDA on the bus when it drives it.
		/// </summary>
		static void SlaveBit(CNegativeTesterSlave* slave, bool sda, bool drive_sda)
		{
			if (slave->m_messages.m_count == 0)
				aol(slave);
			CNegativeTester.SMessageSlave* message = &slave->m_messages.m_msgs[slave->m_messages.m_count - 1];
			message->m_levels = Grow(message->m_levels, message->m_count, ref message->m_capacity);
			CNegativeTester.SLevelsSlave* level = &message->m_levels[message->m_count++];
			level->m_scl = slave->m_stretching == 0;
			level->m_sda = sda;
			level->m_time = akm(slave->m_stretching);
			level->m_drive_sda = drive_sda;
			level->m_testpin1 = slave->m_testpin1;
			level->m_testpin2 = slave->m_testpin2;
		}

		public static void aom(CNegativeTesterSlave* slave, bool data) { SlaveBit(slave, data, true); }

		public static void aon(CNegativeTesterSlave* slave, byte data)
		{
			for (int bit = 7; bit >= 0; bit--)
				SlaveBit(slave, ((data >> bit) & 1) != 0, true);
		}

		/// <summary>The transmitting slave reads the master's ACK/NACK.</summary>
		public static void aoo(CNegativeTesterSlave* slave) { SlaveBit(slave, true, false); }
		public static void aop(CNegativeTesterSlave* slave) { SlaveBit(slave, true, false); }

		public static void aoq(CNegativeTesterSlave* slave)
		{
			for (int bit = 0; bit < 8; bit++)
				SlaveBit(slave, true, false);
		}

		public static void aor(CNegativeTesterSlave* slave) { SlaveBit(slave, false, true); }
		public static void aos(CNegativeTesterSlave* slave) { SlaveBit(slave, true, true); }

		/// <summary>Receives cnt bytes, each answered by an ACK.</summary>
		public static void aou(CNegativeTesterSlave* slave, uint cnt)
		{
			for (uint i = 0; i < cnt; i++)
			{
				aoq(slave);
				aor(slave);
			}
		}

		#endregion
	}
}
