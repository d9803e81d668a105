/*
 * Exception type that IrdMaster operations throw, carrying only a message string.
 */
namespace brabevex.I2cApi.DotNet
{
    public class ExceptionIrdMaster : ExceptionMaster
    {
        public ExceptionIrdMaster(string msg) : base (msg) { }
    }
}
