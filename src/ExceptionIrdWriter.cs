/*
 * Exception type that carries only a message.
 */
using System;

namespace brabevex.I2cApi.DotNet
{
    public class ExceptionIrdWriter: Exception
    {
        /// <summary>
        /// Hands the message unchanged to the base Exception constructor.
        /// </summary>
        public ExceptionIrdWriter(string msg) : base(msg)
        {
        }
    }
}
