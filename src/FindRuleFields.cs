/*
 * Stores three independent boolean find flags behind an empty abstract base type. Two instances
 * are equal when all three flags match. The hash code is built from the same three flags, so it
 * stays consistent with that equality. ToString writes one line per flag.
 */
using System;
using System.Text;

namespace brabevex.I2cApi.DotNet
{
    public abstract class FindRuleSubMessage
    {
        public FindRuleSubMessage()
        { }
    }

    public sealed class FindRuleI2cAddressStatus : FindRuleSubMessage, IEquatable<FindRuleI2cAddressStatus>
    {
        bool m_find_with_ack;
        bool m_find_with_nack;
        bool m_find_with_no_confirmation;

        public override bool Equals(object obj)
        {
            // A null, or an object of another type, becomes null through as, and the typed
            // overload then returns false.
            return Equals(obj as FindRuleI2cAddressStatus);
        }

        public bool Equals(FindRuleI2cAddressStatus obj)
        {
            const bool bTrue = true;
            const bool bFalse = false;
            if (object.ReferenceEquals(obj, null) == bTrue)
            {
                return bFalse;
            }
            if (object.ReferenceEquals(obj, this) == bTrue)
            {
                return bTrue;
            }

            if (m_find_with_ack == obj.m_find_with_ack
                && m_find_with_nack == obj.m_find_with_nack
                && m_find_with_no_confirmation == obj.m_find_with_no_confirmation)
            {
                return bTrue;
            }
            return bFalse;
        }

        public override int GetHashCode()
        {
            // bool.GetHashCode gives 1 for true and 0 for false, so the XOR is always 0 or 1. For
            // example, ack=true, nack=true and no-confirmation=false gives 1^1^0 = 0, the same
            // hash as all false; Equals still tells these two apart.
            int ret =
              m_find_with_ack.GetHashCode()
              ^ m_find_with_nack.GetHashCode()
              ^ m_find_with_no_confirmation.GetHashCode();

            return ret;
        }

        public override string ToString()
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder("FindRuleI2cAddressStatus\r\n");
            sb.AppendFormat("  FindWithAck={0}\r\n", m_find_with_ack);
            sb.AppendFormat("  FindWithNack={0}\r\n", m_find_with_nack);
            sb.AppendFormat("  FindWithNoConfirmation={0}\r\n", m_find_with_no_confirmation);

            return sb.ToString();
        }

        public bool FindWithAck
        {
            get { return m_find_with_ack; }
            set { m_find_with_ack = value; }
        }

        public bool FindWithNack
        {
            get { return m_find_with_nack; }
            set { m_find_with_nack = value; }
        }

        public bool FindWithNoConfirmation
        {
            get { return m_find_with_no_confirmation; }
            set { m_find_with_no_confirmation = value; }
        }
    }
}
