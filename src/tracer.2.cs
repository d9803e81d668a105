/*
 * Defines managed exceptions for the tracer message list. The I/O subtype lets callers catch I/O
 * failures on their own, or catch every message list failure through the base type.
 */
using System;
using System.Runtime;
using brabevex.I2cApi.Cpp;

namespace brabevex.I2cApi.DotNet
{
	public class ExceptionTracerMessageList : System.Exception
	{
        /// <summary>
        /// Keeps the causing exception, so its details survive the rethrow.
        /// </summary>
        public ExceptionTracerMessageList(string description, System.Exception inner_exception) : 
            base(description, inner_exception)
	    {
        }

        public ExceptionTracerMessageList(string description) : 
            base(description)
	    {
        }
	}

    public class ExceptionTracerMessageListIo : ExceptionTracerMessageList
    {
        public ExceptionTracerMessageListIo(string description, System.Exception inner_exception) :
            base(description, inner_exception)
        {
        }

        public ExceptionTracerMessageListIo(string description) :
            base(description)
        {
        }
    }
}
