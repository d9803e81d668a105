/*
 * Exception subclass that passes a single message string to the base Exception.
 */
using System;
using System.Xml.Schema;

namespace brabevex.I2cApi.DotNet
{
    public class ExceptionIrdReader : Exception
    {
        public ExceptionIrdReader(String msg)
            : base(msg)
        {}
    }
}
