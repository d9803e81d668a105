using System;
using System.Runtime.InteropServices;
using System.Text;
using Cpp = brabevex.I2cApi.Cpp;

namespace brabevex.I2cApi.DotNet
{
    /// <summary>
    /// ConfigurationTesting allows a user to send raw data to the switch-under-test.
    /// It is useful for testing firmware setting that brabevex has not created ways in API to set.
    /// </summary>
    public sealed partial class ConfigurationTesting : IDisposable
    {
        private void ReleaseManaged()
        {
            ReleaseNative();
        }

        private unsafe void ReleaseNative()
        {
            // Only the pointer held by this object is cleared here.
            m_config_testing = null;
        }

        /// <summary>
        /// Exchange sends a string to the SUT, and returns the string reply from the SUT.
        /// </summary>
        public String Exchange(String @in)
        {
            byte[] rtnArr;
            // A null string throws ArgumentNullException here. The text is sent to the device as
            // UTF-8 bytes.
            byte[] inArr = Encoding.UTF8.GetBytes(@in);
            rtnArr = this.Exchange(inArr);
            // The reply is decoded as UTF-8 too, so byte sequences that are not valid UTF-8 come
            // back as replacement characters.
            return Encoding.UTF8.GetString(rtnArr);
        }

        /// <summary>
        /// Exchange sends raw data to the SUT, and returns the raw reply from the SUT.
        /// </summary>
        public unsafe byte[] Exchange(byte[] @in)
        {
            if (m_config_testing == null)
                throw new ObjectDisposedException(GetType().FullName);
            return Cpp.Module1.ConfigurationTestingExchange(m_config_testing, @in);
        }

        private unsafe Cpp.CConfigurationTesting* m_config_testing;

        /// <summary>
        /// For internal use only
        /// </summary>
        internal unsafe ConfigurationTesting(brabevex.I2cApi.Cpp.CConfigurationTesting* config_testing)
        {
            m_config_testing = config_testing;
            if (config_testing == null)
            {
                throw new ArgumentNullException("config_testing");
            }

            return;
        }

        protected void Dispose([MarshalAs(UnmanagedType.U1)]
        bool is_disposing)
        {
            // Both branches end in ReleaseNative, because ReleaseManaged only forwards to it.
            if (is_disposing)
            {
                ReleaseManaged();
            }
            else
            {
                ReleaseNative();
            }

            return;
        }

        /// <summary>
        /// <para>
        /// Dispose will free the resources created for each instance of this class.</para>
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            // Dispose(true) has already released the instance, so no finalizer run is needed.
            GC.SuppressFinalize(this);
            return;
        }
    }
}
