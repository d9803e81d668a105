/*
 * Defines an exception type whose only content is a message, passed unchanged to the base
 * Exception.
 */
using System;

namespace brabevex.I2cApi.DotNet
{

  public class ExceptionTraceDataFindCanceled : Exception
  {
    public ExceptionTraceDataFindCanceled(string msg)
      : base (msg)
    { }
  } // End class
} // End namespace
