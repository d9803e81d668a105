namespace brabevex.I2cApi.DotNet
{
	/// <summary>
	/// Raised when a searched item, such as a trace message at a timestamp, is not in a list.
	/// </summary>
	public class ExceptionItemNotFound : Exception
	{
		public ExceptionItemNotFound()
			: base("The item was not found.")
		{ }
	}
}
