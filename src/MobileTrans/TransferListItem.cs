using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;

using ZALRELIN.Configuration;
using ZALRELIN.Conversion;
using ZALRELIN.Device;


using MonoMac.AppKit;
using MonoMac.Foundation;
using MonoMac.ObjCRuntime;


namespace MobileTrans
{
    #region TransferListItem
    /// <summary>
	/// "Group" in <see cref="ListTransferController"/>.
	/// </summary>
    public class TransferListItem : NSObject
    {
        #region Private fields
        /// <summary>
		/// The in-group reference id of list.
		/// </summary>
        protected int groupID;
        private string groupName;
        /// <summary>
        /// Items in this group. OnBatchSave walks this list to give every item the same outcome.
        /// </summary>
        private IList<TransferItem> subItems;

        /// <summary>
        /// such as ID3 describe item.
        /// </summary>
        private int totalCount;
        private int currentIndex;
        private StepStates stepState;
        #endregion

        #region Protected members

        
        protected IMobileDevice sourceDevice;
        protected IMobileDevice destDevice;
        protected IRootTransferTask rootTask;
        protected IAsyncTask curTask;

        /// <summary>
        /// Type of list item
        /// </summary>
        protected MobileTrans.UI.TransferContent listType;
        /// <summary>
        /// need space of all the items
        /// </summary>
        protected long needSpace;
        #endregion
      
        /// <summary>
        /// Init is virtual and runs last in the constructor, so a subclass override runs before
        /// that subclass's own constructor body.
        /// </summary>
        public TransferListItem(int initialID, IMobileDevice srcDevice, IMobileDevice dstDevice,
                                IRootTransferTask rootTask)
        {
            this.listType = MobileTrans.UI.TransferContent.Table;
            this.subItems = new List<TransferItem>();
            this.groupID = initialID;
            this.sourceDevice = srcDevice;
            this.destDevice = dstDevice;
            this.rootTask = rootTask;       
            this.needSpace = 0;
            Init();
        }


        public event System.ComponentModel.ProgressChangedEventHandler ItemProgressChanged;

        #region Public members
        /// <summary>
        /// Gets or sets the total items count.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public int TotalCount
        {
            get { return this.totalCount; }
            set
            {
                if (this.totalCount != value)
                {
                    this.totalCount = value;
                    OnDetailItemChanged();
                }
            }
        }

        /// <summary>
        /// The current index of all the items
        /// </summary>
        /// <value>The current index.</value>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public int CurrentIndex
        {
            get { return this.currentIndex; }
            set
            {
                if (this.currentIndex != value)
                {
                    this.currentIndex = value;
                    OnDetailItemChanged();
                }
            }
        }
       

        /// <summary>
        /// Gets or sets the name of group.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string GroupName
        {
            get
            {
                return groupName;
            }
            set
            {
                if (groupName != value)
                {
                    groupName = value;
                }
            }
        }

        /// <summary>
        /// Gets the reference ID of the group.
        /// </summary>
        public int GroupID
        {
            get { return groupID; }
        }

        /// <summary>
        /// Get or set the state of step.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public StepStates StepState
        {
            get { return stepState; }
            // Failed is sticky: once the group has failed, any later state is ignored, so a late
            // Finish or Normal can never hide a failure.
            set
            {
                if (stepState != value)
                {
                    if (stepState != StepStates.Failed)
                    {
                        stepState = value;
                        // The UI call in OnStateChanged runs on the main thread, because this
                        // setter may be reached from transfer or callback threads.
                        this.InvokeOnMainThread(
                              delegate
                              {
                                  OnStateChanged();
                              }                          
                              );
                    }
                }
            }
        }

        public virtual long DestTotalSize
        {
            get { return 0; }
        }

        public virtual long TotalSize
        {
            get { return 0; }
        }

        /// <summary>
        /// Gets the list of "Item" provide "Group" information.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public IList<TransferItem> SubItems
        {
            get { return subItems; }
        }

        /// <summary>
        /// Gets Type of list item
        /// </summary>
        public MobileTrans.UI.TransferContent ListType
        {
            get { return this.listType; }
        }

        /// <summary>
        /// Gets the need space of all the items within a list item
        /// </summary>
        public long NeedSpace
        {
            get { return this.needSpace; }
        }
        #endregion

        #region Protected methods
        /// <summary>
        /// Initializes the list item; subclasses override it.
        /// </summary>
        protected virtual void Init()
        {
        }

        /// <summary>
        /// Resets the progress as start state
        /// </summary>
        protected void ResetProgress()
        {
            // Sends the negative of the current index as one step. For example, with currentIndex
            // 7 this passes -7, which brings currentIndex back to 0 and tells the root task to
            // roll the group back by 7.
            int step = -1 * currentIndex;
            ShowProgressStep(step);
        }

        /// <summary>
        /// Shows the progress step.
        /// </summary>
        /// <param name="step">Step.</param>
        public void ShowProgressStep(int step, bool success = true)
        {
            // A failed step does not advance currentIndex, yet it is still reported to
            // UpdateProgress, so the shown progress moves even when the count does not.
            if (success)
            {
                currentIndex += step;
            }
            
            UpdateProgress(step);

        }

        /// <summary>
        /// Updates the progress.
        /// The subclass of <see cref="TransferListItem"/> should override it to 
        /// update teh its progress, and call base.
        /// </summary>
        protected virtual void UpdateProgress(int step)
        {
            // With no root task, progress is counted locally but nothing is reported.
            if (this.rootTask != null)
            {
                this.rootTask.UpdateProgress(this.groupID, step);
            }
        }

        #region Methods
        /// <summary>
        /// Transfers the content of "srcList" to "dstList".
        /// sub-class should handle the details.
        /// </summary>
        /// <returns><c>true</c>, if all transfer item transferred successfully,
        /// <c>false</c> if occurs any error.</returns>
        public virtual bool Transfer()
        {
            return false;
        }
        #endregion

        public virtual void Cleanup()
        {
        }

        /// <summary>
        /// Applies one batch result to every item in the group and marks them all as batch items.
        /// Items already Failed or Cancelled keep their state, so a group-wide success cannot hide
        /// an item's own outcome.
        /// </summary>
        protected void OnBatchSave(object sender, SyncCompletedEventArgs e)
        {
           
            DetialStepStates state;
            switch (e.Result)
            {
                case SyncResult.Success:
                    state = DetialStepStates.Finish;
                    break;

                case SyncResult.Cancel:
                    state = DetialStepStates.Cancelled;
                    break;
                case SyncResult.SourceNotExists:
                case SyncResult.TargetNotExists:
                // Any unlisted result, including a missing source or target, counts as a failure.
                default:
                    state = DetialStepStates.Failed;
                    break;
            }         
            
            foreach (TransferItem item in this.SubItems)
            {
                item.IsBatch = true;                
                if (item.Step != DetialStepStates.Failed)
                {
                    if (item.Step != DetialStepStates.Cancelled)
                       item.Step = state;
                }
            }
        }

        #endregion

        /// <summary>
        /// Cancels current background task.
        /// </summary>
        public virtual void Cancel()
        {
            // Reads curTask into a local once, so a task cleared by the transfer thread between
            // the check and the call is not dereferenced as null.
            var stask = this.curTask;

            if (stask != null)
                stask.Cancel();

        }

        protected virtual void OnSaveProgress(object sender, System.ComponentModel.ProgressChangedEventArgs e)
        {
            System.ComponentModel.ProgressChangedEventHandler eventHandler = this.ItemProgressChanged;
            if (eventHandler != null)
            {
                eventHandler(sender, e);
            }

        }

        private void OnDetailItemChanged()
        {

        }

        private void OnStateChanged()
        {
            // States without a case, and every state after Failed because of the setter's guard,
            // leave the UI untouched. rootTask must be non-null here, although UpdateProgress
            // allows null.
            switch (stepState)
            {

                case StepStates.Normal:
                    rootTask.TransferUI.SetGroupState(this.GroupID, UI.TransferGroupState.Normal);
                    break;
                case StepStates.Start:
                    rootTask.TransferUI.SetGroupState(this.GroupID, UI.TransferGroupState.Started);
                    break;
                case StepStates.Loaded:
                    rootTask.TransferUI.SetGroupState(this.GroupID, UI.TransferGroupState.Cached);
                    break;
                case StepStates.Finish:
                    rootTask.TransferUI.SetGroupState(this.GroupID, UI.TransferGroupState.Finished);
                    break;
                case StepStates.Loading:
                    rootTask.TransferUI.SetGroupState(this.GroupID, UI.TransferGroupState.Caching);
                    break;
                case StepStates.Synchron:
                    rootTask.TransferUI.SetGroupState(this.GroupID, UI.TransferGroupState.Transfering);
                    break;
               case StepStates.Failed:
                    rootTask.TransferUI.SetGroupState(this.GroupID, UI.TransferGroupState.Failed);
                    break;


            }
        }

        public virtual void PrepareTransfer()
        {
            
        }

    }
    #endregion
}
