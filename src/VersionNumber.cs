using System;

namespace brabevex.I2cApi.DotNet
{
    /// <summary>
    /// A three bytes value used for versions (Dll, firmware...
    /// </summary>
    public sealed class VersionNumber : ICloneable
    {
        public byte major;
        public byte minor;
        public byte build;

        /// <summary>
        /// Returns a new instance holding the same three bytes, so later changes to the copy leave
        /// this one untouched.
        /// </summary>
        public Object Clone()
        {
            VersionNumber v = new VersionNumber();
            v.major = this.major;
            v.minor = this.minor;
            v.build = this.build;

            return v;
        }
    }
}
