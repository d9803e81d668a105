namespace brabevex.I2cApi.DotNet
{
	/// <summary>
	/// Languages of the native layer's texts (see Language.LangId).
	/// </summary>
	public enum LanguageId
	{
		ENGLISH,
		GERMAN
	}
}
