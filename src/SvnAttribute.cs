/*
 * Assembly-level attribute that can be applied many times and carries one identifier string each.
 * AllSvnIds collects the identifiers from the assembly running this code, sorts them, and joins
 * them with a line break after each one.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text;

namespace brabevex.I2cApi.DotNet
{
  [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
  public sealed class SvnAttribute : Attribute
  {
    private readonly String m_svn_id;

    public SvnAttribute(String svn_id)
    {
      m_svn_id = svn_id;
    }

    public String SvnId
    {
      get
      {
        return m_svn_id;
      }
    }

    public static string AllSvnIds
    {
      get
      {
        StringBuilder ids;
        List<String> id_list;
        {
          ids = new StringBuilder();
          id_list = new List<string>();

          Type type = typeof(SvnAttribute);
          object[] items = Assembly.GetExecutingAssembly().GetCustomAttributes(type, false);

          for (int index = 0; index < items.Length; ++index)
          {
            SvnAttribute svn = items[index] as SvnAttribute;
            if (svn != null)
            {
              id_list.Add(svn.SvnId);
            }
          }
        }

        {
          // Sorting gives a fixed order whatever order the attributes come back in, and with no
          // attributes the result is an empty string.
          id_list.Sort();
          foreach (String id in id_list)
          {
            ids.AppendLine(id);
          }
        }

        return ids.ToString();
      }
    }
  }
}
