namespace brabevex.I2cApi.DotNet
{
	using System;
	using System.Collections.Generic;
	using System.Net;
	
	/// <summary>
	/// Stores all information available from Board().BoardInfo
	/// </summary>
	public sealed class HardwareInfo : ICloneable
	{
		/// <summary>
		/// Built from the bytes of IPAddress.Loopback, so each instance holds its own IPAddress
		/// object and not the shared static one.
		/// </summary>
		private IPAddress m_ip_address = new IPAddress(IPAddress.Loopback.GetAddressBytes());
		/// <summary>
		/// Reference fields start as empty strings, empty arrays or new objects, never null,
		/// because Clone() calls Clone() on each of them without a null check.
		/// </summary>
		private string m_dns_name = "";
		private ushort m_ip_port;
		private string m_port = "";
		private ushort m_serial_no;
		private ulong m_int_serial_no;
		private Dictionary<string, Version> m_versions = new Dictionary<string, Version>();
		private Dictionary<string, Version> m_required_versions = new Dictionary<string, Version>();
		private ushort[] m_ld_values = new ushort[0] { };
		private BoardType m_board_type;
		private ServiceContracts m_service_contract = new ServiceContracts();
		/// <summary>
		/// Stays DateTime.MinValue until set.
		/// </summary>
		private DateTime m_required_service_contract;
		private uint m_timestamp_timebase;
		private bool m_tp_start;
		private bool m_tp_stop;
		private bool m_tp_ack;
		private bool m_tp_error;
		private bool m_tp_nack;
		private byte m_tp_out;
		private byte m_tp_in;
		private bool m_tracer;
		private bool m_master;
		private bool m_adc;
		private bool m_negative_tester;
		private bool m_bt_smb;
		private bool m_demo_license;
		private SoftwareLicenses m_sw_licenses = new SoftwareLicenses();
		private uint[] m_term_onoff = new uint[0] { };
		private byte[] m_ll_threshold = new byte[0] { };
		private byte[] m_hl_threshold = new byte[0] { };
		private ushort[] m_i2c_vcc = new ushort[0] { };
		private uint[] m_adc_samplingrate = new uint[0] { };
		private uint m_adc_pullup_current_max;
		private ushort m_adc_board_supply_vcc;
		private uint m_adc_sampling_depth;
		private uint m_adc_max_pretrigger;
		private bool m_adc_trigger_start;
		private bool m_adc_trigger_stop;
		private bool m_adc_trigger_ack;
		private bool m_adc_trigger_nack;
		private bool m_adc_trigger_testpin1;
		private bool m_adc_trigger_testpin2;
		private bool m_adc_trigger_error;
		private bool m_adc_trigger_immediately;
		private bool m_adc_trigger_msgcnt;
		private byte m_adc_trigger_data;
		private uint[] m_master_sampling_rate = new uint[0] { };
		private uint[] m_master_sampling_rate_hs = new uint[0] { };
		private uint m_master_max_rx; //!< Maximum receive length of the CMaster module in the I2C master FPGA.
		
		/// <summary>
		/// The Constructor sets all values to default
		/// </summary>
		public HardwareInfo()
		{
		}
		
		/// <summary>
		/// Makes a copy of this object. If all fields of this object are set,
		/// the object can be copied again later by Board().SetBoardInfo().
		/// </summary>
		public object Clone()
		{
			// Deep copy: every array, dictionary and nested object is duplicated, so changing the
			// copy never alters this instance, and vice versa. Strings are immutable, so
			// string.Clone() returning the same instance is enough.
			HardwareInfo copy = new HardwareInfo();
			// The address is rebuilt from its bytes, so the copy shares no IPAddress instance with
			// this object.
			copy.m_ip_address = new IPAddress(m_ip_address.GetAddressBytes());			
			copy.m_dns_name = m_dns_name.Clone() as string;
			copy.m_ip_port = m_ip_port;
			copy.m_port = m_port.Clone() as string;
			copy.m_serial_no = m_serial_no;
			copy.m_int_serial_no = m_int_serial_no;
			// Dictionaries are rebuilt entry by entry. Keys are shared strings and each Version is
			// cloned. A null Version value makes this loop throw.
			copy.m_versions = new Dictionary<string, Version>();
			foreach (KeyValuePair<string, Version> pair in m_versions)
			{
				copy.m_versions.Add(pair.Key, pair.Value.Clone() as Version);
			}
			copy.m_required_versions = new Dictionary<string, Version>();
			foreach (KeyValuePair<string, Version> pair in m_required_versions)
			{
				copy.m_required_versions.Add(pair.Key, pair.Value.Clone() as Version);
			}
			// Array Clone() is shallow, but that is a full copy here because the elements are
			// value types.
			copy.m_ld_values = m_ld_values.Clone() as ushort[];
			// Clone() throws NullReferenceException if any string, array, dictionary,
			// SoftwareLicenses or ServiceContract property was set to null. The setters accept
			// null.
			copy.m_sw_licenses = m_sw_licenses.Clone() as SoftwareLicenses;
			copy.m_board_type = m_board_type;
			copy.m_service_contract = m_service_contract.Clone() as ServiceContracts;
			copy.m_required_service_contract = m_required_service_contract;
			copy.m_timestamp_timebase = m_timestamp_timebase;
			copy.m_tp_start = m_tp_start;
			copy.m_tp_stop = m_tp_stop;
			copy.m_tp_ack = m_tp_ack;
			copy.m_tp_nack = m_tp_nack;
			copy.m_tp_error = m_tp_error;
			copy.m_tp_out = m_tp_out;
			copy.m_tp_in = m_tp_in;
			copy.m_tracer = m_tracer;
			copy.m_master = m_master;
			copy.m_adc = m_adc;
			copy.m_negative_tester = m_negative_tester;
			copy.m_bt_smb = m_bt_smb;
			copy.m_demo_license = m_demo_license;
			copy.m_term_onoff = m_term_onoff.Clone() as uint[];
			copy.m_ll_threshold = m_ll_threshold.Clone() as byte[];
			copy.m_hl_threshold = m_hl_threshold.Clone() as byte[];
			copy.m_i2c_vcc = m_i2c_vcc.Clone() as ushort[];
			copy.m_adc_samplingrate = m_adc_samplingrate.Clone() as uint[];
			copy.m_adc_board_supply_vcc = m_adc_board_supply_vcc;
			copy.m_adc_sampling_depth = m_adc_sampling_depth;
			copy.m_adc_pullup_current_max = m_adc_pullup_current_max;
			// From here on the properties are used instead of the fields. With plain accessors the
			// effect is the same. A field added to the class must also be copied in this method,
			// or the copy keeps its default.
			copy.AdcMaxPretrigger = AdcMaxPretrigger;
			copy.AdcTriggerStart = AdcTriggerStart;
			copy.AdcTriggerStop = AdcTriggerStop;
			copy.AdcTriggerAck = AdcTriggerAck;
			copy.AdcTriggerNack = AdcTriggerNack;
			copy.AdcTriggerTestpin1 = AdcTriggerTestpin1;
			copy.AdcTriggerTestpin2 = AdcTriggerTestpin2;
			copy.AdcTriggerError = AdcTriggerError;
			copy.AdcTriggerImmediately = AdcTriggerImmediately;
			copy.AdcTriggerMsgCnt = AdcTriggerMsgCnt;
			copy.AdcTriggerData = AdcTriggerData;
			copy.MasterSamplingRate = MasterSamplingRate.Clone() as uint[];
			copy.MasterSamplingRateHs = MasterSamplingRateHs.Clone() as uint[];
			copy.MasterMaxRx = MasterMaxRx;
			
			return copy;
		}
		
		/// <summary>
		/// Display name for a board type. Values not listed, including integers cast to BoardType,
		/// throw NotImplementedException. Keep the cases in step with
		/// Board.ConvertFromManagedBoardType.
		/// </summary>
		static public string GetBoardTypeAsString(BoardType board_type)
		{
			switch (board_type)
			{
				case BoardType.TRACII_XL:
					return "brabevex Tracii XL";
				case BoardType.TRACII_XL2:
					return "brabevex Tracii XL 2.0";
				case BoardType.CONNII:
					return "brabevex Connii";
				case BoardType.CONNII_MM:
					return "brabevex Connii MM";
				case BoardType.CONNII_MM2:
					return "brabevex Connii MM 2.0";
				case BoardType.DUMMY:
					return "Dummy";
				default:
					throw new NotImplementedException("This BoardType is unknown.");
			}
		}
		
		/// <summary>
		/// Gets or sets the IP address of the board
		/// </summary>
		public IPAddress IpAddress
		{
			get
			{
				return m_ip_address;
			}
			set
			{
				// Stores the reference as given, including null, which later makes Clone() fail on
				// GetAddressBytes().
				m_ip_address = value;
			}
		}
		
		/// <summary>
		/// Gets or sets the DNS name of the board
		/// </summary>
		public string DnsName
		{
			get
			{
				return m_dns_name;
			}
			set
			{
				m_dns_name = value;
			}
		}
		
		/// <summary>
		/// Gets or sets the IP port of the board
		/// </summary>
		public ushort IpPort
		{
			get
			{
				return m_ip_port;
			}
			set
			{
				m_ip_port = value;
			}
		}
		
		/// <summary>
		/// Gets or sets the printed port string on the label of the physical board
		/// </summary>
		public string Port
		{
			get
			{
				return m_port;
			}
			set
			{
				m_port = value;
			}
		}
		
		/// <summary>
		/// Gets or sets the serial number of the board
		/// </summary>
		public ushort SerialNumber
		{
			get
			{
				return m_serial_no;
			}
			set
			{
				m_serial_no = value;
			}
		}
		
		/// <summary>
		/// Gets or sets the internal serial number of the board
		/// </summary>
		public ulong InternalSerialNumber
		{
			get
			{
				return m_int_serial_no;
			}
			set
			{
				m_int_serial_no = value;
			}
		}
		
		/// <summary>
		/// Gets or sets the hardware/software versions of the board as currently detected by the server
		/// </summary>
		public System.Collections.Generic.Dictionary<string, System.Version> Versions
		{
			// Returns the live dictionary, so edits through it change this object. The setter
			// keeps the caller's reference without copying.
			get
			{
				return m_versions;
			}
			set
			{
				m_versions = value;
			}
		}
		
		/// <summary>
		/// Gets or sets the hardware/software versions that have to be active.
		/// Connect2IServer() uses this to check if the version of an installed and running firmware
		/// is ok. If not, it can throw a version conflict exception.
		/// </summary>
		public System.Collections.Generic.Dictionary<string, System.Version> RequiredVersions
		{
			get
			{
				return m_required_versions;
			}
			set
			{
				m_required_versions = value;
			}
		}
		
		/// <summary>
		/// Gets or sets the current state of the LDSwitch (0x00-0x03).
		/// </summary>
		public ushort[] LevelCodes
		{
			// Returns the stored array itself. The setter neither copies it nor checks the
			// 0x00-0x03 range.
			get
			{
				return m_ld_values;
			}
			set
			{
				m_ld_values = value;
			}
		}
		
		/// <summary>
		/// Gets or sets the board type. This is a brabevex-internal type index.
		/// </summary>
		public BoardType BoardType
		{
			get
			{
				return m_board_type;
			}
			set
			{
				m_board_type = value;
			}
		}
		
		/// <summary>
		/// Gets or sets the software service contract of the board
		/// </summary>
		public ServiceContracts ServiceContract
		{
			get
			{
				return m_service_contract;
			}
			set
			{
				m_service_contract = value;
			}
		}
		
		/// <summary>
		/// Gets or sets the required software service contract of the board.
		/// Connect2IServer() uses this to check if the service contract
		/// of the firmware is still valid. If not, it can throw an exception.
		/// </summary>
		public DateTime RequiredServiceContract
		{
			get
			{
				return m_required_service_contract;
			}
			set
			{
				m_required_service_contract = value;
			}
		}
		
		/// <summary>
		/// Gets or sets the timestamp timebase of the board
		/// </summary>
		public uint TimestampTimebase
		{
			get
			{
				return m_timestamp_timebase;
			}
			set
			{
				m_timestamp_timebase = value;
			}
		}
		
		/// <summary>
		/// Gets or sets the testpin START logic
		/// </summary>
		public bool TestpinStart
		{
			get
			{
				return m_tp_start;
			}
			set
			{
				m_tp_start = value;
			}
		}
		
		/// <summary>
		/// Gets or sets the testpin STOP logic
		/// </summary>
		public bool TestpinStop
		{
			get
			{
				return m_tp_stop;
			}
			set
			{
				m_tp_stop = value;
			}
		}
		
		/// <summary>
		/// Gets or sets the testpin ACK logic
		/// </summary>
		public bool TestpinAck
		{
			get
			{
				return m_tp_ack;
			}
			set
			{
				m_tp_ack = value;
			}
		}
		
		/// <summary>
		/// Gets or sets the testpin ERROR logic
		/// </summary>
		public bool TestpinError
		{
			get
			{
				return m_tp_error;
			}
			set
			{
				m_tp_error = value;
			}
		}
		
		/// <summary>
		/// Gets or sets the testpin NACK logic
		/// </summary>
		public bool TestpinNack
		{
			get
			{
				return m_tp_nack;
			}
			set
			{
				m_tp_nack = value;
			}
		}
		
		/// <summary>
		/// Gets or sets the testpin OUT logic
		/// </summary>
		public byte TestpinsOut
		{
			get
			{
				return m_tp_out;
			}
			set
			{
				m_tp_out = value;
			}
		}
		
		/// <summary>
		/// Gets or sets the testpin IN logic
		/// </summary>
		public byte TestpinsIn
		{
			get
			{
				return m_tp_in;
			}
			set
			{
				m_tp_in = value;
			}
		}
		
		/// <summary>
		/// Gets or sets the availability of a tracer on this board
		/// </summary>
		public bool Tracer
		{
			get
			{
				return m_tracer;
			}
			set
			{
				m_tracer = value;
			}
		}
		
		/// <summary>
		/// Gets or sets the availability of a master on this board
		/// </summary>
		public bool Master
		{
			get
			{
				return m_master;
			}
			set
			{
				m_master = value;
			}
		}
		
		/// <summary>
		/// Gets or sets the availability of an adc device on this board
		/// </summary>
		public bool Adc
		{
			get
			{
				return m_adc;
			}
			set
			{
				m_adc = value;
			}
		}
		
		/// <summary>
		/// Gets or sets the availability of a negative tester on this board
		/// </summary>
		public bool NegativeTester
		{
			get
			{
				return m_negative_tester;
			}
			set
			{
				m_negative_tester = value;
			}
		}
		/// <summary>
		/// Gets or sets the availability of a SMB-compatible bus type
		/// </summary>
		public bool BusTypeSmb
		{
			get
			{
				return m_bt_smb;
			}
			set
			{
				m_bt_smb = value;
			}
		}
		
		/// <summary>
		/// Gets or sets the status of the hardware license mode demo (limited range of i2c addresses that can be used)
		/// </summary>
		public bool DemoLicense
		{
			get
			{
				return m_demo_license;
			}
			set
			{
				m_demo_license = value;
			}
		}
		
		/// <summary>
		/// Gets or sets the information about available software licenses
		/// </summary>
		public SoftwareLicenses SoftwareLicenses
		{
			get
			{
				return m_sw_licenses;
			}
			set
			{
				m_sw_licenses = value;
			}
		}
		
		/// <summary>
		/// Gets or sets max. PULL-Up termination onoff delay
		/// </summary>
		public uint[] Termination
		{
			get
			{
				return m_term_onoff;
			}
			set
			{
				m_term_onoff = value;
			}
		}
		
		/// <summary>
		/// Gets or sets minimum signal level for logical LOW
		/// </summary>
		public byte[] LowLevelThreshold
		{
			get
			{
				return m_ll_threshold;
			}
			set
			{
				m_ll_threshold = value;
			}
		}
		
		/// <summary>
		/// Gets or sets maximum signal level for logical HIGH
		/// </summary>
		public byte[] HighLevelThreshold
		{
			get
			{
				return m_hl_threshold;
			}
			set
			{
				m_hl_threshold = value;
			}
		}
		
		/// <summary>
		/// Gets or sets possible VCC supply in mV
		/// </summary>
		public ushort[] I2cVccSupply
		{
			get
			{
				return m_i2c_vcc;
			}
			set
			{
				m_i2c_vcc = value;
			}
		}
		
		/// <summary>
		/// Gets or sets possible sampling rates of the ADC
		/// </summary>
		public uint[] AdcSamplingrate
		{
			get
			{
				return m_adc_samplingrate;
			}
			set
			{
				m_adc_samplingrate = value;
			}
		}
		
		/// <summary>
		/// Gets or sets max. pull-up current in mA
		/// </summary>
		public uint PullUpCurrentMax
		{
			get
			{
				return m_adc_pullup_current_max;
			}
			set
			{
				m_adc_pullup_current_max = value;
			}
		}
		
		/// <summary>
		/// Gets or sets max. vcc supply of the adc on the device
		/// </summary>
		public ushort AdcVcc
		{
			get
			{
				return m_adc_board_supply_vcc;
			}
			set
			{
				m_adc_board_supply_vcc = value;
			}
		}
		
		/// <summary>
		/// Gets or sets the depth of the adc
		/// </summary>
		public uint AdcSamplingDepth
		{
			get
			{
				return m_adc_sampling_depth;
			}
			set
			{
				m_adc_sampling_depth = value;
			}
		}
		
		/// <summary>
		/// Gets or sets the maximum number of samples taken before the trigger event
		/// </summary>
		public uint AdcMaxPretrigger
		{
			get
			{
				return m_adc_max_pretrigger;
			}
			set
			{
				m_adc_max_pretrigger = value;
			}
		}
		
		/// <summary>
		/// Gets or sets the start trigger
		/// </summary>
		public bool AdcTriggerStart
		{
			get
			{
				return m_adc_trigger_start;
			}
			set
			{
				m_adc_trigger_start = value;
			}
		}
		
		/// <summary>
		/// Gets or sets the stop trigger
		/// </summary>
		public bool AdcTriggerStop
		{
			get
			{
				return m_adc_trigger_stop;
			}
			set
			{
				m_adc_trigger_stop = value;
			}
		}
		
		/// <summary>
		/// Gets or sets the ack trigger
		/// </summary>
		public bool AdcTriggerAck
		{
			get
			{
				return m_adc_trigger_ack;
			}
			set
			{
				m_adc_trigger_ack = value;
			}
		}
		
		/// <summary>
		/// Gets or sets the nack trigger
		/// </summary>
		public bool AdcTriggerNack
		{
			get
			{
				return m_adc_trigger_nack;
			}
			set
			{
				m_adc_trigger_nack = value;
			}
		}
		
		/// <summary>
		/// Gets or sets the testpin 1 trigger
		/// </summary>
		public bool AdcTriggerTestpin1
		{
			get
			{
				return m_adc_trigger_testpin1;
			}
			set
			{
				m_adc_trigger_testpin1 = value;
			}
		}
		
		/// <summary>
		/// Gets or sets the testpin 2 trigger
		/// </summary>
		public bool AdcTriggerTestpin2
		{
			get
			{
				return m_adc_trigger_testpin2;
			}
			set
			{
				m_adc_trigger_testpin2 = value;
			}
		}
		
		/// <summary>
		/// Gets or sets the error trigger
		/// </summary>
		public bool AdcTriggerError
		{
			get
			{
				return m_adc_trigger_error;
			}
			set
			{
				m_adc_trigger_error = value;
			}
		}
		
		/// <summary>
		/// Gets or sets the immediate trigger
		/// If this bit is set, the adc is triggered as soon as possible
		/// after calling Start()
		/// </summary>
		public bool AdcTriggerImmediately
		{
			get
			{
				return m_adc_trigger_immediately;
			}
			set
			{
				m_adc_trigger_immediately = value;
			}
		}
		
		/// <summary>
		/// Gets or sets the msg count trigger
		/// </summary>
		public bool AdcTriggerMsgCnt
		{
			get
			{
				return m_adc_trigger_msgcnt;
			}
			set
			{
				m_adc_trigger_msgcnt = value;
			}
		}
		
		/// <summary>
		/// Gets or sets triggerdata (mask for start/stop sequences)
		/// to check specific trigger on the bus
		/// </summary>
		public byte AdcTriggerData
		{
			get
			{
				return m_adc_trigger_data;
			}
			set
			{
				m_adc_trigger_data = value;
			}
		}
		
		/// <summary>
		/// Gets or sets all I2C master bus sampling rates
		/// </summary>
		public uint[] MasterSamplingRate
		{
			get
			{
				return m_master_sampling_rate;
			}
			set
			{
				m_master_sampling_rate = value;
			}
		}
		
		/// <summary>
		/// Gets or sets all high speed mode I2C master bus sampling rates
		/// </summary>
		public uint[] MasterSamplingRateHs
		{
			get
			{
				return m_master_sampling_rate_hs;
			}
			set
			{
				m_master_sampling_rate_hs = value;
			}
		}
		
		/// <summary>
		/// Gets or sets the maximum receive length of the CMaster module regardless of any buffer size configurations in the I2C master FPGA.
		/// </summary>
		public uint MasterMaxRx
		{
			get
			{
				return m_master_max_rx;
			}
			set
			{
				m_master_max_rx = value;
			}
		}
	}
}
