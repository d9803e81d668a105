/*
 * Supplies the Clone that ParsedTraceDataBase requires for a parsed trace record. It builds a new
 * instance and copies each field listed here, so the copy can be edited without touching the
 * source.
 */
namespace brabevex.I2cApi.DotNet
{
    public sealed partial class ParsedTraceData : ParsedTraceDataBase
    {
        public override object Clone()
        {
            ParsedTraceData retVal = new ParsedTraceData();

            // The address and both lists are cloned rather than shared, so changing the copy's
            // address, NACK positions or data list leaves the original alone; the other fields are
            // assigned directly.
            retVal.i2c_address = (I2cAddress)this.i2c_address.Clone();
            retVal.i2c_address_status = this.i2c_address_status;
            retVal.i2c_address_complete = this.i2c_address_complete;
            retVal.data_direction = this.data_direction;
            retVal.start_timestamp = this.start_timestamp;
            retVal.stop_timestamp = this.stop_timestamp;
            retVal.start_cond = this.start_cond;
            retVal.stop_cond = this.stop_cond;
            retVal.nack_pos = (System.Collections.ArrayList)this.nack_pos.Clone();
            retVal.first_data_byte_index = this.first_data_byte_index;
            retVal.data = (ArrayListByte)this.data.Clone();
            retVal.speed = speed;
            retVal.min_timestamp_diff = this.min_timestamp_diff;
            retVal.max_timestamp_diff = this.max_timestamp_diff;

            return retVal;
        }
    }
}
