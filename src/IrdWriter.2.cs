/*
 * Orders IrdDevice.Type values by a culture-sensitive string comparison of their id fields.
 */
using System;

using Microsoft.Win32;

namespace brabevex.I2cApi.DotNet
{
	public sealed class IrdWriter
	{
        private class TypeComparer
        {
            public virtual int Compare(IrdDevice.Type x, IrdDevice.Type y)
            {
                return string.Compare(x.id, y.id);
            }
        }
	}
}
