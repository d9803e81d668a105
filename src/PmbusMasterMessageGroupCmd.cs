using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.InteropServices;

namespace brabevex.I2cApi.DotNet
{
    [DefaultMember("Item")]
    public sealed class PmbusMasterMessageGroupCmd : List<PmbusMasterMessageCmd>, ICloneable
    {
        /// <summary>
        /// Define if the master message should use PEC.
        /// </summary>
        bool _with_pec;
        #region ICloneable Members

        public object Clone()
        {
            // The base constructor copies the references into a new list, so the clone holds the
            // same command objects as this group.
            return new PmbusMasterMessageGroupCmd(this, WithPec);
        }

        #endregion

        /// <summary>
        /// The elements of the given sequence become the group's members in the same order.
        /// </summary>
        public PmbusMasterMessageGroupCmd(IEnumerable<PmbusMasterMessageCmd> cmds, [MarshalAs(UnmanagedType.U1)] bool with_pec)
            : base(cmds)
        {
            WithPec = with_pec;
        }

        public PmbusMasterMessageGroupCmd()
        {
            WithPec = false;
        }

        /// <summary>
        /// Get and Set if the master message should use PEC.
        /// </summary>
        public bool WithPec
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get { return _with_pec; }
            [param: MarshalAs(UnmanagedType.U1)]
            set { _with_pec = value; }
        }
    }
}
