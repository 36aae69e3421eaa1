/*
 * Owns the application list of one BackupDevice and answers the app-manager queries with fixed
 * values: unlisted installs are allowed, and the extensions and capabilities are constant.
 * PrepareSave chooses by purpose. Back completes at once, Restore reloads the list only when it is
 * not Clean, and SyncReplaceAll empties it through ClearAll. ClearAll empties the list without
 * saving, marks it Clean and bumps its version. A later Restore preparation therefore skips the
 * reload.
 */
using System;
using ZALRELIN.Device;

namespace ZALRELIN.Device.Backup
{
    internal class AppManager : IAppManager
    {
        #region Member
        private BackupDevice device;

        private AppItemList appItemList;
        #endregion Member

        #region Ctor
        public AppManager(BackupDevice device)
        {
            this.device = device;
            this.appItemList = new AppItemList(this);
        }
        #endregion Ctor

        /// <summary>
        /// "*" is listed together with "ipa" and "apk".
        /// </summary>
        private static readonly string[] supportFileExtensions =
            new string[] { "*", "ipa", "apk" };

        #region IAppManager Members
        /// <summary>
        /// Empties the in-memory list without writing Apps.list and sets the state to Clean. It
        /// then raises the list version through the internal interface and returns an immediately
        /// built task.
        /// </summary>
        public IAsyncTask ClearAll(SyncCompletedHandler callback, object userState)
        {
            appItemList.ListClear();
            appItemList.SyncState = SyncState.Clean;

            ((DataItemListInternal)appItemList).IncVersion();

            return new DummyAsyncTask(true, callback, userState);
        }

        public IAsyncTask PrepareSave(PurposeOfPrepareSave purpose, SyncCompletedHandler completed, object userState)
        {
            switch (purpose)
            {
                case PurposeOfPrepareSave.Back:
                    return new DummyAsyncTask(true, completed, userState);
                case PurposeOfPrepareSave.Restore:
                    // A Clean list is used as it is. Any other state triggers a reload from
                    // Apps.list.
                    if (appItemList.SyncState == ZALRELIN.Device.SyncState.Clean)
                    {
                        return new DummyAsyncTask(true, completed, userState);
                    }
                    else
                    {
                        return appItemList.Load(completed, userState);
                    }
                case PurposeOfPrepareSave.SyncReplaceAll:
                    return ClearAll(completed, userState);

                default:
                    // Any purpose other than the three handled ones throws. "Purpose" is passed as
                    // the parameter name.
                    throw new ArgumentOutOfRangeException("Purpose");
            }
        }
        #endregion

        #region Implement IMobilePrepareSaveSync
        public BackupDevice Device
        {
            get { return device; }
        }
        #endregion Implement IMobilePrepareSaveSync

        #region IAppManage Members

        public IAppItemList Applications
        {
            get { return appItemList; }
        }

        /// <summary>
        /// Always true.
        /// </summary>
        public bool IsAllowUnMarketInstall
        {
            get { return true; }
        }

        public string[] SupportFileExtensions
        {
            get { return supportFileExtensions; }
        }

        /// <summary>
        /// Always null.
        /// </summary>
        public IEncodeParams EncodeParams
        {
            get { return null; }
        }
        #endregion
        #region IMediaCapacitability 成员

        /// <summary>
        /// Add, Avaliable and Write only.
        /// </summary>
        public MediaCapacitability Capacitabilities
        {
            get { return MediaCapacitability.Add | MediaCapacitability.Avaliable | MediaCapacitability.Write; }
        }

        #endregion
    }
}
