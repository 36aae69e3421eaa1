/*
 * Receives the result of a registration check and passes the result code and message on to the
 * application delegate on the main thread. Message stores both values in fields and then queues
 * SendCheckResult on the main thread without waiting, and SendCheckResult reads those fields back.
 */
using System;
using MonoMac.ObjCRuntime;
using MonoMac.Foundation;
using MonoMac.AppKit;
using MonoMac.CoreAnimation;
using MonoMac.CoreGraphics;
using MonoMac.AudioUnit;
using MonoMac.AudioToolbox;

using Product.Helper;
using MobileTrans;

namespace MobileTrans
{
	public class HelperDelegate : GARNOVORegCheckerDelegate
	{
	    string _sMessage;	
        GARNOVORegCheckResult _retCode;
		
		public HelperDelegate ()
		{
		}
		
		public override void Message (Product.Helper.GARNOVORegCheckResult result, String message)
        {   
            _retCode = result;
            // A null message is stored as String.Empty, so RegistVerifyDidFinish never receives
            // null.
            if(message != null)
                 _sMessage = String.Copy(message);
            else 
                _sMessage = String.Empty;
			
			PerformSelector(new Selector("_SendCheckResult:"), NSThread.MainThread, new NSNumber(1),false);

		}

        /// <summary>
        /// This export name must match the selector string used in Message, or the main-thread call
        /// fails to resolve.
        /// </summary>
        [Export("_SendCheckResult:")]
        void SendCheckResult(NSNumber numbObj)
        {
            Console.WriteLine("Here is Version Update: retCode = " + _retCode + _sMessage);
            
            AppDelegate appDelegate = (AppDelegate)NSApplication.SharedApplication.Delegate;
            appDelegate.RegistVerifyDidFinish(_retCode, _sMessage);
        }
	}    
}
