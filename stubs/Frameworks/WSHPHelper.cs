// Stand-in for the native WSHPHelper class (telemetry and the online licence check): nothing is sent from
// this machine, so the helper counts nothing and no check runs (none reports back).
using MonoMac.Foundation;
using MonoMac.ObjCRuntime;

namespace Frameworks
{
	[Register ("WSHPHelper")]
	class WSHPHelper : NativeObject
	{
		[Export ("setDataCollectPID:")]
		void SetDataCollectPID (string pid) { }

		[Export ("setRegCheckDelegate:")]
		void SetRegCheckDelegate (NSObject checker) { }

		[Export ("startHelper")]
		void StartHelper () { }

		[Export ("stopHelper")]
		void StopHelper () { }

		[Export ("localRegisterEmail:")]
		void LocalRegisterEmail (string email) { }

		[Export ("commIncreaseDataCollect:key:")]
		void CommIncrease (string target, string key) { }

		[Export ("autoCreatedIncreaseDataCollect:key:")]
		void AutoCreatedIncrease (string target, string key) { }

		[Export ("customStringDataCollect:value:")]
		void CustomString (string target, string value) { }

		[Export ("RegCheck:version:email:langID:checkType:")]
		bool RegCheck (string productID, string version, string email, string langID, int checkType) { return false; }
	}
}
