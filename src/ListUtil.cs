using System.Collections.Generic;

namespace brabevex.I2cApi.DotNet
{
	/// <summary>
	/// Order-sensitive comparison and hashing of lists; a null list equals only a null list.
	/// </summary>
	internal static class ListUtil
	{
		public static bool SequenceEqual<T>(List<T> a, List<T> b)
		{
			if (ReferenceEquals(a, b))
				return true;
			if (a == null || b == null || a.Count != b.Count)
				return false;
			for (int i = 0; i < a.Count; i++)
			{
				if (!EqualityComparer<T>.Default.Equals(a[i], b[i]))
					return false;
			}
			return true;
		}

		public static int SequenceHashCode<T>(List<T> list)
		{
			if (list == null)
				return 0;
			int hash = 17;
			foreach (T item in list)
				hash = hash * 31 + (item == null ? 0 : item.GetHashCode());
			return hash;
		}
	}
}
