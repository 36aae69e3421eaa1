// Stand-in for MonoMac.Foundation.NSObject: every object has a handle in the runtime stand-in's object
// table (see ObjCRuntime/Runtime.cs), with this instance as its managed peer.
using System;
using System.Threading.Tasks;
using MonoMac.AppKit;
using MonoMac.ObjCRuntime;

namespace MonoMac.Foundation
{
	public class NSObject : IDisposable
	{
		public NSObject () : this (NSObjectFlag.Empty)
		{
		}

		// alloc: a new object of this type's class (with its native part when the class has a stand-in).
		public NSObject (NSObjectFlag x)
		{
			Handle = Runtime.Alloc (Class.ForType (GetType ()), this);
		}

		// Wraps an object the runtime already holds.
		public NSObject (IntPtr handle)
		{
			Handle = handle;
			Runtime.SetPeer (handle, this);
		}

		public IntPtr Handle { get; set; }

		public IntPtr SuperHandle {
			get { return Runtime.SuperOf (Handle); }
		}

		public virtual IntPtr ClassHandle {
			get { return Class.GetHandle (GetType ()); }
		}

		public bool IsDirectBinding { get; protected set; }

		// The handle an init message returned becomes this object's handle.
		protected void InitializeHandle (IntPtr handle, string initSelector)
		{
			if (handle == IntPtr.Zero)
				throw new Exception ("Could not initialize an instance of the type '" + GetType () + "': the native '" + initSelector + "' method returned nil.");
			Handle = handle;
			Runtime.SetPeer (handle, this);
		}

		public virtual string Description {
			get { return GetType ().Name; }
		}

		public override string ToString ()
		{
			return Description;
		}

		public void InvokeOnMainThread (NSAction action)
		{
			MainLoop.Invoke (() => action ());
		}

		public void BeginInvokeOnMainThread (NSAction action)
		{
			MainLoop.Post (() => action ());
		}

		// performSelector:onThread:withObject:waitUntilDone: (the stand-in's other threads are pool threads).
		public void PerformSelector (Selector sel, NSThread onThread, NSObject withObject, bool waitUntilDone)
		{
			Action send = () => Runtime.Send (Handle, sel.Handle, withObject == null ? IntPtr.Zero : withObject.Handle);
			if (onThread == NSThread.MainThread) {
				if (waitUntilDone)
					MainLoop.Invoke (send);
				else
					MainLoop.Post (send);
			} else {
				var task = Task.Run (send);
				if (waitUntilDone)
					task.Wait ();
			}
		}

		public NSObject Retain ()
		{
			return this;
		}

		public void Release ()
		{
		}

		public static NSObject FromObject (object obj)
		{
			return NSDictionary.ToObject (obj);
		}

		public void Dispose ()
		{
			Dispose (true);
			GC.SuppressFinalize (this);
		}

		protected virtual void Dispose (bool disposing)
		{
			if (Handle != IntPtr.Zero)
				Runtime.Forget (Handle);
			Handle = IntPtr.Zero;
		}
	}
}
