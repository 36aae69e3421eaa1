using System;
using MonoMac.ObjCRuntime;
using MonoMac.Foundation;
using MonoMac.AppKit;
using MonoMac.CoreAnimation;
using MonoMac.CoreGraphics;
using MonoMac.AudioUnit;
using MonoMac.AudioToolbox;

namespace MobileTrans
{
	/// <summary>
	/// Process-wide singleton that shows windows as sheets on DocWindow and hands back the sheet's
	/// return code.
	/// </summary>
	public class TransferUIUtil : NSObject
	{
		private static volatile TransferUIUtil _sharedInstance = null;
		private static readonly Object _lockInstance = new Object();
		private int _sheetRetCode;

		private TransferUIUtil()
		{
		}

		/// <summary>
		/// Gets or sets the window which user want display as sheet attach to it.
		/// </summary>
		/// <value>A <see cref="AppKit.NSWindow"/>.</value>
		public NSWindow DocWindow {
			get;
			set;
		}

		/// <summary>
		/// Returns the instance of TransferUIUtil
		/// </summary>
		/// <returns>The shared instance.</returns>
		public static TransferUIUtil SharedInstance()
		{
			// Double-checked locking; the volatile field keeps a half-built instance from being
			// seen by another thread.
			if (_sharedInstance == null) {
				lock(_lockInstance){
					if (_sharedInstance == null)
						_sharedInstance = new TransferUIUtil ();
				}
			}
			return _sharedInstance;
		}

		public void ShowModalWindow(NSWindow window)
		{
            
            // AppKit windows must be driven from the main thread. The lock is taken inside the
            // body, on the main thread, so no thread holds it while waiting for the main thread.
            InvokeOnMainThread(delegate
            {
                lock (this)
                {
                    // A new sheet is started only when no modal window exists or the current one
                    // has no sheet attached, so a second request while a sheet is up is dropped.
                    NSWindow tmp = NSApplication.SharedApplication.ModalWindow;

                    if (null == tmp || null == tmp.AttachedSheet) {
                        ShowWindowSheetForrespond (window);
                    }
                }
            });
		}
		[Export("ShowWindowSelector:")]
		public void ShowWindowSelector(NSObject obj)
		{
			// Without a parent window the request is silently ignored.
			if(DocWindow == null)
				return;
			
			NSWindow window = obj as NSWindow;
			NSApplication.SharedApplication.BeginSheet (window, DocWindow);	
		}
		public int ShowModalWindowSelector(NSObject obj)
		{
			NSWindow window = obj as NSWindow;
			return NSApplication.SharedApplication.RunModalForWindow (window);	
		}

		[Export("ShowWindowSheetForrespond:")]
		public int ShowWindowSheetForrespond(NSObject obj)
		{
			// Without a parent window no sheet is shown and 0 is returned.
			if (DocWindow == null)
				return 0;

			// Reset so a sheet whose end callback never runs reports 0 rather than the previous
			// sheet's code.
			_sheetRetCode = 0;

			NSWindow window = obj as NSWindow;

			// Ends the sheet through sheetDidEnd:returnCode:contextInfo:, which stores the code
			// and stops the modal loop started on DocWindow below.
			NSApplication.SharedApplication.BeginSheet(window, DocWindow, this, new Selector("sheetDidEnd:returnCode:contextInfo:"), IntPtr.Zero);
			// Blocks here until SheetWindowDidEnd calls StopModalWithCode; the returned value is
			// ignored in favour of _sheetRetCode.
			int rst = NSApplication.SharedApplication.RunModalForWindow (DocWindow);

			return _sheetRetCode;	
		}

		[Export("sheetDidEnd:returnCode:contextInfo:")]
		public void SheetWindowDidEnd(NSWindow sheet, int retCode, nint contextInfo) {
			_sheetRetCode = retCode;
			sheet.OrderOut(this);
			NSApplication.SharedApplication.StopModalWithCode (retCode);
		}
	}
}
