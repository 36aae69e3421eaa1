using Xunit;

// Tests share the program's static settings (ZalrelinConfig.AppConfig): they run one at a time.
[assembly: CollectionBehavior (DisableTestParallelization = true)]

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
