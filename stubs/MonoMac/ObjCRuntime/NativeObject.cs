// Part of the managed stand-in for the Objective-C runtime: the base of the stand-ins for native classes
// (stubs/Frameworks). A subclass marked [Register ("Name")] implements the native class Name: its methods
// marked [Export ("selector")] answer the messages that the bindings send to objects of that class
// (static ones answer class messages). Arguments arrive converted to the method's parameter types.
using System;

namespace MonoMac.ObjCRuntime
{
	public abstract class NativeObject
	{
		// The handle of the object this instance is the native part of.
		public IntPtr Handle { get; internal set; }
	}
}
