using System.Linq;
using Xunit;
using ZALRELIN.Device;

namespace Tests
{
	public class DataItemTests
	{
		class Rec : DataRecord { public string Name; }
		class Item : DataItem<Rec> { public Item (string name) { Record.Name = name; } public string Name { get { return Record.Name; } set { Record.Name = value; } } }
		class Items : DataItemList<Item, Item> { }

		// The rule saves rest on: added, changed and deleted items are the changes; accepting clears
		// them (and drops the deleted), rejecting restores the originals (and drops the added).
		[Fact]
		public void ChangesAreReportedAcceptedAndRejected ()
		{
			var list = new Items ();
			Item kept = new Item ("kept"), changed = new Item ("old"), deleted = new Item ("gone");
			foreach (var i in new [] { kept, changed, deleted }) { list.ListAdd (i); i.AcceptChanges (); }
			Assert.Empty (list.GetChanges ());

			var added = new Item ("new");
			list.Add (added);
			changed.BeginEdit (); changed.Name = "edited"; changed.EndEdit ();
			deleted.Delete ();
			Assert.Equal (new [] { "edited", "gone", "new" }, list.GetChanges ().Select (i => i.Name).OrderBy (n => n));
			Assert.Equal (DataItemState.Added, added.ItemState);
			Assert.Equal ("old", changed.OriginalRecord.Name);

			list.RejectChanges ();
			Assert.Equal (new [] { "kept", "old", "gone" }, list.Select (i => i.Name));
			Assert.Equal (DataItemState.Detached, added.ItemState);

			list.Add (added);
			changed.Name = "edited"; changed.SetModified ();
			deleted.Delete ();
			list.AcceptChanges ();
			Assert.Empty (list.GetChanges ());
			Assert.Equal (new [] { "kept", "edited", "new" }, list.Select (i => i.Name));
		}
	}
}
