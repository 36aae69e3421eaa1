// Stand-in for the native TransfaceUtil class: the UI's localized string table is not in the project, so a
// string id gives a placeholder made from the id.
using MonoMac.Foundation;
using MonoMac.ObjCRuntime;

namespace Frameworks
{
	[Register ("TransfaceUtil")]
	class TransfaceUtil : NativeObject
	{
		[Export ("stringWithID:")]
		static string StringWithID (int id) { return "ui#" + id; }
	}
}
