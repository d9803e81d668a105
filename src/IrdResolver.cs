/*
 * Serves the ird DTD and schema from resources embedded in the executing assembly when the XML
 * reader requests them, and resolves every other URI the default way.
 */
using System;
using System.Xml;
using System.Reflection;

namespace brabevex.I2cApi.DotNet
{
    /// <summary>
    /// Used to retrieve ird dtd and schema from resources
    /// </summary>
    internal sealed class IrdResolver : System.Xml.XmlUrlResolver
    {
        public override object GetEntity(Uri uri, string role, Type type)
        {
            // Matches on a substring of the path, so any URI whose path contains the file name
            // gets the embedded copy, whatever its host or folder.
            if(uri.AbsolutePath.Contains("ird.dtd"))
            {
                return System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream("ird.dtd");
            }
            if(uri.AbsolutePath.Contains("ird.xsd"))
            {
                return System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream("ird.xsd");
            }

            return base.GetEntity(uri,role,type);
        }
    }
}
