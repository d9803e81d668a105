/*
 * Clones an error record from a trace by copying its start and stop timestamps and its error type
 * into a new instance.
 */
namespace brabevex.I2cApi.DotNet
{
	public sealed partial class ParsedTraceDataError : ParsedTraceDataBase
	{
        public override object Clone()
		{
            ParsedTraceDataError retVal = new ParsedTraceDataError();

            retVal.start_timestamp = this.start_timestamp;
            retVal.stop_timestamp = this.stop_timestamp;
            retVal.error_type = this.error_type;

            return retVal;
        }
	}
}
