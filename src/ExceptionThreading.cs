namespace brabevex.I2cApi.DotNet
{
  /// <summary>
  /// Raised if a Board is used or disposed by another thread than the one that created it.
  /// </summary>
  public class ExceptionThreading :
    Exception
  {
    internal
    ExceptionThreading() :
      base("A Board object may only be used by the thread that created it.") { }
  }
}
