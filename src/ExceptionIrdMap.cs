/*
 * Declares an exception type that carries only a message, passed unchanged to the base Exception.
 */
using System;
using brabevex.I2cApi.DotNet;

namespace brabevex.I2cApi.DotNet
{
    //Exceptions
    public class ExceptionIrdMap : Exception
    {
        public ExceptionIrdMap(String msg)
            : base(msg)
        { }
    }
};
//End of namespace
