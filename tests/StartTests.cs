using Xunit;

namespace Tests
{
	public class StartTests
	{
		// The start runs Launcher.Main through the stand-in NSApplication to a clean end.
		[Fact]
		public void LauncherMainEndsCleanly ()
		{
			var main = typeof (AssemblyLoader.ResourceStringTable).Assembly.EntryPoint;
			main.Invoke (null, new object [] { new string [0] });
		}
	}
}
