// Stand-in for MonoMac.AppKit.NSMenu: a menu and its items.
using System.Collections.Generic;
using MonoMac.Foundation;

namespace MonoMac.AppKit
{
	public class NSMenu : NSObject
	{
		readonly List<NSMenuItem> items = new List<NSMenuItem> ();

		public NSMenu (string title)
		{
			Title = title;
		}

		public string Title { get; set; }

		public int Count {
			get { return items.Count; }
		}

		public NSMenuItem ItemAt (int index)
		{
			return items [index];
		}

		public NSMenuItem [] ItemArray ()
		{
			return items.ToArray ();
		}

		/// <summary>
		/// Unlike AppKit, which raises when the item already belongs to another menu, this stub
		/// adds any item without checking.
		/// </summary>
		public void AddItem (NSMenuItem newItem)
		{
			items.Add (newItem);
		}
	}
}
