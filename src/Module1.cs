/*
 * XORs each character of a string with a key, returning the result only for callers from the same
 * assembly, else null.
 */
using System.Reflection;
using System.Text;

internal class Module1
{
	public static string SERT(string e, int n)
	{
		int num;
		char c;
		StringBuilder o;
		
		if (Assembly.GetExecutingAssembly().FullName == Assembly.GetCallingAssembly().FullName)
		{
			o = new StringBuilder();
			for (num = 0; num < e.Length; num++)
			{
				c = e[num];
				o.Append((char)(c ^ n));
			}
			return o.ToString();
		}
		return null;
	}
}
