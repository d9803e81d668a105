// Stand-in for the native layer brabevex.I2cApi.Cpp (not in the tree): its error record.
namespace brabevex.I2cApi.Cpp
{
	/// <summary>
	/// Stand-in for the native string class: a zero-terminated byte string.
	/// </summary>
	public unsafe struct CString
	{
		public sbyte* m_text;

		public sbyte* c_str()
		{
			return m_text;
		}
	}

	/// <summary>
	/// Stand-in for the native exception record: its kind and its description.
	/// </summary>
	public unsafe struct CException
	{
		public int Kind;
		public sbyte* Description;
		public CString* mDescription;
	}

	public static unsafe partial class Module1
	{
		public static CString* agv(CException* exp)
		{
			return exp->mDescription;
		}

		public static sbyte* aeu(CString* text)
		{
			return text->c_str();
		}
	}
}
