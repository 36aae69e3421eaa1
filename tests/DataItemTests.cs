using System.Linq;
using Xunit;
using ZALRELIN.Device;
using ZALRELIN.Device.Backup;

namespace Tests
{
	public class DataItemTests
	{
		// The rule saves rest on, through a backup's contact list: added, changed and deleted items
		// are the changes; accepting clears them (and drops the deleted), rejecting restores the
		// originals (and drops the added).
		[Fact]
		public void ChangesAreReportedAcceptedAndRejected ()
		{
			var list = (ContactList)new BackupDevice ("none.bak", "", BackupRestoreMode.Backup).ContactManager.Contacts;
			Contact kept = list.Add (), changed = list.Add (), deleted = list.Add (), added = new Contact (null);
			kept.GivenName = "kept"; changed.GivenName = "old"; deleted.GivenName = "gone"; added.GivenName = "new";
			list.AcceptChanges ();
			Assert.Empty (list.GetChanges ());

			list.Add (added);
			changed.BeginEdit (); changed.GivenName = "edited"; changed.EndEdit ();
			deleted.Delete ();
			Assert.Equal (new [] { "edited", "gone", "new" }, list.GetChanges ().Select (i => i.GivenName).OrderBy (n => n));
			Assert.Equal (DataItemState.Added, added.ItemState);
			Assert.Equal ("old", changed.OriginalRecord.GivenName);

			list.RejectChanges ();
			Assert.Equal (new [] { "kept", "old", "gone" }, list.Select (i => i.GivenName));
			Assert.Equal (DataItemState.Detached, added.ItemState);

			list.Add (added);
			changed.GivenName = "edited"; changed.SetModified ();
			deleted.Delete ();
			list.AcceptChanges ();
			Assert.Empty (list.GetChanges ());
			Assert.Equal (new [] { "kept", "edited", "new" }, list.Select (i => i.GivenName));
		}
	}
}
