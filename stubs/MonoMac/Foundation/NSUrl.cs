// Stand-in for MonoMac.Foundation.NSUrl.
using System;

namespace MonoMac.Foundation
{
	public class NSUrl : NSObject
	{
		public NSUrl (string urlString)
		{
			AbsoluteString = urlString;
		}

		public static NSUrl FromFilename (string url)
		{
			return new NSUrl (new Uri (System.IO.Path.GetFullPath (url)).AbsoluteUri);
		}

		public string AbsoluteString { get; private set; }

		// The local file the URL names, or null for other schemes.
		public string Path {
			get {
				Uri uri;
				return Uri.TryCreate (AbsoluteString, UriKind.Absolute, out uri) && uri.IsFile ? uri.LocalPath : null;
			}
		}

		public override string Description {
			get { return AbsoluteString; }
		}
	}
}
