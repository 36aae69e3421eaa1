using System;
using System.IO;
using MobileTrans.UI;
using MonoMac.AppKit;
using Xunit;

namespace Tests
{
	// The native windows are the console stand-in: the binding's calls reach it through the runtime
	// stand-in and are printed; typed commands come back as the delegate's callbacks.
	public class ConsoleUiTests
	{
		class Controller : TransfaceDelegate
		{
			public MobileIdentifier Retried = (MobileIdentifier) (-1);

			public override void RetryConnectDevice (MobileIdentifier nMobileID)
			{
				Retried = nMobileID;
			}
		}

		[Fact]
		public void TypedCommandReachesTheDelegate ()
		{
			var ui = new Transface ();
			var controller = new Controller ();
			ui.Delegate = controller;
			MainLoop.Execute ("retry destination");
			Assert.Equal (MobileIdentifier.Destination, controller.Retried);
		}

		[Fact]
		public void BindingCallIsPrinted ()
		{
			var ui = new Transface ();
			var output = new StringWriter ();
			var console = Console.Out;
			Console.SetOut (output);
			try {
				ui.ChangeMobileState (MobileIdentifier.Dest, MobileState.Ready);
			} finally {
				Console.SetOut (console);
			}
			Assert.Equal ("ui: phone Destination: Ready", output.ToString ().Trim ());
		}
	}
}
