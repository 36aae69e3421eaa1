// Stand-in for MonoMac.Foundation.ExportAttribute: the selector a method answers to.
using System;

namespace MonoMac.Foundation
{
	[AttributeUsage (AttributeTargets.Method | AttributeTargets.Constructor | AttributeTargets.Property)]
	public class ExportAttribute : Attribute
	{
		public ExportAttribute () { }
		public ExportAttribute (string selector) { Selector = selector; }
		public string Selector { get; set; }
	}
}
