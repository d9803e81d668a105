/*
 * Turns an IRD device description into the source of a C# wrapper class that talks to that device
 * over I2C. Compile loads and checks the IRD file and opens the output file. CompileBackend then
 * writes the class from top to bottom: constructor, enums for named integer values, one property
 * or method per value, init code, private helper methods and fields. While values are emitted,
 * shared state collects the per-group init calls and a set of flags recording which helpers the
 * accessors call, so only those helpers are written afterwards. Generated member names are made
 * valid and unique through a shared list of names already taken.
 */
namespace brabevex.I2cApi.DotNet
{
  using System;
  using System.IO;
  using System.Text;
  using System.Collections.Generic;
  using System.Globalization;
  using System.Web;

  public sealed class IrdCompiler
  {
    /// <summary>
    /// Prepares state reused by every Compile call. The IrdMaster gets no board; in this class it
    /// is only asked for value groups, never for transfers. en-GB formatting gives '.' as the
    /// decimal separator for numbers written into the generated code. The formula parser reads
    /// numbers with the invariant culture and knows the single variable x.
    /// </summary>
    public IrdCompiler ()
    {
      m_ird_map = new IrdMap ();
      m_ird_master = new IrdMaster (null, m_ird_map);
      m_i2c_addr = new I2cAddress ();

      m_used_prop_names = new List<String> ();

      m_culture = new CultureInfo ("en-GB");

      m_math_expr = new MathExpression ();
      m_math_expr.CultureInfo = CultureInfo.InvariantCulture;
      m_math_expr.VariableNames = new string[] {"x"};
    }

    /// <summary>
    /// Writes the C# wrapper class of the device described by an IRD file.
    /// </summary>
    /// <param name="ird_path">The IRD file.</param>
    /// <param name="cs_path">The C# file to write.</param>
    /// <exception cref="ExceptionIrdMap">If the IRD file cannot be read.</exception>
    public void Compile (string ird_path, string cs_path)
    {
      // Kept for CompileBackend, which derives the generated class name and the file name used by
      // the generated constructor from it.
      m_ird_path = ird_path;
      m_ird_map.SetIrdFile (m_i2c_addr, ird_path);
      // Read (and verify) the file before the output file is created.
      m_ird_map.GetIrdDevice (m_i2c_addr);

      // Per-run state is reset here so one compiler instance can compile several files in turn;
      // stale flags or names from an earlier run would otherwise emit unused helpers or add __1
      // suffixes.
      m_init = new StringBuilder ();
      m_used_prop_names.Clear ();
      m_get_value_int_needed = m_set_value_int_needed = m_get_value_uint_needed = m_set_value_uint_needed = false;
      m_get_value_ascii_needed = m_set_value_ascii_needed = m_get_value_string_needed = m_set_value_string_needed = false;
      m_get_value_array_needed = m_set_value_array_needed = m_trigger_value_empty_needed = false;
      // Creating the writer creates or truncates the output file. If CompileBackend throws, the
      // finally block still closes the writer and whatever was written so far stays in the file.
      m_stream = new StreamWriter (cs_path);
      try
      {
        CompileBackend ();
      }
      finally
      {
        m_stream.Close ();
        m_stream = null;
      }
    }

    /// <summary>
    /// Accepts a string as numeric if it parses as a double under the current culture or under the
    /// invariant one, so "1.5" counts as a number whatever culture the machine uses.
    /// </summary>
    private bool IsNumber (string str)
    {
      double tmp;
      if (double.TryParse (str, out tmp) == true ||
          double.TryParse (str, NumberStyles.Float, CultureInfo.InvariantCulture, out tmp) == true)
        return true;

      return false;
    }

    /// <summary>
    /// Turns free text into an identifier. Purely numeric text keeps its digits, with separators
    /// and minus signs spelled out. Other text is camel-cased with every non-alphanumeric character
    /// dropped, and a prefix is added when the result would start with a digit or be empty.
    /// </summary>
    private string CreateCSharpName (string str, string prefix)
    {
      int i;

      {
        /* name begins with a number */
        if (IsNumber (str) == true)
        {
          // Example: "-1.5" with prefix "Value" becomes "Value_M_1_5". Both the invariant and the
          // current decimal separator are replaced, because IsNumber accepts either.
          string tmp;
          tmp = str.Replace (CultureInfo.InvariantCulture.NumberFormat.NumberDecimalSeparator, "_");
          tmp = tmp.Replace (CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator, "_");
          tmp = tmp.Replace ("-", "M_");
          return String.Format ("{0}_{1}", prefix, tmp);
        }
      }

      StringBuilder sb = new StringBuilder ();

      {
        /* make first letter after each "no letter" uppercase sign */

        bool is_no_letter = true;

        // Each run of non-alphanumeric characters is removed and the character after it is
        // uppercased, e.g. "supply voltage" becomes "SupplyVoltage". Digits count as alphanumeric,
        // so a letter right after a digit keeps its case.
        for (i = 0; i < str.Length; i++)
        {
          char chr = str[i];

          if (Char.IsLetterOrDigit (chr) == false)
          {
            is_no_letter = true;
            continue;
          }

          // The micro sign is mapped to 'u' before casing, so "µA" yields "UA" when it starts a
          // word.
          chr = chr == 'µ' ? 'u' : chr;

          if (is_no_letter == true)
          {
            chr = Char.ToUpper (chr);
            is_no_letter = false;
          }

          sb.Append (chr);
        }
      }

      {
        /* add prefix if string begins with a number or has no letter or number at all */
        if (sb.Length == 0 || Char.IsDigit (sb[0]))
          sb.Insert (0, prefix + "_");
      }

      // Example: "3 dB" is not a number; it camel-cases to "3DB" and is returned as "Property_3DB"
      // with prefix "Property". "%" leaves nothing behind and becomes just "Property_".
      return sb.ToString ();
    }

    /// <summary>
    /// Returns a name not yet in used_names and records it there, so later calls sharing the list
    /// avoid it too. On a clash, counter suffixes are tried from 1 upward: a second "Gain" becomes
    /// "Gain__1", a third "Gain__2".
    /// </summary>
    private string CreateUniqueCSharpName (string str, string prefix, List<String> used_names)
    {
      int count = 1;
      string new_name;
      string name;

      name = CreateCSharpName (str, prefix);
      new_name = name;

      if (used_names.Contains (name) == true)
      {
        do
        {
          new_name = String.Format ("{0}__{1}", name, count++);
        }
        while (used_names.Contains (new_name) == true);
      }

      used_names.Add (new_name);

      return new_name;
    }

    /// <summary>
    /// Maps byte width and signedness to the C# integer type of that size: widths 1, 2 and 4 give
    /// sbyte/short/int or byte/ushort/uint. Any other width falls through to the exception.
    /// </summary>
    private string TypeIntWidth2CSharpType (IrdDevice.TypeInt type_int)
    {
      if (type_int.SignedValue == true)
      {
        switch (type_int.Width)
        {
          case 1:
            return "sbyte";
          case 2:
            return "short";
          case 4:
            return "int";
        }
      }
      else
      {
        switch (type_int.Width)
        {
          case 1:
            return "byte";
          case 2:
            return "ushort";
          case 4:
            return "uint";
        }
      }

      throw new NotImplementedException ("Cannot convert \"TypeInt::width\", because the used width is unknown.");
    }

    /// <summary>
    /// Builds the enum for an integer type whose values have names, or returns an empty string.
    /// Types without value names get no enum. Neither do types whose formula can be inverted,
    /// because their properties are typed double. The enum name matches the one CompileIntValue
    /// uses as property type, since both call CreateCSharpName on the type id with the same prefix.
    /// </summary>
    private string CompileTypeInt (IrdDevice.TypeInt type_int)
    {
      if (type_int.ValueNames.Count == 0 || CompileFormulaSet (type_int) != "")
        return "";

      StringBuilder sb = new StringBuilder ();

      // Member names only need to be unique inside this enum, so a local list is used rather than
      // the shared property name list.
      List<string> used_names = new List<string> ();

      sb.AppendFormat ("    public enum {0} : {1}", CreateCSharpName (type_int.Id, "Enum"), TypeIntWidth2CSharpType(type_int));
      sb.AppendLine ();
      sb.AppendLine ("    {");

      // Value names are stored as signed or unsigned entries depending on SignedValue. Each branch
      // casts to the matching kind and uses its Start as the member value.
      if(type_int.SignedValue == true)
      {        
        foreach(var val in type_int.ValueNames)
        {
          IrdDevice.TypeInt.ValueNameInt32 vn = (IrdDevice.TypeInt.ValueNameInt32) val;

          string name;

          // A formula can only be present here when CompileFormulaSet returned empty for it, that
          // is, when it could not be parsed or solved. In that case the current culture's decimal
          // separator in the name is replaced by the en-GB one before the name is used.
          if (String.IsNullOrEmpty(type_int.Formula) == true)
            name = vn.Name;
          else
            name = vn.Name.Replace (CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator, m_culture.NumberFormat.NumberDecimalSeparator);

          string val_name = CreateUniqueCSharpName (name, "Value", used_names);
          // The raw name goes into the XML doc comment HTML-encoded, so characters such as < or &
          // do not break the generated documentation.
          sb.AppendLine (String.Format ("      /// <summary>{0}</summary>", HttpUtility.HtmlEncode (name)));
          sb.AppendLine (String.Format ("      {0} = {1},", val_name, vn.Start));
        }
      }
      else
      {
        foreach(var val in type_int.ValueNames)
        {
          IrdDevice.TypeInt.ValueNameUInt32 vn = (IrdDevice.TypeInt.ValueNameUInt32) val;

          string name;

          if (String.IsNullOrEmpty(type_int.Formula) == true)
            name = vn.Name;
          else
            name = vn.Name.Replace (CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator, m_culture.NumberFormat.NumberDecimalSeparator);

          string val_name = CreateUniqueCSharpName (name, "Value", used_names);
          sb.AppendLine (String.Format ("      /// <summary>{0}</summary>", HttpUtility.HtmlEncode (name)));
          sb.AppendLine (String.Format ("      {0} = {1},", val_name, vn.Start));
        }
      }

      sb.AppendLine ("    }");

      return sb.ToString ();
    }

    /// <summary>
    /// Writes an enum for every integer type that gets one; types of other kinds produce no output
    /// here.
    /// </summary>
    private void CompileTypes (Dictionary<String,IrdDevice.Type> types)
    {
      foreach(var t in types)
      {
        var type_int = t.Value as IrdDevice.TypeInt;

        if (type_int != null)
        {
          string str = CompileTypeInt (type_int);
          if (String.IsNullOrEmpty(str) == false)
            m_stream.WriteLine (str);

          continue;
        }
      }
    }

    /// <summary>
    /// Parses the type's formula, written in terms of the raw value x, and returns it as C# code.
    /// The generated getter declares a local named x, so this code can be pasted into it. Returns
    /// empty when there is no formula or it does not parse.
    /// </summary>
    private string CompileFormulaGet (IrdDevice.TypeInt type_int)
    {
      if (String.IsNullOrEmpty(type_int.Formula) == true)
        return "";

      MathExpression.INode node = m_math_expr.Parse (type_int.Formula);
      if (node == null)
        return "";

      return node.ToCSharpCode();
    }

    /// <summary>
    /// Produces the inverse of the formula. The expression is solved for x with the property's set
    /// value called value, so the generated setter can turn a value back into a raw number. Returns
    /// empty when there is no formula or when parsing or solving fails. Callers treat a non-empty
    /// result as the sign that a formula applies.
    /// </summary>
    private string CompileFormulaSet (IrdDevice.TypeInt type_int)
    {
      if (String.IsNullOrEmpty(type_int.Formula) == true)
        return "";

      MathExpression.INode node = m_math_expr.Parse (type_int.Formula);
      if (node == null)
        return "";

      MathExpression me = m_math_expr;

      node = me.Solve (node, me.VariableNames[0], "value");
      if (node == null)
        return "";

      return node.ToCSharpCode();
    }

    /// <summary>
    /// Builds the one-line XML summary for a generated member from the value name, adding the unit
    /// in parentheses when one is given. For example, name "Temperature" with unit "K" gives
    /// "Temperature (unit: K)" before encoding.
    /// </summary>
    private string CreateCommentForValue (IrdMaster.Value value)
    {
      string str = value.Name;
      if (string.IsNullOrEmpty (value.Unit) == false)
        str += String.Format (" (unit: {0})", value.Unit);

      return String.Format ("/// <summary>{0}</summary>", HttpUtility.HtmlEncode (str));
    }

    /// <summary>
    /// Writes a property for an integer value. Its type is double when an inverse formula exists,
    /// the plain integer type when there are no value names and no divider, double when there is a
    /// divider, and the type's enum otherwise. Signed values always go through the int helpers and
    /// unsigned ones through the uint helpers, whatever their width. Casts in the getter and setter
    /// convert between that type and the property type.
    /// </summary>
    private void CompileIntValue (IrdMaster.Value value, int msg_idx)
    {
      var type_int = value.Type as IrdDevice.TypeInt;
      string prop_type;

      string formula_get = CompileFormulaGet (type_int);
      string formula_set = CompileFormulaSet (type_int);

      if (formula_set != "")
        prop_type = "double";
      else if (type_int.ValueNames.Count == 0)
      {
        prop_type = TypeIntWidth2CSharpType (type_int);
        if (type_int.Divider != 1)
          prop_type = "double";
      }
      else
        prop_type = CreateCSharpName (type_int.Id, "Enum");

      m_stream.WriteLine ("    {0}", CreateCommentForValue(value));
      // The property name comes from the shared list, so it avoids the reserved helper names, the
      // object members and earlier properties.
      m_stream.WriteLine ("    public {0} {1}",
                          prop_type,
                          CreateUniqueCSharpName (value.Name, "Property", m_used_prop_names));
      m_stream.WriteLine ("    {");

      // Write-only values get no getter and read-only values get no setter; any other direction
      // gets both.
      if (value.Direction != IrdDevice.Value.Direction.WRITE_ONLY)
      {
        m_stream.WriteLine ("      get");
        m_stream.WriteLine ("      {");

        // Without a formula, the raw helper result is cast to the property type inside one return
        // statement. With a formula, it is first stored in a double named x for the formula code.
        if (formula_set == "")
          m_stream.Write ("        return ({0})(", prop_type);
        else
          m_stream.Write ("        double x = ");

        if (type_int.SignedValue == true)
        {
          m_stream.Write ("__GetValueInt(");
          m_get_value_int_needed = true;
        }
        else
        {
          m_stream.Write ("__GetValueUInt(");
          m_get_value_uint_needed = true;
        }

        // The message index selects the value group's message, and the id selects the value inside
        // it.
        m_stream.Write ("{0}, \"{1}\")", msg_idx, value.Id);

        if (formula_set == "")
          m_stream.Write (")");

        // A divider only applies to plain numbers; for enum-typed values it is ignored. Example:
        // unsigned, width 2, divider 4, no formula, group 3, id "temp" gives return
        // (double)(__GetValueUInt(3, "temp")) / 4.0000000000; so a raw 10 reads as 2.5. With a
        // formula, the division happens before the formula sees x.
        if (type_int.Divider != 1 && type_int.ValueNames.Count == 0)
        {
          double divider = type_int.Divider;
          // F10 with en-GB always prints ten decimals with a '.' separator, which is a valid C#
          // literal regardless of the machine's culture.
          m_stream.Write (" / {0}", divider.ToString ("F10", m_culture));
        }

        m_stream.WriteLine (";");

        // The formula code refers to x, declared just above in the generated getter.
        if (formula_set != "")
          m_stream.WriteLine ("        return ({0});", formula_get);
        
        m_stream.WriteLine ("      }");
      }

      if (value.Direction != IrdDevice.Value.Direction.READ_ONLY)
      {
        m_stream.WriteLine ("      set");
        m_stream.WriteLine ("      {");
        m_stream.Write ("        ");

        if (type_int.SignedValue == true)
        {
          // The whole expression in parentheses is cast to the helper's int or uint parameter
          // type, which also converts enum members and doubles.
          m_stream.Write ("__SetValueInt({0}, \"{1}\", (int)", msg_idx, value.Id);
          m_set_value_int_needed = true;
        }
        else
        {
          m_stream.Write ("__SetValueUInt({0}, \"{1}\", (uint)", msg_idx, value.Id);
          m_set_value_uint_needed = true;
        }

        // The setter turns the property value back into a raw number: first through the inverse
        // formula when there is one, then multiplied by the divider. Example: with divider 4 and
        // no formula, the setter is __SetValueUInt(3, "temp", (uint)(value * 4.0000000000)); and a
        // value of 2.6 sends 10, since the cast drops the fraction.
        if (formula_set != "")
          m_stream.Write ("({0}", formula_set);
        else
          m_stream.Write ("(value");

        if (type_int.Divider != 1 && type_int.ValueNames.Count == 0)
        {
		  double divider = type_int.Divider;
          m_stream.Write (" * {0}", divider.ToString ("F10", m_culture));
        }

        // The two closing parentheses end the cast's group and the helper call.
        m_stream.WriteLine ("));");

        m_stream.WriteLine ("      }");
      }

      m_stream.WriteLine ("    }");
      m_stream.WriteLine ();
    }

    /// <summary>
    /// Writes a char property for an ASCII value, backed by the ASCII helpers. The get and set
    /// flags are raised only for the accessors actually emitted.
    /// </summary>
    private void CompileAsciiValue (IrdMaster.Value value, int msg_idx)
    {
      m_stream.WriteLine ("    {0}", CreateCommentForValue(value));
      m_stream.WriteLine ("    public char {0}", CreateUniqueCSharpName (value.Name, "Property", m_used_prop_names));
      m_stream.WriteLine ("    {");

      if (value.Direction != IrdDevice.Value.Direction.WRITE_ONLY)
      {
        m_stream.WriteLine ("      get");
        m_stream.WriteLine ("      {");
        m_stream.WriteLine ("        return __GetValueAscii ({0}, \"{1}\");", msg_idx, value.Id);
        m_stream.WriteLine ("      }");
        m_get_value_ascii_needed = true;
      }

      if (value.Direction != IrdDevice.Value.Direction.READ_ONLY)
      {
        m_stream.WriteLine ("      set");
        m_stream.WriteLine ("      {");
        m_stream.WriteLine ("        __SetValueAscii ({0}, \"{1}\", value);", msg_idx, value.Id);
        m_stream.WriteLine ("      }");
        m_set_value_ascii_needed = true;
      }

      m_stream.WriteLine ("    }");
      m_stream.WriteLine ();
    }

    /// <summary>
    /// Same pattern as the ASCII case, with a string property and the string helpers.
    /// </summary>
    private void CompileStringValue (IrdMaster.Value value, int msg_idx)
    {
      m_stream.WriteLine ("    {0}", CreateCommentForValue(value));
      m_stream.WriteLine ("    public string {0}", CreateUniqueCSharpName (value.Name, "Property", m_used_prop_names));
      m_stream.WriteLine ("    {");

      if (value.Direction != IrdDevice.Value.Direction.WRITE_ONLY)
      {
        m_stream.WriteLine ("      get");
        m_stream.WriteLine ("      {");
        m_stream.WriteLine ("        return __GetValueString ({0}, \"{1}\");", msg_idx, value.Id);
        m_stream.WriteLine ("      }");
        m_get_value_string_needed = true;
      }

      if (value.Direction != IrdDevice.Value.Direction.READ_ONLY)
      {
        m_stream.WriteLine ("      set");
        m_stream.WriteLine ("      {");
        m_stream.WriteLine ("        __SetValueString ({0}, \"{1}\", value);", msg_idx, value.Id);
        m_stream.WriteLine ("      }");
        m_set_value_string_needed = true;
      }

      m_stream.WriteLine ("    }");
      m_stream.WriteLine ();
    }

    /// <summary>
    /// Same pattern for byte arrays; the generated helpers convert between the array and the list
    /// form the message uses.
    /// </summary>
    private void CompileArrayValue (IrdMaster.Value value, int msg_idx)
    {
      m_stream.WriteLine ("    {0}", CreateCommentForValue(value));
      m_stream.WriteLine ("    public byte[] {0}", CreateUniqueCSharpName (value.Name, "Property", m_used_prop_names));
      m_stream.WriteLine ("    {");

      if (value.Direction != IrdDevice.Value.Direction.WRITE_ONLY)
      {
        m_stream.WriteLine ("      get");
        m_stream.WriteLine ("      {");
        m_stream.WriteLine ("        return __GetValueArray ({0}, \"{1}\");", msg_idx, value.Id);
        m_stream.WriteLine ("      }");
        m_get_value_array_needed = true;
      }

      if (value.Direction != IrdDevice.Value.Direction.READ_ONLY)
      {
        m_stream.WriteLine ("      set");
        m_stream.WriteLine ("      {");
        m_stream.WriteLine ("        __SetValueArray ({0}, \"{1}\", value);", msg_idx, value.Id);
        m_stream.WriteLine ("      }");
        m_set_value_array_needed = true;
      }

      m_stream.WriteLine ("    }");
      m_stream.WriteLine ();
    }

    /// <summary>
    /// A value with no data becomes a parameterless method rather than a property. Calling it just
    /// sends the group's message, so only the message index is passed and no value id.
    /// </summary>
    private void CompileEmptyValue (IrdMaster.Value value, int msg_idx)
    {
      m_stream.WriteLine ("    {0}", CreateCommentForValue(value));
      m_stream.WriteLine ("    public void {0}()", CreateUniqueCSharpName (value.Name, "Method", m_used_prop_names));
      m_stream.WriteLine ("    {");
      m_stream.WriteLine ("      __TriggerValueEmpty ({0});", msg_idx);
      m_stream.WriteLine ("    }");
      m_stream.WriteLine ();

      m_trigger_value_empty_needed = true;
    }

    /// <summary>
    /// Compiles one value group. It adds a call to m_init which, inside the generated __Init,
    /// creates the group's messages at slot index. The group is identified by its first value's Id
    /// and marked as a process call or not. Every value in the group then shares that index.
    /// </summary>
    private void CompileGroup (IrdMaster.ValueGroup value_group, int index)
    {
      string process_call_str = value_group[0].IsProcessCall ? "true" : "false";
      m_init.AppendFormat ("      __InitMsgs (value_groups, {0}, \"{1}\", {2});", index, value_group[0].Id, process_call_str);
      m_init.AppendLine ();

      foreach(var val in value_group)
      {
        // Any type other than integer, ASCII, string or array is treated as an empty value.
        if (val.Type is IrdDevice.TypeInt)
          CompileIntValue (val, index);
        else if (val.Type is IrdDevice.TypeAscii)
          CompileAsciiValue (val, index);
        else if (val.Type is IrdDevice.TypeString)
          CompileStringValue (val, index);
        else if (val.Type is IrdDevice.TypeArray)
          CompileArrayValue (val, index);
        else // Empty
          CompileEmptyValue (val, index);
      }
    }

    /// <summary>
    /// Written unconditionally. In the generated class, every setter and trigger sends through it.
    /// With auto flush on, the message goes out at once; otherwise its slot is marked and sent by
    /// the next Flush.
    /// </summary>
    private void CreateTransferDataBackend ()
    {
      m_stream.WriteLine ("    private void __TransferDataTx (int idx)");
      m_stream.WriteLine ("    {");
      m_stream.WriteLine ("      if (m_tx_auto_flush)");
      m_stream.WriteLine ("        m_ird_master.TransferData (m_msgs_tx[idx]);");
      m_stream.WriteLine ("      else");
      m_stream.WriteLine ("        m_tx_flush_needed[idx] = true;");
      m_stream.WriteLine ("    }");
      m_stream.WriteLine ();
    }

    /// <summary>
    /// Each helper is written only when some emitted accessor uses it, as recorded by the flags
    /// during CompileGroup. Generated getters transfer the group's receive message before reading,
    /// so every property read performs a transfer. Setters change the transmit message and pass it
    /// to __TransferDataTx.
    /// </summary>
    private void CreateIntValueBackends ()
    {
      if (m_get_value_uint_needed == true)
      {
        m_stream.WriteLine ("    private uint __GetValueUInt (int idx, string id)");
        m_stream.WriteLine ("    {");
        m_stream.WriteLine ("      m_ird_master.TransferData (m_msgs_rx[idx]);");
        m_stream.WriteLine ("      return m_msgs_rx[idx].get_DataAsUInt(id);");
        m_stream.WriteLine ("    }");
        m_stream.WriteLine ();
      }

      if (m_set_value_uint_needed == true)
      {
        m_stream.WriteLine ("    private void __SetValueUInt (int idx, string id, uint value)");
        m_stream.WriteLine ("    {");
        m_stream.WriteLine ("      m_msgs_tx[idx].set_DataAsUInt(id, value);");
        m_stream.WriteLine ("      __TransferDataTx (idx);");
        m_stream.WriteLine ("    }");
        m_stream.WriteLine ();
      }

      if (m_get_value_int_needed == true)
      {
        m_stream.WriteLine ("    private int __GetValueInt (int idx, string id)");
        m_stream.WriteLine ("    {");
        m_stream.WriteLine ("      m_ird_master.TransferData (m_msgs_rx[idx]);");
        m_stream.WriteLine ("      return m_msgs_rx[idx][id];");
        m_stream.WriteLine ("    }");
        m_stream.WriteLine ();
      }

      if (m_set_value_int_needed == true)
      {
        m_stream.WriteLine ("    private void __SetValueInt (int idx, string id, int value)");
        m_stream.WriteLine ("    {");
        m_stream.WriteLine ("      m_msgs_tx[idx][id] = value;");
        m_stream.WriteLine ("      __TransferDataTx (idx);");
        m_stream.WriteLine ("    }");
        m_stream.WriteLine ();
      }
    }

    private void CreateAsciiValueBackends ()
    {
      if (m_get_value_ascii_needed == true)
      {
        m_stream.WriteLine ("    private char __GetValueAscii (int idx, string id)");
        m_stream.WriteLine ("    {");
        m_stream.WriteLine ("      m_ird_master.TransferData (m_msgs_rx[idx]);");
        m_stream.WriteLine ("      return m_msgs_rx[idx].get_DataAsAscii(id);");
        m_stream.WriteLine ("    }");
        m_stream.WriteLine ();
      }

      if (m_set_value_ascii_needed == true)
      {
        m_stream.WriteLine ("    private void __SetValueAscii (int idx, string id, char value)");
        m_stream.WriteLine ("    {");
        m_stream.WriteLine ("      m_msgs_tx[idx].set_DataAsAscii(id, value);");
        m_stream.WriteLine ("      __TransferDataTx (idx);");
        m_stream.WriteLine ("    }");
        m_stream.WriteLine ();
      }
    }

    private void CreateStringValueBackends ()
    {
      if (m_get_value_string_needed == true)
      {
        m_stream.WriteLine ("    private string __GetValueString (int idx, string id)");
        m_stream.WriteLine ("    {");
        m_stream.WriteLine ("      m_ird_master.TransferData (m_msgs_rx[idx]);");
        m_stream.WriteLine ("      return m_msgs_rx[idx].get_DataAsString(id);");
        m_stream.WriteLine ("    }");
        m_stream.WriteLine ();
      }

      if (m_set_value_string_needed == true)
      {
        m_stream.WriteLine ("    private void __SetValueString (int idx, string id, string value)");
        m_stream.WriteLine ("    {");
        m_stream.WriteLine ("      m_msgs_tx[idx].set_DataAsString(id, value);");
        m_stream.WriteLine ("      __TransferDataTx (idx);");
        m_stream.WriteLine ("    }");
        m_stream.WriteLine ();
      }
    }

    /// <summary>
    /// The array getter returns a new array through ToArray, and the setter copies the caller's
    /// array into a new list, so the caller and the message do not share one buffer.
    /// </summary>
    private void CreateArrayValueBackends ()
    {
      if (m_get_value_array_needed == true)
      {
        m_stream.WriteLine ("    private byte[] __GetValueArray (int idx, string id)");
        m_stream.WriteLine ("    {");
        m_stream.WriteLine ("      m_ird_master.TransferData (m_msgs_rx[idx]);");
        m_stream.WriteLine ("      return m_msgs_rx[idx].get_DataAsArray(id).ToArray();");
        m_stream.WriteLine ("    }");
        m_stream.WriteLine ();
      }

      if (m_set_value_array_needed == true)
      {
        m_stream.WriteLine ("    private void __SetValueArray (int idx, string id, byte[] value)");
        m_stream.WriteLine ("    {");
        m_stream.WriteLine ("      m_msgs_tx[idx].set_DataAsArray(id, new List<byte>(value));");
        m_stream.WriteLine ("      __TransferDataTx (idx);");
        m_stream.WriteLine ("    }");
        m_stream.WriteLine ();
      }
    }

    /// <summary>
    /// Emitted only when some empty value exists. Triggering sends the unchanged transmit message
    /// under the same auto flush rule.
    /// </summary>
    private void CreateEmptyValueBackend ()
    {
      if (m_trigger_value_empty_needed == true)
      {
        m_stream.WriteLine ("    private void __TriggerValueEmpty (int idx)");
        m_stream.WriteLine ("    {");
        m_stream.WriteLine ("      __TransferDataTx (idx);");
        m_stream.WriteLine ("    }");
        m_stream.WriteLine ();
      }
    }

    /// <summary>
    /// Writes the public Flush method and AutoFlush property of the generated class. Flush sends
    /// every transmit message whose slot was marked by __TransferDataTx and clears the mark.
    /// Turning AutoFlush on flushes pending changes at once, so none are left behind when deferral
    /// ends.
    /// </summary>
    private void CreateFlush ()
    {
      m_stream.WriteLine ("    /// <summary>");
      m_stream.WriteLine ("    /// If <see cref=\"AutoFlush\"/> has been set to false, this sends");
      m_stream.WriteLine ("    /// all pending changes to the I2C slave.");
      m_stream.WriteLine ("    /// </summary>");
      m_stream.WriteLine ("    public void Flush()");
      m_stream.WriteLine ("    {");
      m_stream.WriteLine ("      for (int i=0; i < m_tx_flush_needed.Length; i++)");
      m_stream.WriteLine ("      {");
      m_stream.WriteLine ("        if (m_tx_flush_needed[i])");
      m_stream.WriteLine ("        {");
      m_stream.WriteLine ("          m_ird_master.TransferData (m_msgs_tx[i]);");
      m_stream.WriteLine ("          m_tx_flush_needed[i] = false;");
      m_stream.WriteLine ("        }");
      m_stream.WriteLine ("      }");
      m_stream.WriteLine ("    }");
      m_stream.WriteLine ();

      m_stream.WriteLine ("    /// <summary>");
      m_stream.WriteLine ("    /// If this property is set to true, any changes to properties of this");
      m_stream.WriteLine ("    /// class get sent to the I2C slave immediately. Otherwise this must be");
      m_stream.WriteLine ("    /// triggered manually using <see cref=\"Flush\"/>.");
      m_stream.WriteLine ("    /// </summary>");
      m_stream.WriteLine ("    public bool AutoFlush");
      m_stream.WriteLine ("    {");
      m_stream.WriteLine ("      get");
      m_stream.WriteLine ("      {");
      m_stream.WriteLine ("        return m_tx_auto_flush;");
      m_stream.WriteLine ("      }");
      m_stream.WriteLine ("      set");
      m_stream.WriteLine ("      {");
      m_stream.WriteLine ("        m_tx_auto_flush = value;");
      m_stream.WriteLine ("        if (m_tx_auto_flush)");
      m_stream.WriteLine ("          Flush();");
      m_stream.WriteLine ("      }");
      m_stream.WriteLine ("    }");
      m_stream.WriteLine ();
    }

    /// <summary>
    /// Writes the whole generated source in the order its parts depend on. Value groups are
    /// compiled before __Init is written, because they fill m_init. The helper methods come after
    /// the groups, because the groups set the flags that select them.
    /// </summary>
    private void CompileBackend ()
    {
      // The group order here fixes each group's message index in the generated class.
      IrdMaster.ValueGroups value_groups = m_ird_master.GetValueGroups (m_i2c_addr);

      string mft_str = m_ird_map.GetIrdFileDescription (m_i2c_addr).Manufacturer;
      var ird_dev = m_ird_map.GetIrdDevice (m_i2c_addr, mft_str.GetHashCode ());
      // The namespace comes from the device's manufacturer and the class name from the IRD file
      // name without its extension, both made into identifiers.
      string ns = String.Format ("brabevex.Ird.{0}", CreateCSharpName(ird_dev.Manufacturer, "NameSpace"));
      string class_name = CreateCSharpName (Path.GetFileNameWithoutExtension (m_ird_path), "Class");

      m_stream.WriteLine ("using System;");
      m_stream.WriteLine ("using System.Collections.Generic;");
      m_stream.WriteLine ("using brabevex.I2cApi.DotNet;");
      m_stream.WriteLine ();

      m_stream.WriteLine ("namespace " + ns);
      m_stream.WriteLine ("{");
      m_stream.WriteLine ("  /// <summary>");
      m_stream.WriteLine ("  /// {0}", HttpUtility.HtmlEncode (String.Format ("{0}: {1}", ird_dev.Manufacturer, ird_dev.Name)));
      m_stream.WriteLine ("  /// </summary>");
      m_stream.WriteLine ("  /// <remarks>");
      m_stream.WriteLine ("  /// {0}", HttpUtility.HtmlEncode (ird_dev.Description));
      m_stream.WriteLine ("  /// </remarks>");
      m_stream.WriteLine ("  public class {0}", class_name);
      m_stream.WriteLine ("  {");
      m_stream.WriteLine ("    /// <summary>");
      m_stream.WriteLine ("    /// Constructor");
      m_stream.WriteLine ("    /// </summary>");
      m_stream.WriteLine ("    /// <param name=\"board\">I2C interface to be used for the communication</param>");
      m_stream.WriteLine ("    /// <param name=\"i2c_addr\">I2C address of the slave</param>");
      m_stream.WriteLine ("    /// <param name=\"ird_directory\">directory containing the IRD file for this IC</param>");
      // The generated constructor loads the IRD file by its bare file name from the directory the
      // caller supplies. It then builds the messages through __Init, with auto flush on by
      // default.
      m_stream.WriteLine ("    public {0} (Board board, I2cAddress i2c_addr, String ird_directory)", class_name);
      m_stream.WriteLine ("    {");
      m_stream.WriteLine ("      m_ird_map = new IrdMap();");
      m_stream.WriteLine ("      m_ird_map.IrdDirectories.Add (ird_directory);");
      m_stream.WriteLine ("      m_ird_map.SetIrdFile (i2c_addr, \"{0}\");", Path.GetFileName (m_ird_path));
      m_stream.WriteLine ("      m_ird_master = new IrdMaster (board, m_ird_map);");
      m_stream.WriteLine ("      m_i2c_addr = i2c_addr;");
      m_stream.WriteLine ("      m_tx_auto_flush = true;");
      m_stream.WriteLine ("      __Init();");
      m_stream.WriteLine ("    }");
      m_stream.WriteLine ();

      CompileTypes (ird_dev.Types);

      // A member may not share its enclosing class's name, so the class name is reserved. So are
      // the generated helper names, Flush, AutoFlush and the members inherited from object. A
      // value named "Flush" therefore becomes "Flush__1".
      m_used_prop_names.Add (class_name);

      m_used_prop_names.Add ("__InitMsgs");
      m_used_prop_names.Add ("__Init");
      m_used_prop_names.Add ("__TransferDataTx");
      m_used_prop_names.Add ("__GetValueUInt");
      m_used_prop_names.Add ("__SetValueUInt");
      m_used_prop_names.Add ("__GetValueInt");
      m_used_prop_names.Add ("__SetValueInt");
      m_used_prop_names.Add ("__GetValueAscii");
      m_used_prop_names.Add ("__SetValueAscii");
      m_used_prop_names.Add ("__GetValueString");
      m_used_prop_names.Add ("__SetValueString");
      m_used_prop_names.Add ("__GetValueArray");
      m_used_prop_names.Add ("__SetValueArray");
      m_used_prop_names.Add ("__TriggerValueEmpty");

      m_used_prop_names.Add ("Flush");
      m_used_prop_names.Add ("AutoFlush");

      m_used_prop_names.Add ("Equals");
      m_used_prop_names.Add ("Finalize");
      m_used_prop_names.Add ("GetHashCode");
      m_used_prop_names.Add ("GetType");
      m_used_prop_names.Add ("MemberwiseClone");
      m_used_prop_names.Add ("ToString");

      // Groups are numbered by their position, which becomes the array slot of their messages in
      // the generated class.
      for (int i = 0; i < value_groups.Count; i++)
        CompileGroup (value_groups[i], i);

      // The generated __InitMsgs finds each group again by id in the IRD file loaded at run time
      // and throws if it is missing, so compile-time slot numbers are matched to groups by id
      // rather than by position. Process-call groups use one message object for both sending and
      // receiving.
      m_stream.WriteLine ("    private void __InitMsgs (IrdMaster.ValueGroups value_groups, int idx, string id, bool process_call)");
      m_stream.WriteLine ("    {");
      m_stream.WriteLine ("      int found_idx;");
      m_stream.WriteLine ();
      m_stream.WriteLine ("      found_idx = value_groups.FindIndexById (id);");
      m_stream.WriteLine ("      if (found_idx == -1)");
      m_stream.WriteLine ("        throw new System.Exception (\"This class has been created using an other version of the IRD file.\");");
      m_stream.WriteLine ();
      m_stream.WriteLine ("      m_msgs_tx[idx] = new IrdMasterMessageTx(m_i2c_addr, value_groups[found_idx]);");
      m_stream.WriteLine ();
      m_stream.WriteLine ("      if (process_call == false)");
      m_stream.WriteLine ("        m_msgs_rx[idx] = new IrdMasterMessageRx(m_i2c_addr, value_groups[found_idx]);");
      m_stream.WriteLine ("      else");
      m_stream.WriteLine ("        m_msgs_rx[idx] = m_msgs_tx[idx];");
      m_stream.WriteLine ("    }");
      m_stream.WriteLine ();
      m_stream.WriteLine ("    private void __Init()");
      m_stream.WriteLine ("    {");
      m_stream.WriteLine ("      IrdMaster.ValueGroups value_groups = m_ird_master.GetValueGroups (m_i2c_addr);");
      m_stream.WriteLine ();
      // The array sizes are the compile-time group count, written as literals.
      m_stream.WriteLine ("      m_msgs_tx = new IrdMasterMessageTx[{0}];", value_groups.Count);
      m_stream.WriteLine ("      m_msgs_rx = new IrdMasterMessage[{0}];", value_groups.Count);
      m_stream.WriteLine ();
      m_stream.WriteLine ("      m_tx_flush_needed = new bool[{0}];", value_groups.Count);
      m_stream.WriteLine ();
      // The __InitMsgs calls collected by CompileGroup, one per group, go here. Afterwards every
      // transmit message is given its default data.
      m_stream.WriteLine (m_init.ToString());
      m_stream.WriteLine ("      foreach (IrdMasterMessageTx msg_tx in m_msgs_tx)");
      m_stream.WriteLine ("        msg_tx.SetDefaultData();");
      m_stream.WriteLine ("    }");
      m_stream.WriteLine ();


      // Helpers are written only after all groups have been compiled, when the flags are final.
      CreateTransferDataBackend ();
      CreateIntValueBackends ();
      CreateAsciiValueBackends ();
      CreateStringValueBackends ();
      CreateArrayValueBackends ();
      CreateEmptyValueBackend ();

      CreateFlush ();

      // Fields of the generated class, shared by all its generated members.
      m_stream.WriteLine ("    private IrdMap m_ird_map;");
      m_stream.WriteLine ("    private IrdMaster m_ird_master;");
      m_stream.WriteLine ("    private I2cAddress m_i2c_addr;");
      m_stream.WriteLine ("    private IrdMasterMessageTx[] m_msgs_tx;");
      m_stream.WriteLine ("    private IrdMasterMessage[] m_msgs_rx;");
      m_stream.WriteLine ("    private bool m_tx_auto_flush;");
      m_stream.WriteLine ("    private bool[] m_tx_flush_needed;");
      m_stream.WriteLine ("  }");
      m_stream.WriteLine ("}");
    }

    private readonly IrdMap m_ird_map;
    private readonly IrdMaster m_ird_master;
    private readonly I2cAddress m_i2c_addr;
    /// <summary>
    /// Open only during Compile; every emit method writes through it.
    /// </summary>
    private StreamWriter m_stream;
    /// <summary>
    /// Path of the IRD file being compiled, set by Compile.
    /// </summary>
    private string m_ird_path;
    /// <summary>
    /// Collects one __InitMsgs call per value group, written into the generated __Init.
    /// </summary>
    private StringBuilder m_init;
    /// <summary>
    /// Names already used by members of the generated class; cleared on each Compile and extended
    /// by CreateUniqueCSharpName.
    /// </summary>
    private readonly List<String> m_used_prop_names;
    private readonly CultureInfo m_culture;
    private readonly MathExpression m_math_expr;

    /// <summary>
    /// Each flag is set while values are compiled when a generated accessor calls the matching
    /// helper, and decides whether that helper is written.
    /// </summary>
    private bool m_get_value_int_needed;
    private bool m_set_value_int_needed;

    private bool m_get_value_uint_needed;
    private bool m_set_value_uint_needed;

    private bool m_get_value_ascii_needed;
    private bool m_set_value_ascii_needed;

    private bool m_get_value_string_needed;
    private bool m_set_value_string_needed;

    private bool m_get_value_array_needed;
    private bool m_set_value_array_needed;

    private bool m_trigger_value_empty_needed;

  }
}
