using System;
using brabevex.I2cApi.Cpp;
using Module1 = brabevex.I2cApi.Cpp.Module1;

namespace brabevex.I2cApi.DotNet {
    /// <summary>
    /// This exception is thrown when trace mode-related functions fail.
    /// </summary>
    public class ExceptionTracerMode : ExceptionTracer {
        /// <summary>
        /// Constructs a ExceptionTracerMode.
        /// </summary>
        /// <param name="exp">The CException-pointer which indicates the cause of the error(necessary to retrieve the error message string).</param>
        public unsafe ExceptionTracerMode(void* exp)
            : base(new String(Module1.aeu(Module1.agv((CException*)exp)))) { }
    }
}
