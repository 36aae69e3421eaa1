using System;
using System.IO;
using Xunit;

// Tests share the program's static settings (ZalrelinConfig.AppConfig): they run one at a time.
[assembly: CollectionBehavior (DisableTestParallelization = true)]

namespace Tests
{
	public class StartTests
	{
		// The program's own start (Launcher.Main, the stand-in NSApplication, the AppDelegate) shows the
		// connect window, unregistered (the trial checks stay in force), opens the Live Chat menu item's page
		// (an Info.plist key), and ends on typed quit.
		[Fact]
		public void StartShowsTheConnectWindowUnregisteredAndEndsOnQuit ()
		{
			var main = typeof (AssemblyLoader.ResourceStringTable).Assembly.EntryPoint;
			var output = new StringWriter ();
			TextWriter stdout = Console.Out;
			TextReader stdin = Console.In;
			Console.SetOut (output);
			Console.SetIn (new StringReader ("mode OneClick\nmenu 10\nquit\n"));
			try {
				main.Invoke (null, new object [] { new string [0] });
			} finally {
				Console.SetOut (stdout);
				Console.SetIn (stdin);
			}
			string text = output.ToString ();
			Assert.Contains ("window connect shown", text);
			Assert.Contains ("title \"PhoneTransfer - Unregistered\"", text);
			Assert.Contains ("ui: phones connected: 0", text);
			Assert.Contains ("workspace: open http://", text);
		}
	}
}
