/*
 * Implements IURLCoder by delegating percent encoding and decoding to TransUtils. Null or empty
 * input returns null without calling TransUtils.
 */
using MonoMac.ObjCRuntime;
using MonoMac.Foundation;
using MonoMac.AppKit;
using MonoMac.CoreAnimation;
using MonoMac.CoreGraphics;
using MonoMac.AudioUnit;
using MonoMac.AudioToolbox;

using ZALRELIN.Common;

namespace MobileTrans
{
	public class OCURLCoder : IURLCoder
	{
		public OCURLCoder ()
		{
		}

		#region IURLCoder implementation

		public string RemovingPercentEncoding(string txt)
		{
			// Both null and "" give null, so callers get null rather than an empty string.
			if (string.IsNullOrEmpty (txt))
				return null;

			return MobileTrans.UI.TransUtils.RemovingPercentEncoding (txt);
		}

		public string AddingPercentEncoding(string txt)
		{
			if (string.IsNullOrEmpty (txt))
				return null;

			return MobileTrans.UI.TransUtils.AddingPercentEncoding (txt);
		}
		#endregion
	}
}
