// Stand-in for MonoMac.Foundation.NSData: bytes read from a local file (no other URL is fetched here).
using System;
using System.IO;

namespace MonoMac.Foundation
{
	public class NSData : NSObject
	{
		readonly byte [] bytes;

		public NSData (byte [] bytes)
		{
			this.bytes = bytes;
		}

		public uint Length {
			get { return (uint) bytes.Length; }
		}

		public static NSData FromUrl (NSUrl url)
		{
			string path = url == null ? null : url.Path;
			return path != null && File.Exists (path) ? new NSData (File.ReadAllBytes (path)) : null;
		}

		public bool Save (string file, bool auxiliaryFile, out NSError error)
		{
			error = null;
			try {
				File.WriteAllBytes (file, bytes);
				return true;
			} catch (Exception e) {
				error = new NSError (e.Message);
				return false;
			}
		}
	}
}
