// Stand-in for the native licence store IMRegisterMgr: it holds no licence, so the program is never
// registered, and it refuses every email and key it is given.
using MonoMac.AppKit;
using MonoMac.Foundation;
using MonoMac.ObjCRuntime;

namespace Frameworks
{
	[Register ("IMRegisterMgr")]
	class IMRegisterMgr : NativeObject
	{
		string rules;

		// The licence rules the program's Info.plist names; true when there were some to load.
		[Export ("loadKey:pid:")]
		bool LoadKey (string key, string pid)
		{
			rules = key;
			return !string.IsNullOrEmpty (rules);
		}

		[Export ("isRegistered")]
		bool IsRegistered () { return false; }

		[Export ("regEmail")]
		string RegEmail () { return null; }

		[Export ("regSN")]
		string RegSN () { return null; }

		[Export ("registerEmail:sn:")]
		bool RegisterEmail (string email, string sn)
		{
			MainLoop.Print ("licence: the key for " + email + " is refused");
			return false;
		}

		[Export ("verifySN:sn:")]
		bool VerifySN (string email, string sn) { return false; }
	}
}
