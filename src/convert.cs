/*
 * Reserves an empty internal class for conversions in the managed wrapper.
 */
using System;
using brabevex.I2cApi.Cpp;
using brabevex.I2cApi.DotNet;

namespace brabevex.I2cApi.DotNet
{
	unsafe sealed internal class Convert
	{
	    
	}
}
