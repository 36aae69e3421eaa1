// Stand-in for MonoMac.Foundation.NSFileManager: file operations on the host's file system.
using System;
using System.IO;

namespace MonoMac.Foundation
{
	public class NSFileManager : NSObject
	{
		public static readonly NSFileManager DefaultManager = new NSFileManager ();

		public bool FileExists (string path)
		{
			return File.Exists (path) || Directory.Exists (path);
		}

		// copyItemAtPath:toPath:error: fails when the destination exists.
		public bool Copy (string srcPath, string dstPath, out NSError error)
		{
			return Try (() => {
				if (FileExists (dstPath))
					throw new IOException (dstPath + " exists");
				if (Directory.Exists (srcPath))
					CopyDirectory (srcPath, dstPath);
				else
					File.Copy (srcPath, dstPath);
			}, out error);
		}

		static void CopyDirectory (string src, string dst)
		{
			Directory.CreateDirectory (dst);
			foreach (var f in Directory.GetFiles (src))
				File.Copy (f, Path.Combine (dst, Path.GetFileName (f)));
			foreach (var d in Directory.GetDirectories (src))
				CopyDirectory (d, Path.Combine (dst, Path.GetFileName (d)));
		}

		public bool Remove (string path, out NSError error)
		{
			return Try (() => {
				if (Directory.Exists (path))
					Directory.Delete (path, true);
				else if (File.Exists (path))
					File.Delete (path);
				else
					throw new FileNotFoundException (path);
			}, out error);
		}

		public bool CreateDirectory (string path, bool createIntermediates, NSDictionary attributes)
		{
			NSError error;
			return Try (() => {
				// The attributes argument is ignored here. With createIntermediates false, a
				// directory that already exists succeeds here, where Cocoa reports failure.
				if (!createIntermediates && !Directory.Exists (Path.GetDirectoryName (path)))
					throw new DirectoryNotFoundException (path);
				Directory.CreateDirectory (path);
			}, out error);
		}

		static bool Try (Action action, out NSError error)
		{
			error = null;
			try {
				action ();
				return true;
			} catch (Exception e) when (e is IOException || e is UnauthorizedAccessException || e is ArgumentException) {
				error = new NSError (e.Message);
				return false;
			}
		}
	}
}
