/*
 * Provides the typed message sends the RegisterMgr binding uses, each as a pair: one to the
 * receiver itself and one to its superclass implementation. The names encode the reply type and
 * then the arguments in order. Every helper only forwards to Runtime.Send or Runtime.SendSuper
 * with the same receiver, selector and arguments.
 */
using System;
using MonoMac.ObjCRuntime;

namespace RegisterMgr {
	/// <summary>
	/// The binding's message sends. The native classes are the managed stand-ins (stubs/Frameworks), so a
	/// send goes through the MonoMac stand-in's runtime (Runtime.Send) rather than libobjc's objc_msgSend;
	/// a send to super reaches the native class past any managed override.
	/// </summary>
	static class Messaging {
		/// <summary>
		/// Bound types compare GetType().Assembly with this field: a match means the instance is
		/// the binding's own type, and otherwise their sends go to super.
		/// </summary>
		static internal System.Reflection.Assembly this_assembly = typeof (Messaging).Assembly;

		public static IntPtr IntPtr_objc_msgSend (IntPtr receiver, IntPtr selector)
		{
			return Runtime.Send<IntPtr> (receiver, selector);
		}

		/// <summary>
		/// SendSuper starts the lookup at the superclass, so an override of the selector in a
		/// managed subclass is skipped.
		/// </summary>
		public static IntPtr IntPtr_objc_msgSendSuper (IntPtr receiver, IntPtr selector)
		{
			return Runtime.SendSuper<IntPtr> (receiver, selector);
		}

		/// <summary>
		/// One pointer argument, such as an NSString or object handle, with a pointer reply.
		/// </summary>
		public static IntPtr IntPtr_objc_msgSend_IntPtr (IntPtr receiver, IntPtr selector, IntPtr arg1)
		{
			return Runtime.Send<IntPtr> (receiver, selector, arg1);
		}

		public static IntPtr IntPtr_objc_msgSendSuper_IntPtr (IntPtr receiver, IntPtr selector, IntPtr arg1)
		{
			return Runtime.SendSuper<IntPtr> (receiver, selector, arg1);
		}

		public static bool bool_objc_msgSend (IntPtr receiver, IntPtr selector)
		{
			return Runtime.Send<bool> (receiver, selector);
		}

		public static bool bool_objc_msgSendSuper (IntPtr receiver, IntPtr selector)
		{
			return Runtime.SendSuper<bool> (receiver, selector);
		}

		/// <summary>
		/// Two pointer arguments and a bool reply.
		/// </summary>
		public static bool bool_objc_msgSend_IntPtr_IntPtr (IntPtr receiver, IntPtr selector, IntPtr arg1, IntPtr arg2)
		{
			return Runtime.Send<bool> (receiver, selector, arg1, arg2);
		}

		public static bool bool_objc_msgSendSuper_IntPtr_IntPtr (IntPtr receiver, IntPtr selector, IntPtr arg1, IntPtr arg2)
		{
			return Runtime.SendSuper<bool> (receiver, selector, arg1, arg2);
		}

		/// <summary>
		/// For selectors that take no arguments and reply with an int.
		/// </summary>
		public static int int_objc_msgSend (IntPtr receiver, IntPtr selector)
		{
			return Runtime.Send<int> (receiver, selector);
		}

		public static int int_objc_msgSendSuper (IntPtr receiver, IntPtr selector)
		{
			return Runtime.SendSuper<int> (receiver, selector);
		}

		/// <summary>
		/// The int reply comes back as it is; mapping it to an enum is up to the caller.
		/// </summary>
		public static int int_objc_msgSend_IntPtr (IntPtr receiver, IntPtr selector, IntPtr arg1)
		{
			return Runtime.Send<int> (receiver, selector, arg1);
		}

		public static int int_objc_msgSendSuper_IntPtr (IntPtr receiver, IntPtr selector, IntPtr arg1)
		{
			return Runtime.SendSuper<int> (receiver, selector, arg1);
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
		/// An int argument with no reply.
		/// </summary>
		public static void void_objc_msgSend_int (IntPtr receiver, IntPtr selector, int arg1)
		{
			Runtime.Send (receiver, selector, arg1);
		}

		public static void void_objc_msgSendSuper_int (IntPtr receiver, IntPtr selector, int arg1)
		{
			Runtime.SendSuper (receiver, selector, arg1);
		}

		/// <summary>
		/// The argument order is int then pointer; a selector that takes them the other way round
		/// needs its own helper.
		/// </summary>
		public static void void_objc_msgSend_int_IntPtr (IntPtr receiver, IntPtr selector, int arg1, IntPtr arg2)
		{
			Runtime.Send (receiver, selector, arg1, arg2);
		}

		public static void void_objc_msgSendSuper_int_IntPtr (IntPtr receiver, IntPtr selector, int arg1, IntPtr arg2)
		{
			Runtime.SendSuper (receiver, selector, arg1, arg2);
		}
	}
}
