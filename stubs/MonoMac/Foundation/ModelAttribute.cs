// Stand-in for MonoMac.Foundation.ModelAttribute: marks a protocol class whose methods subclasses override.
using System;

namespace MonoMac.Foundation
{
	[AttributeUsage (AttributeTargets.Class)]
	public class ModelAttribute : Attribute
	{
	}
}
