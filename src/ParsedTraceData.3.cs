using System;
using System.Collections;

namespace brabevex.I2cApi.DotNet
{
    /// <summary>
    /// This class defines the interface of the data objects which are
    /// contained in a parsed trace. 
    /// It is inherited by ParsedTraceData and ParsedTraceDataError. 
    /// </summary>
    public abstract partial class ParsedTraceDataBase : System.ICloneable
    {        
        public ParsedTraceDataBase() {}
    }

    /// <summary>
    /// This class defines a data object for a complete I2C communication, from
    /// start condition to stop condition.
    /// </summary>
    public sealed partial class ParsedTraceData : ParsedTraceDataBase
    {
        /// <summary>
        /// Clone method.
        /// </summary>
        public sealed override System.Object Clone()
        {
            // The address, the list of NACK positions and the data are copied. Every other field
            // is a value copied directly.
            ParsedTraceData clone = new ParsedTraceData();
            clone.i2c_address = (I2cAddress)i2c_address.Clone();
            clone.i2c_address_status = i2c_address_status;
            clone.i2c_address_complete = i2c_address_complete;
            clone.data_direction = data_direction;
            clone.start_timestamp = start_timestamp;            
            clone.stop_timestamp = stop_timestamp;
            clone.start_cond = start_cond;
            clone.stop_cond = stop_cond;
            // ArrayList.Clone is shallow, which is enough as long as it holds value-type
            // positions.
            clone.nack_pos = (ArrayList)nack_pos.Clone();
            clone.first_data_byte_index = first_data_byte_index;
            clone.data = (ArrayListByte)data.Clone();
            clone.speed = speed;
            clone.min_timestamp_diff = min_timestamp_diff;
            clone.max_timestamp_diff = max_timestamp_diff;
            return clone;
        }        
    }
    
    /// <summary>
    /// This class defines a data object for an error found in the trace.
    /// </summary>
    public sealed partial class ParsedTraceDataError : ParsedTraceDataBase
    {
        /// <summary>
        /// Clone method.
        /// </summary>
        public sealed override System.Object Clone()
        {
            // An error record carries only its time span and error kind, and all three are copied
            // by value.
            ParsedTraceDataError clone = new ParsedTraceDataError();
            clone.start_timestamp = start_timestamp;
            clone.stop_timestamp = stop_timestamp;
            clone.error_type = error_type;
            return clone;
        }        
    }
}
