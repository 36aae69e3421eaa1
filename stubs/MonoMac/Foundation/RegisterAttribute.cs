// Stand-in for MonoMac.Foundation.RegisterAttribute: the Objective-C class name of a managed type
// (IsWrapper: the type binds a native class and implements none of its messages).
// On a NativeObject subclass it names the native class the stand-in implements.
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
