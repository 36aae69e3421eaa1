/*
 * Tracks the load status of one transfer category on a device: the item count, the update state,
 * the error text and whether the category is checked for saving. LoadStat records the device and
 * clears the state when the device changes. LoadSourceStat checks capabilities, then either reuses
 * a manager that is already loaded or clean, or starts an asynchronous load. That load's callback
 * runs OnStatLoad and OnCheckMediaDBD, using the manager that was passed as user state. Setting
 * ItemUpdateState raises itemLoaded when the new state is Loaded; the internal paths assign the
 * field directly and raise nothing.
 */
using System;
using System.ComponentModel;

using MonoMac.Foundation;

using Transface;
using ZALRELIN.Device;

namespace MobileTrans
{
    #region TransferStatisticsItem
    public class TransferStatisticsItem
    {
        public TransferStatisticsItem()
        {
            itemLoaded = null;
            dbErrored = null;

            // Goes through the TotalCount setter, so count becomes 0 and the next TotalCount read
            // calls ReacquireTotalCount.
            Reset();
        }

        #region status
        string title;
        int count;
        UpdateState updateState;

        /// <summary>
        /// Set by LoadStat and compared by reference there; a different device object resets the
        /// statistics.
        /// </summary>
        protected IMobileDevice device;
        /// <summary>
        /// Holds the most recent task started by LoadSourceStat or OnForceLoadStatInner.
        /// </summary>
        protected IAsyncTask loadTask;
        protected string errorText;

        public event EventHandler itemLoaded;
        public event iTunesDBErrorHandler dbErrored;

        // subItem.
        public virtual DeviceCapacitabilities ItemCapacity { get { return 0; } }
        public virtual IMobileReadSync ItemManager { get { return null; } }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
        public string Title
        {
            get { return title; }
            set
            {
                if (value != title)
                {
                    title = value;
                }
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
        public UpdateState ItemUpdateState
        {
            get { return updateState; }
            set
            {
                // The change is reported only when the value differs; OnStatusChanged calls
                // OnFinishedLoad, which raises itemLoaded only for Loaded.
                if (value != updateState)
                {
                    updateState = value;
                    OnStatusChanged(EventArgs.Empty);
                }
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
        public int TotalCount
        {
            get
            {
                // A count of zero or less counts as unknown, so every read calls
                // ReacquireTotalCount until a positive value is stored; the base version does
                // nothing, so the count stays 0.
                if (count <= 0)
                {
                    ReacquireTotalCount();
                }
                return count;
            }
            set { count = value; }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
        public string ErrorText
        {
            get { return errorText; }
            set
            {
                if (value != errorText)
                {
                    errorText = value;
                }
            }
        }

        [Browsable(false)]
        public bool IsLoaded
        {
            get
            {
                return updateState == UpdateState.Loaded;
            }
        }

        bool saveChecked;
        public bool SaveChecked
        {
            get { return saveChecked; }
            set { saveChecked = value; }
        }
        #endregion

        /// <summary>
        /// Drops the reference to the current load task; no method on the task is called here.
        /// </summary>
        public void CancelTask()
        {
            IAsyncTask task = loadTask;
            if (task != null)
            {
                loadTask = null;
            }
        }

        public void Reset()
        {
            TotalCount = 0;
            // Assigns the field rather than ItemUpdateState, so resetting raises no status event.
            updateState = UpdateState.None;
            SaveChecked = true;
        }

        // Special TotalCount.
        public virtual void ReacquireTotalCount()
        {
        }

        public virtual void LoadStat(IMobileDevice sourceDevice, bool forceReload)
        {
            // Only a change of device clears the count, error text and state; calling again with
            // the same device keeps them.
            if (sourceDevice != device)
            {
                TotalCount = 0;
                errorText = null;
                device = sourceDevice;
                updateState = UpdateState.None;
            }
        }

        protected virtual bool LoadSourceStat(bool forceReload)
        {
            IMobileReadSync manager = ItemManager;
            bool hasTask = false;
            // Kept so the catch block can undo the Loading state set further down.
            UpdateState prevState = updateState;

            try
            {
                // check-arg and cap.
                if (manager != null && device != null &&
                    (device.Capacitabilities & ItemCapacity) == ItemCapacity &&
                    (manager.SyncSupports & SyncMethods.Download) == SyncMethods.Download)
                {
                    // Stays true on the synchronous already-loaded path, and also when the manager
                    // is busy loading and no new task is started.
                    hasTask = true; // assume that the load is async.

                    IMobileStatistics stat = manager as IMobileStatistics;
                    bool statLoaded = false;

                    #region expire status
                    if (!forceReload)
                    {
                        // check dirty if sync manager supports IMobileStatistics.
                        // ios MediaDB didn't commit while the PC file are committed alreadly, 
                        // the item totalCount should be reloaded while switch between caltegory.
                        if ((stat == null && manager.SyncState == SyncState.Loaded) ||
                            (stat != null && stat.StatItem.IsDirtied == false))
                        {
                            Console.WriteLine("---> After reset, mobileDevice<{0}> SyncState<{1}> Load has has been finished, {2}!", manager.GetType().Name, manager.SyncState, device.DeviceInfo.DisplayName);

                            OnStatLoad(manager);
                            statLoaded = true;
                        }
                    }
                    #endregion

                    // Skipping while updateState is Loading keeps duplicate calls from starting a
                    // second task.
                    if (!statLoaded && updateState != UpdateState.Loading)
                    {
                        // 1. support syncState
                        if (manager.SyncState != SyncState.Loading)
                        {
                            // NOT loading now.
                            Console.WriteLine("---> mobileDevice<{0}> SyncState<{1}> is Loading.{2}.", manager.GetType().Name, manager.SyncState, device.DeviceInfo.DisplayName);
                            updateState = UpdateState.Loading;
                            if (stat != null)
                            {   // support incre.
                                // On a forced reload the statistics load finishes in
                                // OnForceLoadStatInner, which then runs a full manager load.
                                if (forceReload)
                                    loadTask = stat.LoadStat(OnForceLoadStatInner, manager);
                                else
                                    loadTask = stat.LoadStat(OnLoadedEventHandler, manager);
                            }
                            else
                            {   // load entirely.
                                // The manager is passed as user state and is read back from
                                // e.UserState in OnLoadEventHandlerInner.
                                loadTask = manager.Load(OnLoadedEventHandler, manager);
                            }
                        }
                        // 2. user call LoadStat duplicately, while OnLoaded has not Raised Event.
                        // 3. manager has load alreadly.
                    }
                }
                else
                {   // with exception
                    Console.WriteLine("---> iMobileDevice<{1}> is not support ItemSync<{0}>.", manager, device);
                }
            }
            catch
            {
                Console.WriteLine("---> iMobileDevice<{1}> dosn't have method ItemSync<{0}>.", manager, device);
                // Restores the state from before the attempt and reports that no task is running.
                updateState = prevState;
                hasTask = false;
            }

            return hasTask;
        }

        protected void OnForceLoadStatInner(object sender, SyncCompletedEventArgs e)
        {
            IMobileReadSync sourceManager = this.ItemManager;

            if (sourceManager != null)
            {
                // Blocks inside the statistics callback until the full load completes; that load
                // reports through OnLoadedEventHandler like a normal load.
                IAsyncTask task = sourceManager.Load(OnLoadedEventHandler, sourceManager);
                loadTask = task;
                task.WaitDone();
            }
        }

        private void OnLoadedEventHandler(object sender, SyncCompletedEventArgs e)
        {
            Console.WriteLine("---> MobileDevice<{0}> has been load finished.", device);
            // The pool releases Objective-C objects autoreleased while the result is handled;
            // cancelled loads skip the handling.
            using (NSAutoreleasePool pool = new NSAutoreleasePool())
            {
                if (!e.Cancelled)
                {
                    OnLoadEventHandlerInner(sender, e);
                }
            }
        }

        private void OnLoadEventHandlerInner(object sender, SyncCompletedEventArgs e)
        {
            if (device != null)
            {
                // UserState is the manager passed when LoadSourceStat or OnForceLoadStatInner
                // started the task.
                IMobileReadSync sourceManager = (IMobileReadSync)e.UserState;
                if (sourceManager != null)
                {
                    OnStatLoad(sourceManager);
                    OnCheckMediaDBD(sourceManager, e);
                }
            }
        }

        protected virtual void OnCheckMediaDBD(IMobileReadSync sourceManager, SyncCompletedEventArgs e)
        {
        }

        protected virtual void OnStatLoad(IMobileReadSync sourceManager)
        {
            // Assigns the field directly, so itemLoaded is not raised from here.
            updateState = UpdateState.Loaded;
        }

        #region Evnet.
        protected void OnFinishedLoad()
        {
            Console.WriteLine("<---FinishedLoad item<{0}> updateState<{1}> device<{2}>", title, updateState, device.DeviceInfo.DisplayName);
            if (updateState == UpdateState.Loaded)
            {
                if (itemLoaded != null)
                    itemLoaded(this, EventArgs.Empty);
            }
        }

        protected void OnStatusChanged(EventArgs e) { OnFinishedLoad(); }
        #endregion

        protected bool iOSMediaDBErrorShowed;
        protected int iOSMediaDBError;
        protected bool CheckMediaDBDrror(IMobileDevice destDevice, bool showErrorForm)
        {
            // A nonzero code means an error: dbErrored fires only once until iOSMediaDBErrorShowed
            // is cleared, but the method returns true on every call while the code stays nonzero.
            bool exist = (iOSMediaDBError != 0);
            if (exist && !iOSMediaDBErrorShowed)
            {
                iOSMediaDBErrorShowed = true;
                if (dbErrored != null)
                {
                    dbErrored(this, new iTunesDBErrorEventArgs(destDevice, iOSMediaDBError, showErrorForm));
                }
            }

            return exist;
        }
    }
    #endregion
}
