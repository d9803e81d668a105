using System;
using System.Collections.Generic;
using System.Text;

namespace brabevex.I2cApi.DotNet
{

  /// <summary>FindLogicContainerMessage</summary>
  public sealed class FindLogicContainerMessage: FindRuleMessage, IEquatable<FindLogicContainerMessage>
  {
    public override bool Equals(object obj) { return this.Equals(obj as FindLogicContainerMessage); }
    public bool Equals(FindLogicContainerMessage obj)
    {
      // Is objcet of the same class?
      if (ReferenceEquals(obj, null)) return false;
      // Is this the same Instance?
      if (ReferenceEquals(obj, this)) return true;
      // Separate elements
      if (LogicOperation != obj.LogicOperation) return false;
      // Rules are compared in order, so the same rules in a different order make the containers
      // unequal.
      if (!ListUtil.SequenceEqual<FindRuleMessage>(obj.Rules, this.Rules)) return false;
      // Return evaluated comparison
      return true;
    }

    public override int GetHashCode()
    {
      // Separate elements
      Logic efLogicOperation = LogicOperation;
      List<FindRuleMessage> lsFindRules = Rules;
      // The hash combines the operation with a hash taken over the whole rule sequence, which
      // matches the ordered comparison in Equals.
      return efLogicOperation.GetHashCode() ^ ListUtil.SequenceHashCode<FindRuleMessage>(lsFindRules);
    }

    public override string ToString()
    {
      // Append basic class information
      StringBuilder rStrInfo = new StringBuilder("FindLogicContainerMessage\r\n");
      // Append elements
      rStrInfo.AppendFormat("  LogicOperation={0}\r\n", LogicOperation);
      for (int i = 0; Rules != null && i < Rules.Count; ++i)
      {
        rStrInfo.AppendFormat("  Rules[{0}]\r\n", i);
        // Each nested rule's lines are shifted right so a rule inside a container reads as one
        // level deeper.
        rStrInfo.AppendFormat("    {0}", Rules[i].ToString().Replace("\r\n ", "\r\n     "));
      }
      // Return created string
      return rStrInfo.ToString();
    }

    /// <summary>
    /// Get/set logic operation
    /// </summary>
    public Logic LogicOperation
    {
      get { return m_logicOperation; }
      set { m_logicOperation = value; }
    }
    Logic m_logicOperation;

    /// <summary>
    /// Get/set rules
    /// </summary>
    public List<FindRuleMessage> Rules
    {
      get { return m_rules; }
      set { m_rules = value; }
    }
    List<FindRuleMessage> m_rules;

    /// <summary>
    /// Possible values of 'Logic'
    /// </summary>
    public enum Logic { AND = 0x00, OR = 0x01, XOR = 0x02 };

  } // class

} // namespace
