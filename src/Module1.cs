using System.Reflection;
using System.Text;
using System.Linq;

internal class Module1
{
	public static string SERT(string e, int n)
	{
		string text;
		int num;
		char c;
		StringBuilder o;
		
		// Returns the XOR of each char with n only when called from this same assembly, otherwise
		// null.
		if (Assembly.GetExecutingAssembly().FullName == Assembly.GetCallingAssembly().FullName)
		{
			o = new StringBuilder();
			text = e;
			for (num = 0; num < text.Length; num++)
			{
				c = text[num];
				o.Append((char)(c ^ n));
			}
			return o.ToString();
		}
		return null;
	}
}
