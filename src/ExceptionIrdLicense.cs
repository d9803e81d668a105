namespace brabevex.I2cApi.DotNet
{
    /// <summary>
    /// Thrown by IrdMaster when the open board has no IRD software licence.
    /// </summary>
    public class ExceptionIrdLicense : ExceptionIrdMaster
    {
        public ExceptionIrdLicense() : base("The board has no IRD software licence.") { }
    }
}
