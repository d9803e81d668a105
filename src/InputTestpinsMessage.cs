/*
 * Carries one snapshot of eight testpin levels packed into a status byte, together with a
 * timestamp and a flag saying whether the status is present. GetStatus reads single pins out of
 * the byte, and Clone copies all three fields into a new instance.
 */
using System;
using System.Runtime.InteropServices;

namespace brabevex.I2cApi.DotNet
{
    /// <summary>
    /// Input testpins data
    /// </summary>
    public sealed class InputTestpinsMessage : ICloneable
    {
        byte _status;
        ulong _timestamp;
        bool _status_available;

        #region ICloneable Members

        public object Clone()
        {
            InputTestpinsMessage clone = new InputTestpinsMessage();
            clone._status = _status;
            clone._status_available = _status_available;
            clone._timestamp = _timestamp;
            return clone;
        }

        #endregion

        [return: MarshalAs(UnmanagedType.U1)]
        public bool GetStatus(int testpin)
        {
            // Only bits 0 to 7 exist. For status 0x05 and testpin 2 the mask is 1<<2 = 0x04, and
            // 0x05 & 0x04 is nonzero, so the result is true; other pins throw.
            if((testpin >= 0) && (testpin <= 7))
            {
                return ((_status & (1 << testpin)) != 0);
            }
            throw new ArgumentException("The specified testpin is not valid.");
        }

        public byte Status
        {
            get { return _status; }
            set { _status = value; }
        }

        public ulong Timestamp
        {
            get { return _timestamp; }
            set { _timestamp = value; }
        }

        public bool StatusAvailable
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get { return _status_available; }
            [param: MarshalAs(UnmanagedType.U1)]
            set { _status_available = value; }
        }
    }
}
