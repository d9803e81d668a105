using System.Runtime.InteropServices;

namespace brabevex.I2cApi.DotNet
{
    /// <summary>
    /// A L1 read word message that is from the light 
    /// weight PMBus Master.
    /// </summary>
    public sealed class PmbusMasterMessageReadWord 
        : PmbusMasterMessageExtCmdWord
    {
        #region constructors/destructors
        /// <summary>
        /// Constructor.
        /// </summary>
        public PmbusMasterMessageReadWord(
            I2cAddress i2c_address,
            byte cmd,
            byte cmd_ext,
            [MarshalAs(UnmanagedType.U1)] bool with_pec) 
            : 
            base(
                i2c_address, 
                cmd,
                cmd_ext,
                0,
                with_pec) 
        {
        }

        /// <summary>
        /// Implicit default constructor for a tracking reference. 
        /// </summary>
        public PmbusMasterMessageReadWord() 
            : base(new I2cAddress(), 0, 0xFF, 0, false) { }
        #endregion constructors/destructors

        #region miscellaneous methods
        /// <summary>
        /// Clone even if is a null shim. Because of this 
        /// ALWAYS do something like the following:
        /// <PRE>
        ///     PmbusMasterMessage msg = this.Clone() as PmbusMasterMessage;
        ///     if (null != msg)
        ///     { 
        ///         ... do something ...
        ///     }
        /// </PRE>
        /// </summary>
        public sealed override object Clone()
        {
            // The copy keeps the address, command, extension byte and PEC flag, so a default-built
            // message, which has extension 0xFF, clones with 0xFF too.
            PmbusMasterMessageReadWord msg
                = new PmbusMasterMessageReadWord(
                    this.Address,
                    this.Command,
                    this.CommandExtension,
                    this.WithPec);

            // The constructor always passes 0 as the word to the base, so the clone carries this
            // message's data only after this assignment; removing it leaves the clone's word at 0.
            msg.Data = this.Data;
            // Returned as object to satisfy the override; callers cast and test for null as the
            // summary shows.
            return msg;
        }
        #endregion miscellaneous methods
    }
}
