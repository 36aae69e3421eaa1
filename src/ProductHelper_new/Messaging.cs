/*
 * Wraps MonoMac's Runtime send calls in typed helpers that bound constructors and members call.
 * Each pair offers a plain send and a send to super with the same arguments. A helper's name lists
 * the reply type first and then each argument type in order, so a new native signature needs a new
 * pair rather than a change to an existing one.
 */
using System;
using MonoMac.ObjCRuntime;

namespace ProductHelper_new {
	/// <summary>
	/// The binding's message sends. The native classes are the managed stand-ins (stubs/Frameworks), so a
	/// send goes through the MonoMac stand-in's runtime (Runtime.Send) rather than libobjc's objc_msgSend;
	/// a send to super reaches the native class past any managed override.
	/// </summary>
	static class Messaging {
		/// <summary>
		/// The assembly holding these helpers; bound classes compare their instance's type against
		/// it to choose between the plain send and the super send.
		/// </summary>
		static internal System.Reflection.Assembly this_assembly = typeof (Messaging).Assembly;

		/// <summary>
		/// The type argument to Send tells the runtime how to read the reply; here it is a native
		/// pointer, such as the object that init returns.
		/// </summary>
		public static IntPtr IntPtr_objc_msgSend (IntPtr receiver, IntPtr selector)
		{
			return Runtime.Send<IntPtr> (receiver, selector);
		}

		public static IntPtr IntPtr_objc_msgSendSuper (IntPtr receiver, IntPtr selector)
		{
			return Runtime.SendSuper<IntPtr> (receiver, selector);
		}

		/// <summary>
		/// One pointer and two ints follow the selector, passed in the order the selector's parts
		/// expect.
		/// </summary>
		public static IntPtr IntPtr_objc_msgSend_IntPtr_int_int (IntPtr receiver, IntPtr selector, IntPtr arg1, int arg2, int arg3)
		{
			return Runtime.Send<IntPtr> (receiver, selector, arg1, arg2, arg3);
		}

		public static IntPtr IntPtr_objc_msgSendSuper_IntPtr_int_int (IntPtr receiver, IntPtr selector, IntPtr arg1, int arg2, int arg3)
		{
			return Runtime.SendSuper<IntPtr> (receiver, selector, arg1, arg2, arg3);
		}

		/// <summary>
		/// The reply is read as a bool; the super twin below reads it the same way.
		/// </summary>
		public static bool bool_objc_msgSend (IntPtr receiver, IntPtr selector)
		{
			return Runtime.Send<bool> (receiver, selector);
		}

		public static bool bool_objc_msgSendSuper (IntPtr receiver, IntPtr selector)
		{
			return Runtime.SendSuper<bool> (receiver, selector);
		}

		/// <summary>
		/// Four pointer arguments then an int, in that order; swapping them sends the wrong values
		/// to the native method.
		/// </summary>
		public static bool bool_objc_msgSend_IntPtr_IntPtr_IntPtr_IntPtr_int (IntPtr receiver, IntPtr selector, IntPtr arg1, IntPtr arg2, IntPtr arg3, IntPtr arg4, int arg5)
		{
			return Runtime.Send<bool> (receiver, selector, arg1, arg2, arg3, arg4, arg5);
		}

		public static bool bool_objc_msgSendSuper_IntPtr_IntPtr_IntPtr_IntPtr_int (IntPtr receiver, IntPtr selector, IntPtr arg1, IntPtr arg2, IntPtr arg3, IntPtr arg4, int arg5)
		{
			return Runtime.SendSuper<bool> (receiver, selector, arg1, arg2, arg3, arg4, arg5);
		}

		public static int int_objc_msgSend (IntPtr receiver, IntPtr selector)
		{
			return Runtime.Send<int> (receiver, selector);
		}

		public static int int_objc_msgSendSuper (IntPtr receiver, IntPtr selector)
		{
			return Runtime.SendSuper<int> (receiver, selector);
		}

		/// <summary>
		/// For selectors with no reply.
		/// </summary>
		public static void void_objc_msgSend (IntPtr receiver, IntPtr selector)
		{
			Runtime.Send (receiver, selector);
		}

		public static void void_objc_msgSendSuper (IntPtr receiver, IntPtr selector)
		{
			Runtime.SendSuper (receiver, selector);
		}

		public static void void_objc_msgSend_IntPtr (IntPtr receiver, IntPtr selector, IntPtr arg1)
		{
			Runtime.Send (receiver, selector, arg1);
		}

		public static void void_objc_msgSendSuper_IntPtr (IntPtr receiver, IntPtr selector, IntPtr arg1)
		{
			Runtime.SendSuper (receiver, selector, arg1);
		}

		public static void void_objc_msgSend_IntPtr_IntPtr (IntPtr receiver, IntPtr selector, IntPtr arg1, IntPtr arg2)
		{
			Runtime.Send (receiver, selector, arg1, arg2);
		}

		public static void void_objc_msgSendSuper_IntPtr_IntPtr (IntPtr receiver, IntPtr selector, IntPtr arg1, IntPtr arg2)
		{
			Runtime.SendSuper (receiver, selector, arg1, arg2);
		}

		/// <summary>
		/// Passes a managed bool as the single argument.
		/// </summary>
		public static void void_objc_msgSend_bool (IntPtr receiver, IntPtr selector, bool arg1)
		{
			Runtime.Send (receiver, selector, arg1);
		}

		public static void void_objc_msgSendSuper_bool (IntPtr receiver, IntPtr selector, bool arg1)
		{
			Runtime.SendSuper (receiver, selector, arg1);
		}
	}
}
