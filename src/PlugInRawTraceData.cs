/*
 * Gives indexed access to the parsed trace messages of one slave address. It holds a parsed
 * message list, an address and an upper index bound. Each index read asks the list for one
 * complete message and keeps only the parts whose address is complete, whose status is OK and
 * whose address equals the stored one. It returns those parts as clones. Dispose drops the list
 * reference, so the indexer must not be used afterwards.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Security.Permissions;
using System.Xml.Serialization;

namespace brabevex.I2cApi.DotNet
{
    /// <summary>
    /// Combine all the ParsedTraceData from the same slave address
    /// </summary>
    public sealed class PlugInRawTraceData : IDisposable
    {
        //Members
        ParsedTracerMessageList m_parsed_msgs = null;
        readonly I2cAddress m_i2c_addr = null;

        int m_comb_msg_index = 0;

        #region Constructors
        /// <summary>
        /// Initializes a new instance of the PlugInRawTraceData class.
        /// </summary>
        public PlugInRawTraceData(ParsedTracerMessageList parsed_msgs, I2cAddress i2c_addr, int comb_msg_index)
        {
            m_parsed_msgs = parsed_msgs;
            m_i2c_addr = i2c_addr;
            m_comb_msg_index = comb_msg_index;
        }
        #endregion

        #region private methods
        void Dispose_I2cCaptureMessage()
        {
            //Release the parsed message list
            m_parsed_msgs = null;
        }
        #endregion

        #region Public indexers
        public ParsedTraceData[] this[int index]
        {
            get
            {
                List<ParsedTraceData> filter_msgs = new List<ParsedTraceData>();

                // The bound is inclusive: an index equal to the value given to the constructor is
                // accepted, and only larger values throw.
                if (index > m_comb_msg_index)
                    throw new ArgumentOutOfRangeException("index", "Cannot get the item at the specified index.");

                ParsedTraceDataBase[] i2c_msgs = m_parsed_msgs.GetCompleteMessage(index);
                for (int i = 0; i < i2c_msgs.Length; ++i)
                {
                    ParsedTraceData parsed_data = i2c_msgs[i] as ParsedTraceData;
                    if (parsed_data.AddressComplete == ParsedTraceData.I2cAddressComplete.I2C_ADDRESS_COMPLETE
                        && parsed_data.AddressStatus == ParsedTraceData.I2cAddressStatus.I2C_ADDRESS_OK
                        && parsed_data.Address == m_i2c_addr)
                    {
                        // Each match is added as its Clone() result, not as the list's own item.
                        filter_msgs.Add(parsed_data.Clone() as ParsedTraceData);
                    }
                }

                // An index with no matching parts yields null rather than an empty array, so
                // callers must check for null.
                if (filter_msgs.Count == 0)
                {
                    return null;
                }
                else
                {
                    return filter_msgs.ToArray();
                }
            }
        }
        #endregion

        #region IDisposable Members
        protected void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
                Dispose_I2cCaptureMessage();
        }
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
