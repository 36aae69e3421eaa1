/*
 * Wraps message sends as static methods whose names spell the return type, whether the send goes
 * to super, and then the argument types in order. Each wrapper forwards the receiver, the selector
 * and its arguments unchanged and in the same order. Wrappers with a result call the generic
 * Runtime.Send or Runtime.SendSuper, and void wrappers call the plain form. Callers must pick the
 * wrapper that matches the selector's signature, because nothing here checks that match.
 */
using System;
using MonoMac.ObjCRuntime;

namespace Transface_Main {
	/// <summary>
	/// The binding's message sends. The native classes are the managed stand-ins (stubs/Frameworks), so a
	/// send goes through the MonoMac stand-in's runtime (Runtime.Send) rather than libobjc's objc_msgSend;
	/// a send to super reaches the native class past any managed override.
	/// </summary>
	static class Messaging {
		/// <summary>
		/// The assembly that contains Messaging, read once when the class is first initialized.
		/// </summary>
		static internal System.Reflection.Assembly this_assembly = typeof (Messaging).Assembly;

		/// <summary>
		/// The IntPtr result is a raw native handle, so turning it into a managed object is left to
		/// the caller.
		/// </summary>
		public static IntPtr IntPtr_objc_msgSend (IntPtr receiver, IntPtr selector)
		{
			return Runtime.Send<IntPtr> (receiver, selector);
		}

		/// <summary>
		/// Each Super wrapper has a plain wrapper with exactly the same parameters, and the only
		/// difference is the call to Runtime.SendSuper instead of Runtime.Send.
		/// </summary>
		public static IntPtr IntPtr_objc_msgSendSuper (IntPtr receiver, IntPtr selector)
		{
			return Runtime.SendSuper<IntPtr> (receiver, selector);
		}

		/// <summary>
		/// This signature has no Super form, and neither do bool_objc_msgSend or
		/// void_objc_msgSend_IntPtr_bool; a super send with these arguments needs a new wrapper.
		/// </summary>
		public static IntPtr IntPtr_objc_msgSend_IntPtr (IntPtr receiver, IntPtr selector, IntPtr arg1)
		{
			return Runtime.Send<IntPtr> (receiver, selector, arg1);
		}

		public static IntPtr IntPtr_objc_msgSend_IntPtr_IntPtr (IntPtr receiver, IntPtr selector, IntPtr arg1, IntPtr arg2)
		{
			return Runtime.Send<IntPtr> (receiver, selector, arg1, arg2);
		}

		public static IntPtr IntPtr_objc_msgSendSuper_IntPtr_IntPtr (IntPtr receiver, IntPtr selector, IntPtr arg1, IntPtr arg2)
		{
			return Runtime.SendSuper<IntPtr> (receiver, selector, arg1, arg2);
		}

		/// <summary>
		/// The suffix records the declared C# type of each argument, and that type is what gets
		/// forwarded, so an int argument stays a 32-bit int here.
		/// </summary>
		public static IntPtr IntPtr_objc_msgSend_int (IntPtr receiver, IntPtr selector, int arg1)
		{
			return Runtime.Send<IntPtr> (receiver, selector, arg1);
		}

		public static IntPtr IntPtr_objc_msgSendSuper_int (IntPtr receiver, IntPtr selector, int arg1)
		{
			return Runtime.SendSuper<IntPtr> (receiver, selector, arg1);
		}

		public static IntPtr IntPtr_objc_msgSend_int_IntPtr (IntPtr receiver, IntPtr selector, int arg1, IntPtr arg2)
		{
			return Runtime.Send<IntPtr> (receiver, selector, arg1, arg2);
		}

		public static IntPtr IntPtr_objc_msgSendSuper_int_IntPtr (IntPtr receiver, IntPtr selector, int arg1, IntPtr arg2)
		{
			return Runtime.SendSuper<IntPtr> (receiver, selector, arg1, arg2);
		}

		/// <summary>
		/// The generic Send&lt;bool&gt; produces the typed reply, and any conversion to bool
		/// happens inside Runtime rather than in this class.
		/// </summary>
		public static bool bool_objc_msgSend (IntPtr receiver, IntPtr selector)
		{
			return Runtime.Send<bool> (receiver, selector);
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
		/// Void wrappers ask the runtime for no result, so a reply from the selector is not
		/// available to the caller.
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
		/// With mixed argument types the order in the name is the order on the call: the handle
		/// goes first, then the bool.
		/// </summary>
		public static void void_objc_msgSend_IntPtr_bool (IntPtr receiver, IntPtr selector, IntPtr arg1, bool arg2)
		{
			Runtime.Send (receiver, selector, arg1, arg2);
		}

		public static void void_objc_msgSend_bool (IntPtr receiver, IntPtr selector, bool arg1)
		{
			Runtime.Send (receiver, selector, arg1);
		}

		public static void void_objc_msgSendSuper_bool (IntPtr receiver, IntPtr selector, bool arg1)
		{
			Runtime.SendSuper (receiver, selector, arg1);
		}

		public static void void_objc_msgSend_float (IntPtr receiver, IntPtr selector, float arg1)
		{
			Runtime.Send (receiver, selector, arg1);
		}

		public static void void_objc_msgSendSuper_float (IntPtr receiver, IntPtr selector, float arg1)
		{
			Runtime.SendSuper (receiver, selector, arg1);
		}

		public static void void_objc_msgSend_int (IntPtr receiver, IntPtr selector, int arg1)
		{
			Runtime.Send (receiver, selector, arg1);
		}

		public static void void_objc_msgSendSuper_int (IntPtr receiver, IntPtr selector, int arg1)
		{
			Runtime.SendSuper (receiver, selector, arg1);
		}

		/// <summary>
		/// This wrapper and its Super form are the only ones taking a 64-bit integer, and the
		/// second argument keeps its Int64 width when it is forwarded.
		/// </summary>
		public static void void_objc_msgSend_int_Int64 (IntPtr receiver, IntPtr selector, int arg1, Int64 arg2)
		{
			Runtime.Send (receiver, selector, arg1, arg2);
		}

		public static void void_objc_msgSendSuper_int_Int64 (IntPtr receiver, IntPtr selector, int arg1, Int64 arg2)
		{
			Runtime.SendSuper (receiver, selector, arg1, arg2);
		}

		public static void void_objc_msgSend_int_IntPtr (IntPtr receiver, IntPtr selector, int arg1, IntPtr arg2)
		{
			Runtime.Send (receiver, selector, arg1, arg2);
		}

		public static void void_objc_msgSendSuper_int_IntPtr (IntPtr receiver, IntPtr selector, int arg1, IntPtr arg2)
		{
			Runtime.SendSuper (receiver, selector, arg1, arg2);
		}

		public static void void_objc_msgSend_int_IntPtr_int (IntPtr receiver, IntPtr selector, int arg1, IntPtr arg2, int arg3)
		{
			Runtime.Send (receiver, selector, arg1, arg2, arg3);
		}

		public static void void_objc_msgSendSuper_int_IntPtr_int (IntPtr receiver, IntPtr selector, int arg1, IntPtr arg2, int arg3)
		{
			Runtime.SendSuper (receiver, selector, arg1, arg2, arg3);
		}

		public static void void_objc_msgSend_int_bool (IntPtr receiver, IntPtr selector, int arg1, bool arg2)
		{
			Runtime.Send (receiver, selector, arg1, arg2);
		}

		public static void void_objc_msgSendSuper_int_bool (IntPtr receiver, IntPtr selector, int arg1, bool arg2)
		{
			Runtime.SendSuper (receiver, selector, arg1, arg2);
		}

		/// <summary>
		/// Three mixed arguments are passed in declared order, int then bool then handle, matching
		/// the suffix from left to right.
		/// </summary>
		public static void void_objc_msgSend_int_bool_IntPtr (IntPtr receiver, IntPtr selector, int arg1, bool arg2, IntPtr arg3)
		{
			Runtime.Send (receiver, selector, arg1, arg2, arg3);
		}

		public static void void_objc_msgSendSuper_int_bool_IntPtr (IntPtr receiver, IntPtr selector, int arg1, bool arg2, IntPtr arg3)
		{
			Runtime.SendSuper (receiver, selector, arg1, arg2, arg3);
		}

		public static void void_objc_msgSend_int_float (IntPtr receiver, IntPtr selector, int arg1, float arg2)
		{
			Runtime.Send (receiver, selector, arg1, arg2);
		}

		public static void void_objc_msgSendSuper_int_float (IntPtr receiver, IntPtr selector, int arg1, float arg2)
		{
			Runtime.SendSuper (receiver, selector, arg1, arg2);
		}

		public static void void_objc_msgSend_int_int (IntPtr receiver, IntPtr selector, int arg1, int arg2)
		{
			Runtime.Send (receiver, selector, arg1, arg2);
		}

		public static void void_objc_msgSendSuper_int_int (IntPtr receiver, IntPtr selector, int arg1, int arg2)
		{
			Runtime.SendSuper (receiver, selector, arg1, arg2);
		}

		public static void void_objc_msgSend_int_int_int (IntPtr receiver, IntPtr selector, int arg1, int arg2, int arg3)
		{
			Runtime.Send (receiver, selector, arg1, arg2, arg3);
		}

		public static void void_objc_msgSendSuper_int_int_int (IntPtr receiver, IntPtr selector, int arg1, int arg2, int arg3)
		{
			Runtime.SendSuper (receiver, selector, arg1, arg2, arg3);
		}

		/// <summary>
		/// This is the largest number of arguments in the class, four ints; a send that needs more
		/// arguments requires a new wrapper pair.
		/// </summary>
		public static void void_objc_msgSend_int_int_int_int (IntPtr receiver, IntPtr selector, int arg1, int arg2, int arg3, int arg4)
		{
			Runtime.Send (receiver, selector, arg1, arg2, arg3, arg4);
		}

		public static void void_objc_msgSendSuper_int_int_int_int (IntPtr receiver, IntPtr selector, int arg1, int arg2, int arg3, int arg4)
		{
			Runtime.SendSuper (receiver, selector, arg1, arg2, arg3, arg4);
		}
	}
}
