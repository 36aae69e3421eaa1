/*
 * Copies calendars and their events from a source device to a destination device as one item of a
 * larger transfer. PrepareTransfer loads each side's calendar data if it is not yet synced;
 * Transfer optionally resets the destination, then groups source events by calendar title, adds
 * them under a same-titled destination calendar or a newly added one, and saves. Destinations
 * advertising the BackupProvider sync method are committed by one CalendarManager.Save in the
 * finally block; others save calendars, then events. Progress flows through StepState,
 * ShowProgressStep and OnSaveProgress, driven by the save callbacks.
 */
using System;
using System.Collections.Generic;

using ZALRELIN.Device;
using ZALRELIN.Common;

using MobileTrans.UI;

namespace MobileTrans
{
	class TransferCalendarListItem:TransferMediaListItem
	{
		/// <summary>
		/// Last event count reported by OnCommitProgress, so each callback advances progress only
		/// by the difference.
		/// </summary>
		private int currentCount;
		
		public TransferCalendarListItem (int initialID, IMobileDevice srcDevice,
		                             IMobileDevice dstDevice, IRootTransferTask rootTask)
			:base(initialID,srcDevice,dstDevice,rootTask)
		{
			this.listType = TransferContent.Calendar;
		}
		
		protected override void Init()
		{
			GroupName = "Calendar";
			// TotalCount is the source's event count, or 0 when the source has no calendar
			// manager.
			TotalCount = (sourceDevice.CalendarManager == null) ? 0 : sourceDevice.CalendarManager.Events.Count;
		}
		
		public override bool Transfer ()
		{
			StepState = StepStates.Loading;
			
			//如果目标设备连上并且支持日历事件则加载数据
			if(destDevice.CalendarManager != null)
			{
				// CleanBeforeTransfer makes PrepareSave reset the destination, otherwise it
				// prepares for adding; the prepared task is waited on before events are copied.
				PurposeOfPrepareSave purpose;
				if(this.rootTask.CleanBeforeTransfer)
				{
					purpose = PurposeOfPrepareSave.ForReset;
				}
				else
				{
					purpose = PurposeOfPrepareSave.Add;
				}
				
				this.curTask = destDevice.CalendarManager.PrepareSave(purpose, null, null);
				
				if(this.curTask != null)
				{
					this.curTask.WaitDone();
				}
				
				this.curTask = null;
			}
			
			StepState = StepStates.Loaded;
			// Cancellation is checked only after the preparation wait; a cancel here returns false
			// with StepState left at Loaded.
			if(rootTask.IsCanceled)
			{
				return false;
			}
			
			return TransferCalendars();
		}
		
		private bool TransferCalendars()
		{              
			StepState = StepStates.Start;
			bool ret = true;
			if(destDevice.CalendarManager == null)
			{
				StepState = StepStates.Failed;
				return false;
			}
			var methods = destDevice.CalendarManager.SupportSyncMethods;
			// BackupProvider destinations skip the separate calendar and event saves and are
			// committed in the finally block instead.
			bool isbackup = ((methods & MobileSyncMethods.BackupProvider) == MobileSyncMethods.BackupProvider);          
			try
			{
				// map collects source events per source calendar; nameToCalendar is keyed by
				// title, so a later calendar with a duplicate title is dropped and its events go
				// to the first calendar with that title.
				Dictionary<ICalendar,List<ICalendarEvent>> map = new Dictionary<ICalendar, List<ICalendarEvent>>();
			    Dictionary<string,ICalendar> nameToCalendar = new Dictionary<string, ICalendar>();
				foreach(var mapcal in sourceDevice.CalendarManager.Calendars)
				{
					if(!nameToCalendar.ContainsKey(mapcal.Title))
					{
						nameToCalendar.Add(mapcal.Title,mapcal);
						map.Add(mapcal,new List<ICalendarEvent>());
					}
				}
				
				foreach(var calevt in sourceDevice.CalendarManager.Events)				
				{
					// A cancel or either device going offline marks the step Failed and blocks the
					// save phase, but grouping still runs to the end of the loop.
					if(rootTask.IsCanceled || (!destDevice.IsOnline) || (!sourceDevice.IsOnline))
					{
						this.StepState = StepStates.Failed;
						ret = false;
					}
					
					var stime = calevt.StartTime;
					var etime = calevt.EndTime;
					// Events starting more than one second after they end are skipped: start
					// 10:00:02 with end 10:00:00 is dropped, start 10:00:01 is kept.
					if(stime > etime.AddSeconds(1))
						continue;
					
					string name = calevt.CalendarName;
					if(string.IsNullOrEmpty(name))
						name = sourceDevice.CalendarManager.Calendars.Find(calevt.CalendarId).Title;
					
					// A name missing from nameToCalendar makes the indexer throw
					// KeyNotFoundException, which the catch turns into Failed.
					if(map.ContainsKey(nameToCalendar[name]))
					  map[nameToCalendar[name]].Add(calevt);
				}
				
				if(ret)
				{
				    foreach(var item in map)
				    {
						// Events default to the source calendar's Id, replaced by the Id of the
						// first destination calendar with the same title.
						int calId = item.Key.Id;
						bool exist = false;
						foreach(var mapcal in destDevice.CalendarManager.Calendars)
						{
							if(mapcal.Title == item.Key.Title)
							{
								calId = mapcal.Id;
								exist = true;
								break;
							}
						}
						
						foreach(var calevt in item.Value)
						{
							if(rootTask.IsCanceled || (!destDevice.IsOnline) || (!sourceDevice.IsOnline))
							{
								this.StepState = StepStates.Failed;
								ret = false;
							}
							var dest = destDevice.CalendarManager.Events.Add();
							var assign = dest as IAssignable<ICalendarEvent>;
							if(assign != null)
								assign.Assign(calevt);
							dest.CalendarId = calId;
						}
						
						// A calendar with no same-titled destination calendar is added only if it
						// has events, and those events keep the source calendar's Id.
						if(!exist && item.Value.Count > 0)
						{
							var calendar = destDevice.CalendarManager.Calendars.Add();
							var assign = calendar as IAssignable<ICalendar>;
							if(assign != null)
							   assign.Assign(item.Key);
						}
					}
					
					// Non-backup destinations save calendars first, then events with batch and
					// per-item callbacks; only the event save's WaitDone result sets Finish.
					if(!isbackup)
					{
						if(ret)
						{
							curTask = destDevice.CalendarManager.Calendars.Save(null, null);
							if(curTask != null)
							{
								curTask.WaitDone ();
								this.curTask = null;
							}
							
							this.curTask = destDevice.CalendarManager.Events.Save(this.OnBatchSaveComplete, this.OnItemComplete, null);
							
							if(this.curTask != null)
							{
								if(this.curTask.WaitDone())
								{
									this.StepState = StepStates.Finish;
									ret = true;
								}
								else
								{
									ret = false;
								}
							} 
						}
					}
				}
				
				 
			}
			catch(Exception)
			{
				// Any exception while grouping, adding or saving marks the step Failed.
				StepState = StepStates.Failed;
				ret = false;
			}
			finally
			{
			    // A backup destination is committed here, only while ret is still true.
			    if(isbackup)
				{
					if(ret)
					{
						curTask = destDevice.CalendarManager.Save(OnCommitCallBackup,null);
						if(curTask != null)
						{
				            // Commit progress is subscribed after Save returns the task and before
				            // waiting on it.
				            curTask.ProgressChanged += this.OnCommitProgress;
							if(curTask.WaitDone())
							{
								this.StepState = StepStates.Finish;
								ret = true;
							}
							else
							{
								ret = false;
							}
						}
					}
				}
			}
			
			// The optional detail item mirrors the final outcome.
			if (curItem != null)
				curItem.Step = ret ? DetialStepStates.Finish : DetialStepStates.Failed;
			return ret;
		}
		
		/// <summary>
		/// On a successful batch save, progress jumps by TotalCount minus CurrentIndex, e.g. 50 and
		/// 30 advance it by 20.
		/// </summary>
		private void OnBatchSaveComplete(object sender, SyncCompletedEventArgs e)
		{
			if(e.Result == SyncResult.Success)
			{
				if(this.CurrentIndex < TotalCount)
				{
					ShowProgressStep(TotalCount-CurrentIndex, true);
				}
			}
		}
	
		private void OnItemComplete(object sender, SyncItemCompletedEventArgs e)
		{
			// Each saved or failed event advances progress by one; successful ones also raise
			// OnSaveProgress, with TotalCount on iOS destinations and 0 elsewhere.
			ShowProgressStep(1,e.Result == SyncResult.Success);
			if(e.Result == SyncResult.Success)
			{
				if(destDevice.DeviceInfo.OSPlatform == MobilePlatformID.iPhoneOS)
					this.OnSaveProgress(this, new System.ComponentModel.ProgressChangedEventArgs(TotalCount, this));
				else
					this.OnSaveProgress(this, new System.ComponentModel.ProgressChangedEventArgs(0, this));
			}
		}
		#region on Commit Callback
		
        /// <summary>
        /// Backup commit result: success finishes the step and fills the remaining progress;
        /// failure marks Failed and calls RejectChanges on the destination's SMS thread list.
        /// </summary>
        private void OnCommitCallBackup(object _s, SyncCompletedEventArgs result)
        {
            if (result.Result == SyncResult.Success)
            {
                this.StepState = StepStates.Finish;
				if(CurrentIndex < TotalCount)
				{
				    ShowProgressStep(TotalCount-CurrentIndex, true);
				}
              
            }
            else
            {
                this.StepState = StepStates.Failed;
				((IDataItemList)this.destDevice.SmsManager.Threads).RejectChanges();
            }
        }

		private void OnCommitProgress(object obj,System.ComponentModel.ProgressChangedEventArgs e)
		{
			// Multiplying before dividing keeps small percentages from truncating to zero:
			// TotalCount 40 at 25% gives 10, then 50% gives 20, a step of 10.
			int nCount = TotalCount * e.ProgressPercentage / 100;
			ShowProgressStep(nCount-currentCount,true);
			currentCount = nCount;
			this.OnSaveProgress(this, new System.ComponentModel.ProgressChangedEventArgs(currentCount, this));
		}

		#endregion
		
		
		/// <summary>
		/// Loads each device's calendar data synchronously whenever its SyncState is not Success,
		/// so Transfer works on loaded data.
		/// </summary>
		public override void PrepareTransfer()
		{
			StepState = StepStates.Loading;
				
			if(this.destDevice.CalendarManager != null  && this.destDevice.CalendarManager.SyncState != SyncState.Success)
			{
				PhoneTransferTrace.Log ("[PT] LoadData.CalendarManager.Load");
				this.curTask = this.destDevice.CalendarManager.Load (null, null);
		     	curTask.WaitDone ();
				
				this.curTask = null;
			}
			
			if(this.sourceDevice.CalendarManager != null  && this.sourceDevice.CalendarManager.SyncState != SyncState.Success)
			{
				PhoneTransferTrace.Log ("[PT] LoadData.CalendarManager.Load");
				curTask = this.sourceDevice.CalendarManager.Load (null, null);
				curTask.WaitDone ();
				this.curTask = null;
			}
			
			StepState = StepStates.Loaded;
		}
	}
}
