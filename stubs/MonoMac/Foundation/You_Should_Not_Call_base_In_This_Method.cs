// Stand-in for MonoMac.Foundation.You_Should_Not_Call_base_In_This_Method: thrown by a protocol
// method that a subclass was meant to override.
using System;

namespace MonoMac.Foundation
{
	public class You_Should_Not_Call_base_In_This_Method : Exception
	{
	}
}
