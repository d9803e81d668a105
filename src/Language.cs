/*
 * Exposes the native library's language as a managed LanguageId and keeps a static cached copy.
 * The first read fetches it through Module1.GetLanguage, and later reads return the cache. A write
 * sends the value to Module1.SetLanguage and then updates the cache.
 */
namespace brabevex.I2cApi.DotNet
{
	using System;
	using System.Runtime;
	using brabevex.I2cApi.Cpp;

	public class Language
	{
		/// <summary>
		/// Stays true until the cache has been loaded; both the getter and the setter clear it.
		/// </summary>
		private static bool m_sync = true;
		private static LanguageId m_lang = LanguageId.ENGLISH;

		public static LanguageId LangId
		{
			get {
				if(m_sync == true)
				{
					m_lang = ConvertToManagedLanguageId(Module1.GetLanguage());
					m_sync = false;
				}//if
				return m_lang;
			}
			set {
				// The conversion and native call run first, so an unlisted value throws before the
				// cached copy changes.
				Module1.SetLanguage(ConvertFromManagedLanguageId(value));
				m_lang = value;
				m_sync = false;
			}
		}//LangId

		static private brabevex.I2cApi.Cpp.ELanguageId ConvertFromManagedLanguageId(LanguageId lang_managed)
		{
			switch(lang_managed)
			{
				case LanguageId.ENGLISH:
					return I2cApi.Cpp.ELanguageId.LANGUAGE_ENGLISH;
				case LanguageId.GERMAN:
					return I2cApi.Cpp.ELanguageId.LANGUAGE_GERMAN;
			}//switch
			throw new NotImplementedException();
		}//ConvertFromManagedLanguageId

		static private LanguageId ConvertToManagedLanguageId(brabevex.I2cApi.Cpp.ELanguageId lang_unmanaged)
		{
			switch(lang_unmanaged)
			{
				case I2cApi.Cpp.ELanguageId.LANGUAGE_ENGLISH:
					return LanguageId.ENGLISH;
				case I2cApi.Cpp.ELanguageId.LANGUAGE_GERMAN:
					return LanguageId.GERMAN;
			}//switch
			throw new NotImplementedException();
		}//ConvertToManagedLanguageId
	}
}//namespace
