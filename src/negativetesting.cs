/*
 * Turns native exception records into typed managed exceptions for two families: enhanced slave
 * RAM errors and negative tester errors. Each constructor takes a pointer to a native CException
 * and copies its description text into the managed message. That copy happens before the base
 * constructor runs, so the managed exception keeps no reference to native memory.
 */
using System;
using brabevex.I2cApi.Cpp;

namespace brabevex.I2cApi.DotNet
{
	unsafe public class ExceptionSlaveRamEnhancedTimeout : ExceptionSlaveRamEnhanced
	{
		/// <summary>
		/// Requires exp and its mDescription to be valid. The C string is read up to its first zero
		/// byte.
		/// </summary>
		internal ExceptionSlaveRamEnhancedTimeout(Cpp.CException* exp)
			: base(new string((sbyte*)((*exp).mDescription->c_str())))
		{
		}
	}

	unsafe public class ExceptionSlaveRamEnhancedSetData : ExceptionSlaveRamEnhanced
	{
		internal ExceptionSlaveRamEnhancedSetData(Cpp.CException* exp)
			: base(new String((sbyte*)((*exp).mDescription->c_str())))
		{
		}
	}

    unsafe public class ExceptionNegativeTesterNotSupported : ExceptionNegativeTester
    {
        internal ExceptionNegativeTesterNotSupported(Cpp.CException* exp)
            : base(new string((sbyte*)((*exp).mDescription->c_str())))
        {
        }
    }

    unsafe public class ExceptionNegativeTesterBusy : ExceptionNegativeTester
    {
        internal ExceptionNegativeTesterBusy(Cpp.CException* exp)
            : base(new string((sbyte*)((*exp).mDescription->c_str())))
        {
        }
    }

    /// <summary>
    /// Declared internal, unlike its siblings, so code outside this assembly can only catch it as
    /// ExceptionNegativeTester.
    /// </summary>
    unsafe internal class ExceptionNegativeTesterProgramSize : ExceptionNegativeTester
    {
        internal ExceptionNegativeTesterProgramSize(Cpp.CException* exp)
            : base(new string((sbyte*)((*exp).mDescription->c_str())))
        {
        }
    }

    unsafe public class ExceptionNegativeTesterInvalidArgument : ExceptionNegativeTester
    {
        internal ExceptionNegativeTesterInvalidArgument(Cpp.CException* exp)
            : base(new string((sbyte*)((*exp).mDescription->c_str())))
        {
        }
        /// <summary>
        /// Lets managed code raise this error with its own message, without any native exception.
        /// </summary>
        public ExceptionNegativeTesterInvalidArgument(String description) : base(description)
        { }
    }
}
