// Part of the stand-in for the native UI: the names of its enums. They are declared by the program's binding
// (MobileTrans.UI, as the native header declares them), so they are read from it when the program runs.
using System;
using System.Linq;
using System.Reflection;

namespace Frameworks
{
	static class UIEnum
	{
		static Type Find (string name)
		{
			return AppDomain.CurrentDomain.GetAssemblies ().Select (a => a.GetType ("MobileTrans.UI." + name, false)).FirstOrDefault (t => t != null);
		}

		// The first member declared with that value (the other spellings come after it), else the number.
		public static string Name (string enumName, int value)
		{
			var type = Find (enumName);
			var field = type == null ? null : type.GetFields (BindingFlags.Public | BindingFlags.Static).FirstOrDefault (f => Convert.ToInt32 (f.GetValue (null)) == value);
			return field == null ? value.ToString () : field.Name;
		}

		// A typed member name (any spelling, any case) or number.
		public static int Parse (string enumName, string typed)
		{
			int n;
			if (int.TryParse (typed, out n))
				return n;
			var type = Find (enumName);
			if (type == null)
				throw new ArgumentException ("no " + enumName);
			return Convert.ToInt32 (Enum.Parse (type, typed, true));
		}
	}
}
