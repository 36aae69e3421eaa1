/*
 * Wraps one device calendar as a syncable item. CalRecord converts between the record and the
 * CalendarNode used in packets, and GetSaveTask turns the item's state into an add, update or
 * remove query. After a reply, OnAddItem stores the id the device assigned and moves events that
 * still point at the old local id onto it. Save starts the task on the manager's session at once.
 */
using System;

using ZALRELIN.Device.Android;
using ZALRELIN.Device.Android.Protocols;
using ZALRELIN.Device.Android.Protocols.Packets;

namespace ZALRELIN.Device.Android
{
	internal class Calendar : BaseCalendar<Calendar.CalRecord>, ICalendar, IAssignable<ICalendar>
	{

		private CalendarManager owner;

		public class CalRecord : BaseCalendarRecord {
			public CalRecord() {
			}

			public void FromNode(CalendarNode node) {
				this.id = node.id;
				this.title = node.calendarname;
				this.accountName = node.accountname;
				this.accountType = node.accounttype;
			}
			public CalendarNode ToNode(DataItemState state) {
				CalendarNode ret = new CalendarNode();
				// For Unchanged and any other state only the id is filled in.
				ret.id = id;
				
				switch (state) {
					case DataItemState.Unchanged:
						break;
					case DataItemState.Modified:
					case DataItemState.New: {
							ret.calendarname = title;
							ret.accountname = accountName;
							// The account type is always sent as LOCAL, whatever the record holds.
							ret.accounttype = "LOCAL";
							break;
						}
					default:
						break;
				}
				
				// Copied after the switch, so these stay null when only the id is sent.
				ret.ca__name=ret.accountname;
				ret.owner__account=ret.accountname;
				return ret;
			}
		}

		internal Calendar(CalendarManager owner) {
			this.owner = owner;
			// A new calendar gets a random local id until the device replies with its own.
			Record.id = new Random(Guid.NewGuid().GetHashCode()).Next();
		}

		internal Calendar(CalendarManager owner, CalendarNode node) {
			this.owner = owner;
			Record.FromNode(node);
		}

		public IAsyncTask Save(SyncItemCompletedHandler completed, object userState) {

			IQQueryTask tasks = this.GetSaveTask(completed, userState);
			if (tasks != null)
			{
				// The started task is not kept; the caller gets the same task object to follow.
				IAsyncTask s = tasks.Start(owner.Session);
			}
			return tasks;
		}

		public IQQueryTask  GetSaveTask(SyncItemCompletedHandler completed, object userState )
		{
			switch (this.ItemState) {
				case DataItemState.New:
					return GetSaveTask(MediaAction.add, OnAddItem, completed, userState);

				case DataItemState.Deleted:
					// Id 0 means the device never received this calendar, so nothing is sent. The
					// change is accepted locally and success is reported at once, before this
					// method returns null.
					if (this.Id != 0) {
						return GetSaveTask(MediaAction.remove,null , completed, userState);
					} else {
						AcceptChanges();
                        if (completed != null)
                        {
                            completed(this, new SyncItemCompletedEventArgs(userState, this, SyncResult.Successful, 0, string.Empty, SyncItemAction.Delete));
                        }
					}

					break;
				case DataItemState.Modified:
					return GetSaveTask(MediaAction.update, OnAddItem, completed, userState);

				default:
					break;
			}
			return null;
		}

		private IQQueryTask GetSaveTask(MediaAction action, IQResponseEventHandler callback, SyncItemCompletedHandler completed, object userState ) {
			IQPacket packet = new IQPacket(
					IQPacketType.set,
					new CalendarQuery(action, this.Record.ToNode(this.ItemState)));

			
			IQQueryTask task = new DataItemIQQueryTask(this, packet, callback, completed, userState);
			return task;
		}

		private void OnAddItem(object sender, IQResponseEventArgs e) {
			if (e.State == IQResponseType.response) {
				CalendarResponse response = e.GetResponse<CalendarResponse>();

				if (response.items!=null && response.items.Length > 0) {
					CalendarNode node = response.items[0];
					// Requires both the new id and the old local id in the reply to be nonzero.
					if (node.id!=0&&node.oldid!=0&&node.id!=0) {
						Record.id = node.id;
						foreach (CalendarEvent calEvent in owner.Events) {
							if (calEvent.CalendarId == node.oldid) {
								// Only events not yet given a real id are moved, so an event
								// already remapped keeps its id.
								if (!calEvent.IsRealCalendarID) {
									calEvent.CalendarId = Record.id;
									calEvent.IsRealCalendarID = true;
								}
							}
						}
					}					
				}
			}
		}

		#region ICalendar Members
		
		public void Assign(ICalendar source) {
			if (source != null) {
				this.Id = source.Id;
				this.Title = source.Title;
				// Missing account fields get defaults: the LOCAL type and the name "My calendar".
				if (string.IsNullOrEmpty(source.AccountType)) {
					this.AccountType = "LOCAL";
				} else {
					this.AccountType = source.AccountType;
				}

				this.AccountName = !string.IsNullOrEmpty(source.AccountName) ? source.AccountName : "My calendar";
			}
		}
		#endregion
	}
}
