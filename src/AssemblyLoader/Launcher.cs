/*
 * Startup entry point. It loads several native frameworks and one library with dlopen, and then
 * starts the AppKit application. Paths come from encoded resource strings formatted with a
 * directory derived from the app's base directory. Loading happens before NSApplication starts, so
 * later native calls can resolve against those images.
 */
using System;
using System.IO;
using MonoMac.AppKit;
using MonoMac.ObjCRuntime;

namespace AssemblyLoader
{
    internal class Launcher
    {
        public Launcher()
        {
        }

        private static bool LoadFramework(string frameworkName)
        {
            // Two nested GetParent calls derive the root for the native path from the application
            // base directory.
            DirectoryInfo dPath = System.IO.Directory.GetParent(
                System.IO.Directory.GetParent(AppDomain.CurrentDomain.BaseDirectory).ToString());
            // This format takes the name twice, once for the bundle and once for the binary inside
            // it.
            string strNowFile = string.Format(ResourceStringTable.ReadEncodedString(20652), dPath, frameworkName, frameworkName);
            // A dlopen mode of 0 passes no flags. A non-zero handle counts as success, and
            // IntPtr.Zero means the image could not be opened.
            IntPtr ret = Dlfcn.dlopen(strNowFile, 0);
            return ret != System.IntPtr.Zero;
        }

        private static bool LoadLibrary(string libraryName)
        {
            DirectoryInfo dPath = System.IO.Directory.GetParent(
                System.IO.Directory.GetParent(AppDomain.CurrentDomain.BaseDirectory).ToString());
            string strNowFile = string.Format(ResourceStringTable.ReadEncodedString(20717), dPath, libraryName);
            IntPtr ret = Dlfcn.dlopen(strNowFile, 0);
            return ret != System.IntPtr.Zero;
        }

        private static void Main(string[] args)
        {
            // Main discards every load result, so a failed load does not stop startup here.
            LoadFramework(ResourceStringTable.ReadEncodedString(20766));
            LoadFramework(ResourceStringTable.ReadEncodedString(20797));
            LoadFramework(ResourceStringTable.ReadEncodedString(20822));
            LoadFramework(ResourceStringTable.ReadEncodedString(20841));
            LoadFramework(ResourceStringTable.ReadEncodedString(20864));
            LoadFramework(ResourceStringTable.ReadEncodedString(20879));
            LoadLibrary(ResourceStringTable.ReadEncodedString(20918));

            // Init must come before Main. Main runs the AppKit event loop and does not return
            // until the application terminates.
            NSApplication.Init();
            NSApplication.Main(args);
        }
    }
}
