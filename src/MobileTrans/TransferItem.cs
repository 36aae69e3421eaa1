using System;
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
    /// <summary>
    /// Carries one item's ID, its new state and whether the change came from a batch save, so
    /// listeners can react to the item without holding a reference to it.
    /// </summary>
    public class ItemChangedEventArgs : EventArgs
    {
		private int itemID;
		private DetialStepStates itemState;
        private bool isBatch;
		
		/// <summary>
		/// Single-item changes use this overload, which leaves IsBatch false.
		/// </summary>
		public ItemChangedEventArgs(int nID, DetialStepStates state)
		{
            itemID = nID;
            itemState = state;
            isBatch = false;
		}

        public ItemChangedEventArgs(int nID, DetialStepStates state, bool batchMode)
        {
            itemID = nID;
            itemState = state;
            isBatch = batchMode;
        }

		/// <summary>
		/// Gets the reference of changed item.
		/// </summary>
        public int ItemID   
		{
            get { return itemID; }
		}		

        /// <summary>
        /// Gets the state of item.
        /// </summary>
        public DetialStepStates ItemState
        {
            get { return itemState; }
        }

        /// <summary>
        /// Get the batch mode of item. If it is the item that it is batch within same group, the 3rd parameters is True,
        /// otherwise, it is just process one by one.
        /// </summary>
        public bool IsBatch
        {
            get { return isBatch; }
        }
    }

    #region TransferItem

    /// <summary>
	/// "Item" under "Group" in <see cref="ListTransferController"/>.
	/// </summary>
    public class TransferItem
    {
        #region Private fields
        private int itemID;
        private string itemCaption;
        private int ownerID;
        private DetialStepStates stepState;
        private string stepTip;
        private object transferObj;
        private string tipPrefix;

        private bool isBatch;
        private bool progressFinished;
        #endregion

        #region Public fields

        /// <summary>
        /// Static, so one handler receives state changes from every TransferItem in every group;
        /// subscribers must tell items apart by ItemID and cannot rely on the sender's group.
        /// </summary>
        public static event StateChangedHandler stateChangedNotify;
        #endregion

        #region Public properties

        /// <summary>
        /// Get or set the state of item.
        /// </summary>
        /// <value></value>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public DetialStepStates Step
        {
            get { return stepState; }
            set
            {
                // Raises the event only on a real change, so setting the same state twice notifies
                // once.
                if (stepState != value)
                {
                    stepState = value;
                 
                    OnStateChanged();
                }
            }
        }

        /// <summary>
        /// The prefix of status text
        /// </summary>
        /// <value></value>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public String StatusTextPrefix
        {
            get { return tipPrefix; }
            // Changing the prefix calls OnProgressChanged, whose body is empty, so nothing is
            // shown from this setter on its own.
            set
            {
                if (tipPrefix != value)
                {
                    tipPrefix = value;
                    OnProgressChanged();
                    
                }
            }
        }

        /// <summary>
        /// Gets the tool tip which is used to
        /// show the fail reason if "stepState" is set to "StepResult.Failure".
        /// </summary>
        /// <value></value>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string FailToolTip
        {
            get { return stepTip; }
            // Unlike Step, this setter has no equality check and always raises a state change
            // carrying the current Step. Setting Step to Failed and then this tip therefore
            // notifies twice.
            set
            {
                stepTip = value;
                OnStateChanged();
               
            }
        }

        /// <summary>
        /// Gets object which to be transfer.
        /// </summary>
        /// <value></value>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public object TransferObject
        {
            get { return this.transferObj; }
            set { this.transferObj = value; }
        }

        /// <summary>
        /// Gets the caption of item to be shown in UI.
        /// </summary>
        /// <value></value>        
        public string ItemCaption 
        {
            get { return itemCaption; }
        }

        /// <summary>
        /// Reference ID of item
        /// </summary>
        /// <value></value>
        public int ID
        {
            get { return itemID; }
        }

        /// <summary>
        /// Get the media item title
        /// </summary>
        public string Title
        {
            get { return itemCaption; }
        }

        /// <summary>
        /// the reference owner list item ID of "item".
        /// </summary>
        public int OwnerID
        {
            get { return ownerID; }
        }

        /// <summary>
        /// transfer item progress finished flag
        /// </summary>
        public bool ProgressFinished
        {
            get { return progressFinished; }
            set { progressFinished = value; }
        }
        
        /// <summary>
        /// Gets or sets the batch mode for batch item after group transfer finished,
        /// such as contacts, calendar.
        /// </summary>
        public bool IsBatch
        {
            get
            {
                return this.isBatch;
            }
            set
            {
                this.isBatch = value;
            }
        }
        #endregion

        #region Constructor
        /// <summary>
        /// Initializes a new instance of the <see cref="MobileTrans.TransferItem"/> class.
        /// </summary>
        /// <param name="nItemID">Item id.</param>
        /// <param name="strTitle">Title</param>
        /// <param name="nOwnerID">N owner I.</param>
        /// <param name="transferObj">Transfer object.</param>
        public TransferItem(int nItemID, string strTitle, int nOwnerID, object transferObj)
        {
            this.itemID = nItemID;
            // A null title becomes an empty string, so ItemCaption and Title never return null.
            if (strTitle == null)
                this.itemCaption = string.Empty;
            else
                this.itemCaption = strTitle;
            this.ownerID = nOwnerID;

            stepState = DetialStepStates.Normal;
            this.transferObj = transferObj;
            this.progressFinished = false;
        }
        #endregion

        #region
        
        private void OnStateChanged()
        {
            // Copies the static event into a local first, so a handler removed on another thread
            // between the null check and the call cannot cause a null reference.
            StateChangedHandler changedNotify = TransferItem.stateChangedNotify;
           
            if (changedNotify != null)
            {         
                changedNotify(this, new ItemChangedEventArgs(this.ID, stepState, this.IsBatch));
            }
        }

        private void OnProgressChanged()
        {
        }

        public void OnProgress(int percent)
        {        
        }
        #endregion
    }
    #endregion
}
