// Stand-in for MonoMac.Foundation.ActionAttribute: a menu or control action, exported under its selector.
using System;

namespace MonoMac.Foundation
{
	[AttributeUsage (AttributeTargets.Method)]
	public class ActionAttribute : ExportAttribute
	{
		public ActionAttribute () { }
		public ActionAttribute (string selector) : base (selector) { }
	}
}
