/*
 * Defines the rule objects for a search over bus traffic: length, status, byte-time,
 * sub-message-time, idle-time, message-time, error and test-pin rules, plus a container that pairs
 * a direction with one sub-rule. Each rule class holds one or two settable fields, compares equal
 * by value, hashes by XOR of its field hashes and renders a CRLF-separated summary whose field
 * lines are indented two spaces. Four rule types derive from FindRuleSubMessage and can sit inside
 * FindRuleSubMessageContainerAnyPos, which delegates equality, hashing and text to its sub-rule.
 * No setter checks ranges, so a minimum larger than its maximum is stored as given.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace brabevex.I2cApi.DotNet
{

    /// <summary>
    /// Abstract base for the rule types that derive from it directly; it holds no state and gives
    /// derived types only the hex-formatting helper.
    /// </summary>
    public abstract class FindRuleMessage
    {
        /// <summary>
        /// Renders bytes as uppercase two-digit hex separated by single spaces, so {0x0A, 0xFF}
        /// gives "0A FF" and an empty array gives "". A null array fails at data.Length.
        /// </summary>
        protected string ByteArrayToString(byte[] data)
        {
            StringBuilder str = new StringBuilder();

            int i = 0;
            // The guard keeps the do-while from reading data[0] when the array is empty, since a
            // do-while runs its body once before testing.
            if (0 < data.Length)
            {
                do
                {

                    str.AppendFormat("{0:X2} ", data[i]);
                    i++;
                }
                while (i < data.Length);
            }

            // Every byte adds a trailing space, so this drops the last separator; the length check
            // keeps Remove from getting index -1 when nothing was appended.
            if (str.Length > 0)
            {
                str.Remove(str.Length - 1, 1);
            }

            return str.ToString();
        }

        public FindRuleMessage()
        {
        }
    }

    /// <summary>
    /// Length-range rule usable as a sub-rule; both bounds start at 0 and are compared and printed
    /// as plain ints.
    /// </summary>
    public sealed class FindRuleDataLength : FindRuleSubMessage, IEquatable<FindRuleDataLength>
    {
        private int _minLength;
        private int _maxLength;

        /// <summary>
        /// The "as" cast turns null or any other type into null, which the typed overload answers
        /// with false, so rules of different classes never compare equal.
        /// </summary>
        public sealed override bool Equals(object obj)
        {
            return Equals(obj as FindRuleDataLength);
        }

        /// <summary>
        /// Value equality on both bounds: two separate instances with the same minimum and maximum
        /// are equal.
        /// </summary>
        public bool Equals(FindRuleDataLength obj)
        {
            if (Object.ReferenceEquals(obj, null))
            {
                return false;
            }

            if (Object.ReferenceEquals(this, obj))
            {
                return true;
            }

            if (_minLength == obj._minLength && _maxLength == obj._maxLength)
            {
                return true;
            }

            return false;

        }

        /// <summary>
        /// An int hashes to its own value, so bounds 2 and 8 give 2 ^ 8 = 10, and equal bounds
        /// always hash to 0; equal objects still get equal hashes, as the equality contract needs.
        /// </summary>
        public sealed override int GetHashCode()
        {
            int i = _minLength;
            int i2 = _maxLength;

            return i.GetHashCode() ^ i2.GetHashCode();
        }

        /// <summary>
        /// With bounds 2 and 8 this yields a header line, then "  Minimum=2" and "  Maximum=8",
        /// each ending in CRLF; the container's ToString depends on that two-space field indent.
        /// </summary>
        public sealed override string ToString()
        {
            StringBuilder m = new StringBuilder("FindRuleDataLength\r\n");
            m.AppendFormat("  Minimum={0}\r\n", _minLength);
            m.AppendFormat("  Maximum={0}\r\n", _maxLength);
            return m.ToString();
        }

        public int MinimumLength { get { return _minLength; } set { _minLength = value; } }
        public int MaximumLength { get { return _maxLength; } set { _maxLength = value; } }
    }

    /// <summary>
    /// Acknowledge-status rule usable as a sub-rule; a new instance holds NACK because that member
    /// has value 0.
    /// </summary>
    public sealed class FindRuleDataStatus : FindRuleSubMessage, IEquatable<FindRuleDataStatus>
    {
        public enum NackAck 
        {
            ACK = 0x01,
            NACK = 0x00
        }

        private NackAck _nackAck;

        public sealed override bool Equals(object obj)
        {
            return Equals(obj as FindRuleDataStatus);
        }

        public bool Equals(FindRuleDataStatus obj)
        {
            if (Object.ReferenceEquals(obj, null))
            {
                return false;
            }

            if (Object.ReferenceEquals(this, obj))
            {
                return true;
            }

            if (_nackAck == obj._nackAck)
            {
                return true;
            }

            return false;

        }

        /// <summary>
        /// The hash is that of the single enum field, matching Equals, which compares only that
        /// field.
        /// </summary>
        public sealed override int GetHashCode()
        {
            NackAck n = _nackAck;

            return n.GetHashCode();
        }

        /// <summary>
        /// The enum formats by member name, giving "  Status=ACK"; a value outside the two members
        /// formats as its number.
        /// </summary>
        public sealed override string ToString()
        {
            string s = "FindRuleDataStatus\r\n";
            NackAck n = _nackAck;
            return s + String.Format("  Status={0}\r\n", n);
        }

        public NackAck Status { get { return _nackAck; } set { _nackAck = value; } }

    }

    /// <summary>
    /// Byte-time range rule usable as a sub-rule, with unsigned 64-bit bounds; its equality, hash
    /// and text follow the length rule's pattern.
    /// </summary>
    public sealed class FindRuleByteTime : FindRuleSubMessage, IEquatable<FindRuleByteTime>
    {
        private UInt64 _minTime;
        private UInt64 _maxTime;

        public sealed override bool Equals(object obj)
        {
            return Equals(obj as FindRuleByteTime);
        }

        public bool Equals(FindRuleByteTime obj)
        {
            if (Object.ReferenceEquals(obj, null))
            {
                return false;
            }

            if (Object.ReferenceEquals(this, obj))
            {
                return true;
            }

            if (_minTime == obj._minTime && _maxTime == obj._maxTime)
            {
                return true;
            }

            return false;

        }

        /// <summary>
        /// The UInt64 hashes fold each value to 32 bits before the XOR, so distinct ranges can
        /// share a hash; Equals still tells them apart.
        /// </summary>
        public sealed override int GetHashCode()
        {
            UInt64 ui = _minTime;
            UInt64 ui2 = _maxTime;

            return ui.GetHashCode() ^ ui2.GetHashCode();
        }

        public sealed override string ToString()
        {
            StringBuilder m = new StringBuilder("FindRuleByteTime\r\n");
            m.AppendFormat("  Minimum={0}\r\n", _minTime);
            m.AppendFormat("  Maximum={0}\r\n", _maxTime);
            return m.ToString();
        }

        public UInt64 MinimumTime { get { return _minTime; } set { _minTime = value; } }
        
        public UInt64 MaximumTime { get { return _maxTime; } set { _maxTime = value; } }
    }
   
    /// <summary>
    /// Same shape as the byte-time rule but a separate type, so a FindRuleSubMessageTime and a
    /// FindRuleByteTime with equal bounds are still unequal.
    /// </summary>
    public sealed class FindRuleSubMessageTime : FindRuleSubMessage, IEquatable<FindRuleSubMessageTime>
    {
        private UInt64 _minTime;
        private UInt64 _maxTime;

        public sealed override bool Equals(object obj)
        {
            return Equals(obj as FindRuleSubMessageTime);
        }

        public bool Equals(FindRuleSubMessageTime obj)
        {
            if (Object.ReferenceEquals(obj, null))
            {
                return false;
            }

            if (Object.ReferenceEquals(this, obj))
            {
                return true;
            }

            if (_minTime == obj._minTime && _maxTime == obj._maxTime)
            {
                return true;
            }

            return false;

        }

        public sealed override int GetHashCode()
        {
            UInt64 ui = _minTime;
            UInt64 ui2 = _maxTime;

            return ui.GetHashCode() ^ ui2.GetHashCode();
        }

        public sealed override string ToString()
        {
            StringBuilder m = new StringBuilder("FindRuleSubMessageTime\r\n");
            m.AppendFormat("  Minimum={0}\r\n", _minTime);
            m.AppendFormat("  Maximum={0}\r\n", _maxTime);
            return m.ToString();
        }

        public UInt64 MinimumTime { get { return _minTime; } set { _minTime = value; } }

        public UInt64 MaximumTime { get { return _maxTime; } set { _maxTime = value; } }
    }

    /// <summary>
    /// Idle-time range rule that derives from FindRuleMessage rather than FindRuleSubMessage, so it
    /// cannot be assigned to the container's SubMessage.
    /// </summary>
    public sealed class FindRuleIdleTime : FindRuleMessage, IEquatable<FindRuleIdleTime>
    {
        private UInt64 _minTime;
        private UInt64 _maxTime;

        public sealed override bool Equals(object obj)
        {
            return Equals(obj as FindRuleIdleTime);
        }

        public bool Equals(FindRuleIdleTime obj)
        {
            if (Object.ReferenceEquals(obj, null))
            {
                return false;
            }

            if (Object.ReferenceEquals(this, obj))
            {
                return true;
            }

            if (_minTime == obj._minTime && _maxTime == obj._maxTime)
            {
                return true;
            }

            return false;

        }

        public sealed override int GetHashCode()
        {
            UInt64 ui = _minTime;
            UInt64 ui2 = _maxTime;

            return ui.GetHashCode() ^ ui2.GetHashCode();
        }

        public sealed override string ToString()
        {
            StringBuilder m = new StringBuilder("FindRuleIdleTime\r\n");
            m.AppendFormat("  Minimum={0}\r\n", _minTime);
            m.AppendFormat("  Maximum={0}\r\n", _maxTime);
            return m.ToString();
        }

        public UInt64 MinimumTime { get { return _minTime; } set { _minTime = value; } }

        public UInt64 MaximumTime { get { return _maxTime; } set { _maxTime = value; } }
    }

    /// <summary>
    /// Message-time range rule, also derived straight from FindRuleMessage, with the same min/max
    /// equality, hash and text pattern.
    /// </summary>
    public sealed class FindRuleMessageTime : FindRuleMessage, IEquatable<FindRuleMessageTime>
    {
        private UInt64 _minTime;
        private UInt64 _maxTime;

        public sealed override bool Equals(object obj)
        {
            return Equals(obj as FindRuleMessageTime);
        }

        public bool Equals(FindRuleMessageTime obj)
        {
            if (Object.ReferenceEquals(obj, null))
            {
                return false;
            }

            if (Object.ReferenceEquals(this, obj))
            {
                return true;
            }

            if (_minTime == obj._minTime && _maxTime == obj._maxTime)
            {
                return true;
            }

            return false;

        }

        public sealed override int GetHashCode()
        {
            UInt64 ui = _minTime;
            UInt64 ui2 = _maxTime;

            return ui.GetHashCode() ^ ui2.GetHashCode();
        }

        public sealed override string ToString()
        {
            StringBuilder m = new StringBuilder("FindRuleMessageTime\r\n");
            m.AppendFormat("  Minimum={0}\r\n", _minTime);
            m.AppendFormat("  Maximum={0}\r\n", _maxTime);
            return m.ToString();
        }

        public UInt64 MinimumTime { get { return _minTime; } set { _minTime = value; } }

        public UInt64 MaximumTime { get { return _maxTime; } set { _maxTime = value; } }
    }

    public sealed class FindRuleError : FindRuleMessage, IEquatable<FindRuleError>
    {
        /// <summary>
        /// Members take values 0 through 3, so a new FindRuleError holds I2C_PROTOCOL_ERROR until
        /// Error is set.
        /// </summary>
        public enum ErrorType
        {
            TRACER_RESTARTED = 3,
            SMBUS_POWER_OFF = 2,
            SMBUS_POWER_ON = 1,
            I2C_PROTOCOL_ERROR = 0

        }

        private ErrorType _error;

        public sealed override bool Equals(object obj)
        {
            return Equals(obj as FindRuleError);
        }

        public bool Equals(FindRuleError obj)
        {
            if (Object.ReferenceEquals(obj, null))
            {
                return false;
            }

            if (Object.ReferenceEquals(this, obj))
            {
                return true;
            }

            if (_error == obj._error)
            {
                return true;
            }

            return false;

        }

        public sealed override int GetHashCode()
        {
            ErrorType e = _error;

            return e.GetHashCode();
        }

        /// <summary>
        /// Prints the error by member name, for example "  Error=SMBUS_POWER_ON".
        /// </summary>
        public sealed override string ToString()
        {
            string s = "FindRuleError\r\n";
            ErrorType e = _error;
            return s + String.Format("  Error={0}\r\n", e);
        }

        public ErrorType Error { get { return _error; } set { _error = value; } }

    }

    /// <summary>
    /// Test-pin rule pairing a pin number with an edge or level condition; the default is pin 0
    /// with RISING_EDGE.
    /// </summary>
    public sealed class FindRuleTestPin : FindRuleMessage, IEquatable<FindRuleTestPin>
    {
        public enum State
        {
            RISING_EDGE = 0,
            FALLING_EDGE = 1,
            HIGH_LEVEL = 2,
            LOW_LEVEL = 3
        }

        /// <summary>
        /// The pin number is stored as any int; nothing limits it to a range.
        /// </summary>
        private int _testPin;
        private State _state;

        public sealed override bool Equals(object obj)
        {
            return Equals(obj as FindRuleTestPin);
        }

        public bool Equals(FindRuleTestPin obj)
        {
            if (Object.ReferenceEquals(obj, null))
            {
                return false;
            }

            if (Object.ReferenceEquals(this, obj))
            {
                return true;
            }

            if (_testPin == obj._testPin && _state == obj._state)
            {
                return true;
            }

            return false;

        }

        public sealed override int GetHashCode()
        {
            int i = _testPin;
            State s = _state;

            // Pin 2 with FALLING_EDGE (1) and pin 1 with HIGH_LEVEL (2) both hash to 3; that is
            // allowed because Equals compares the fields separately.
            return s.GetHashCode() ^ i.GetHashCode();
        }

        public sealed override string ToString()
        {
            StringBuilder m = new StringBuilder("FindRuleTestPin\r\n");
            m.AppendFormat("  TestPin={0}\r\n", _testPin);
            m.AppendFormat("  TestPinState={0}\r\n", _state);
            return m.ToString();
        }

        public int TestPin { get { return _testPin; } set { _testPin = value; } }
        public State TestPinState { get { return _state; } set { _state = value; } }
    }

    /// <summary>
    /// Wraps one sub-rule with a direction; only FindRuleSubMessage types fit, so the idle,
    /// message-time, error and test-pin rules cannot be nested here.
    /// </summary>
    public sealed class FindRuleSubMessageContainerAnyPos : FindRuleMessage, IEquatable<FindRuleSubMessageContainerAnyPos>
    {
        /// <summary>
        /// A new container has Direction TX, the member with value 0.
        /// </summary>
        public enum TxRx
        {
            TX = 0,
            RX = 1,
            TX_RX = 2
        }

        private TxRx _txrx;
        /// <summary>
        /// May be null; Equals, GetHashCode and ToString each treat null as "no sub-rule" instead
        /// of calling through it.
        /// </summary>
        private FindRuleSubMessage _subMessage;

        public sealed override bool Equals(object obj)
        {
            return Equals(obj as FindRuleSubMessageContainerAnyPos);
        }

        public bool Equals(FindRuleSubMessageContainerAnyPos obj)
        {
            if (Object.ReferenceEquals(obj, null))
            {
                return false;
            }

            if (Object.ReferenceEquals(this, obj))
            {
                return true;
            }

            // Direction is compared first, so containers that differ only in direction are unequal
            // whatever their sub-rules hold.
            if (_txrx != obj._txrx)
            {
                return false;
            }

            // Two null sub-rules count as equal; null against a non-null sub-rule is unequal.
            if (Object.ReferenceEquals(_subMessage, null))
            {
                return Object.ReferenceEquals(obj._subMessage, null);
            }

            // Delegates to the sub-rule's Equals(object); for the sub-rule classes here that
            // routes through the "as" cast, so sub-rules of different classes compare unequal.
            return _subMessage.Equals(obj._subMessage);
        }

        /// <summary>
        /// Starts from the direction's hash (RX gives 1) and XORs in the sub-rule's hash only when
        /// one is set, so a null sub-rule leaves just the direction's value.
        /// </summary>
        public sealed override int GetHashCode()
        {
            TxRx t = _txrx;
            int i = t.GetHashCode();
            if (!Object.ReferenceEquals(_subMessage, null))
            {
                i ^=  _subMessage.GetHashCode();
            }
            
            return i;
        }

        public sealed override string ToString()
        {
            StringBuilder b = new StringBuilder("FindRuleSubMessageContainerAnyPos\r\n");
            b.AppendFormat("  Direction={0}\r\n", _txrx);
            b.Append("  SubMessage\r\n");
            // This indents the nested summary under its parent. The first line gets four spaces
            // from the format string. Each following line that started with one space gets four
            // more, so "  Minimum=" becomes "      Minimum=" (six spaces). The nested text's final
            // line break has no space after it, so it is left unchanged. A null sub-rule adds
            // nothing, as in Equals and GetHashCode.
            if (!Object.ReferenceEquals(_subMessage, null))
                b.AppendFormat("    {0}", _subMessage.ToString().Replace("\r\n ", "\r\n     "));
            return b.ToString();
        }

        public TxRx Direction { get { return _txrx; } set { _txrx = value; } }

        /// <summary>
        /// Stores the reference as given, so changing the sub-rule's bounds later also changes this
        /// container's equality, hash and text.
        /// </summary>
        public FindRuleSubMessage SubMessage { get { return _subMessage; } set { _subMessage = value; } }
    }

}
