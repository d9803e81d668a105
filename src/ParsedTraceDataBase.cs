/*
 * Abstract base for parsed trace records; each subclass must supply its own Clone.
 */
using System;

namespace brabevex.I2cApi.DotNet
{
	public abstract class ParsedTraceDataBase : System.ICloneable
	{
        public ParsedTraceDataBase()
        {
        }
        public abstract object Clone();
    }
}
