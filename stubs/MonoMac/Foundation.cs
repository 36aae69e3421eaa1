// Stand-in for MonoMac.Foundation: the attributes and classes the program uses.
using System;

namespace MonoMac.Foundation
{
	[AttributeUsage (AttributeTargets.Class | AttributeTargets.Interface)]
	public class RegisterAttribute : Attribute
	{
		public RegisterAttribute () { }
		public RegisterAttribute (string name) { Name = name; }
		public RegisterAttribute (string name, bool isWrapper) { Name = name; IsWrapper = isWrapper; }
		public string Name { get; set; }
		public bool IsWrapper { get; set; }
	}
}
