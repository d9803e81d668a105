namespace brabevex.I2cApi.DotNet
{
	/// <summary>
	/// Converts zero-terminated native strings into managed strings.
	/// </summary>
	internal static class UnmanagedStrings
	{
		public static unsafe string ToString(byte* text)
		{
			if (text == null)
				return string.Empty;
			return new string((sbyte*)text);
		}
	}
}
