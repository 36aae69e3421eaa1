/*
 * Performs full device wipes by category; partial wipes and DeEncryBackup throw
 * NotSupportedException. FullWipe creates a WipeTask, starts it and hands it back. The task's
 * OnWork runs WipeAll, which visits the App, Media, Photo, Sdcard, Message and FactoryRestore
 * categories in that order, each only when its flag is set and success is still true. The first
 * five categories skip their work once Cancel has been called. Steps are announced through the
 * stepChanged handler, and each reports its own 0 to 100 progress. The SD card step follows
 * storageinfo messages through a WipeResult, and the Message step ends with a factory reset.
 */
namespace ZALRELIN.Device.Android
{
    using System;
    using System.Collections.Generic;
    using System.Threading;
    using System.Xml;
    using ZALRELIN.Device.Android.Protocols;

    internal class WipeManager : IWipeManager
    {
        private AndroidDevice device;

        public WipeManager(AndroidDevice device)
        {
            this.device = device;
        }

        /// <summary>
        /// The task starts at once via Start(false) and is returned so the caller can wait on it or
        /// cancel it; callback and state go to the task's completion.
        /// </summary>
        public IAsyncTask FullWipe(WipeLevel level, WipeCategory category, SyncCompletedHandler callback, WipeStepChangedEventHandler stepChanged, object state)
        {
            WipeTask task = new WipeTask(this.device, category, callback, stepChanged, state);
            task.Start(false);
            return task;
        }

        /// <summary>
        /// Only full wipes are handled here; a partial wipe request always throws
        /// NotSupportedException.
        /// </summary>
        public IAsyncTask PartWipe(WipeLevel level, WipeSomeCategory somecategory, SyncCompletedHandler callback, WipeStepChangedEventHandler stepChanged, object state)
        {
            throw new NotSupportedException();
        }

        public bool DeEncryBackup(string backupPassword)
        {
            throw new NotSupportedException();
        }

        private class WipeTask : AsyncTask
        {
            private AndroidDevice device;
            private WipeCategory category;
            private SyncCompletedHandler callback;
            private WipeStepChangedEventHandler stepChanged;
            private object state;
            /// <summary>
            /// Set only by Cancel; each category checks it before starting and the SD loops check
            /// it on every pass, so a device call already running is not interrupted.
            /// </summary>
            private bool bCancel;
            /// <summary>
            /// The step announced last, passed as the previous step of the next
            /// WipeStepChangedEventArgs; it starts as WipeStep's default value.
            /// </summary>
            private WipeStep oldStep;

            public WipeTask(AndroidDevice device, WipeCategory category, SyncCompletedHandler callback, WipeStepChangedEventHandler stepChanged, object state)
                : base(callback, state)
            {
                this.device = device;
                this.category = category;
                this.callback = callback;
                this.stepChanged = stepChanged;
                this.state = state;
            }

            /// <summary>
            /// Replaces the base cancel entirely: it only raises the flag, and WipeAll stops at its
            /// next check.
            /// </summary>
            public override void Cancel()
            {
                this.bCancel = true;
            }

            private bool WipeAll()
            {
                // One flag carries through all steps; once it is false, every later category,
                // factory reset included, is skipped without reporting progress.
                bool success = true;
                if ((this.category & WipeCategory.App) == WipeCategory.App)
                {
                    if (success)
                    {
                        if (!this.bCancel)
                        {
                            this.SetWipeStep(WipeStep.Common_Mobile_WipeApp);
                            // Loads the app list and waits; a failed load sets success to false
                            // and so stops all later categories.
                            IAsyncTask task = device.AppManager.Applications.Load(null, null);
                            success = task.WaitDone();
                            if (success)
                            {
                                List<IDeviceAppItem> list = new List<IDeviceAppItem>();
                                // System apps are left alone; only the remaining apps are cleared
                                // and removed.
                                for (int i = 0; i < device.AppManager.Applications.Count; i++)
                                {
                                    if (device.AppManager.Applications[i].IsSystem)
                                    {
                                    }
                                    else
                                    {
                                        list.Add(device.AppManager.Applications[i]);
                                    }
                                }
                                string msg = string.Empty;
                                for (int j = 0; j < list.Count; j++)
                                {
                                    try
                                    {
                                        // For each app, adb clears its data and the item is
                                        // deleted and saved; these results do not change success,
                                        // and the empty catch keeps one failing app from stopping
                                        // the rest.
                                        bool ret = AdbHelper.ClearAppData(this.device, list[j].PackageName, this.device.DeviceInfo.PSN, out msg);
                                        ((IDataItem)list[j]).Delete();
                                        bool flag = list[j].Save(null, null).WaitDone();
                                        // Progress follows the app count: with 4 apps it reports
                                        // 25, 50, 75 and 100.
                                        base.OnProgress(((j + 1) * 100) / list.Count);
                                    }
                                    catch
                                    {

                                    }
                                }
                            }
                        }
                        // Reported even when cancelled or when the app list failed to load, as
                        // long as success was true on entry to this step.
                        base.OnProgress(100);
                    }
                }

                if ((this.category & WipeCategory.Media) == WipeCategory.Media)
                {
                    if (success)
                    {
                        if (this.bCancel == false)
                        {
                            this.SetWipeStep(WipeStep.Common_Mobile_WipeMusic);
                            // Music is cleared first; video is cleared only if music succeeded,
                            // with 50 reported between them.
                            IAsyncTask task2 = device.MusicManager.ClearAll(null, null);
                            success = task2.WaitDone();
                            if (success)
                            {
                                base.OnProgress(50);
                                IAsyncTask task3 = device.VideoManager.ClearAll(null, null);
                                success = task3.WaitDone();
                            }

                        }
                        base.OnProgress(100);
                    }
                }

                if ((this.category & WipeCategory.Photo) == WipeCategory.Photo)
                {
                    if (success == true)
                    {
                        if (this.bCancel == false)
                        {
                            this.SetWipeStep(WipeStep.Common_Mobile_WipePhoto);
                            IAsyncTask task4 = this.device.PhotoManager.ClearAll(null, null);
                            // The photo clear's result becomes success for the steps after it.
                            success = task4.WaitDone();
                        }
                        base.OnProgress(100);
                    }


                }

                if ((this.category & WipeCategory.Sdcard) == WipeCategory.Sdcard)
                {
                    if (success)
                    {
                        if (this.bCancel == false)
                        {
                            SetWipeStep(WipeStep.Common_Mobile_WipeSdcard);
                            if (success == true)
                            {
                                WipeResult re = new WipeResult();
                                // Progress runs in two phases: the first FirstStepTime points (5)
                                // cover clearing, and the remaining 95 follow used storage.
                                int ProgressCounter = 0;//记数进度
                                int times = 1;//记数超时
                                float FirstStepTime = 5;
                                IAsyncTask task5 = this.device.StorageInfos.WipeSdcard(null, null);
                                // Only the start request is awaited here; the wipe itself is
                                // tracked through device messages and the polling below.
                                success = task5.WaitDone();
                                re.isWipefinished = false;
                                re.isClearfinished = false;
                                re.isfailed = false;
                                bool iscancel = false;
                                int trycount = 0;
                                IAsyncTask task6 = null;
                                string xpath = "/msg/body[@ns='storageinfo']";
                                // SDwipeCallback sets WipeResult's flags from each storageinfo
                                // message body, and the two loops below read them.
                                this.device.Session.PacketDispatcher.AddHandler(xpath, new ReceivePacketHandler(re.SDwipeCallback));
                                // Phase one waits in one-second steps, with no time limit, until
                                // clearing finishes, the device reports failure or goes offline,
                                // or Cancel sends CancelWipeSdcard.
                                while (success && re.isClearfinished == false && this.device.IsOnline && re.isfailed == false)
                                {
                                    if (this.bCancel)
                                    {

                                        IAsyncTask task7 = this.device.StorageInfos.CancelWipeSdcard(null, null);
                                        success = task7.WaitDone();
                                        iscancel = true;
                                        break;

                                    }
                                    if (re.isClearfinished)
                                        break;
                                    Thread.Sleep(1000);
                                    times++;
                                    // times starts at 1, so the counter first ticks after about 9
                                    // seconds and then every 10; only counts 1 to 4 are shown, and
                                    // the bar holds at 4 until this phase ends.
                                    if (times % 10 == 0)
                                    {
                                        ProgressCounter++;
                                        if (ProgressCounter < FirstStepTime)
                                        {
                                            base.OnProgress((ProgressCounter));
                                        }
                                    }

                                }
                                // Whatever phase one showed, the bar moves to 5 before phase two.
                                base.OnProgress((int)(FirstStepTime));
                                // Phase two polls storage every 5 seconds until the device reports
                                // the wipe finished or failed, goes offline, is cancelled, or five
                                // loads in a row fail.
                                while (success && trycount < 5 && (this.device.IsOnline && re.isWipefinished == false && iscancel == false && re.isfailed == false))
                                {
                                    try
                                    {
                                        if (this.bCancel)
                                        {
                                            IAsyncTask task2 = this.device.StorageInfos.CancelWipeSdcard(null, null);
                                            success = task2.WaitDone();
                                            iscancel = true;
                                            break;
                                        }
                                        task6 = this.device.StorageInfos.Load(null, null);
                                        task6.WaitDone();
                                        // A complete load resets trycount to 0, so only
                                        // consecutive incomplete loads or exceptions end the loop.
                                        trycount = device.StorageInfos.SyncState != SyncState.Complete ? trycount + 1 : 0;
                                        this.device.StorageInfos.Reset();

                                        var longEs = device.StorageInfos.ExternalCard.Total + device.StorageInfos.Card.Total + device.StorageInfos.Memory.Total;
                                        var avaE = device.StorageInfos.ExternalCard.Available + device.StorageInfos.Card.Available + device.StorageInfos.Memory.Available;
                                        // Used share of all three storages, scaled into 95 points:
                                        // totals of 200 with 120 available give 40% used, and 40 ×
                                        // 0.95f is just under 38, so per is 37 and the bar shows
                                        // 42.
                                        int per = (int)(Math.Ceiling((((longEs - avaE) * 100.0) / longEs)) * ((100 - FirstStepTime) / 100));

                                        base.OnProgress(per + (int)FirstStepTime);
                                    }
                                    catch
                                    {
                                        trycount++;
                                    }
                                    finally
                                    {
                                        // Runs on every pass, including the break after a cancel,
                                        // so each pass takes at least 5 seconds.
                                        System.Threading.Thread.Sleep(5000);
                                    }


                                }
                                // A failure message from the device leaves success true, so later
                                // categories still run.
                                success = re.isfailed ? true : success;
                            }


                        }
                        // 100 is reported after the SD step even when it was cancelled.
                        base.OnProgress(100);
                    }

                }

                if ((this.category & WipeCategory.Message) == WipeCategory.Message)
                {
                    if (success == true)
                    {
                        if (this.bCancel == false)
                        {
                            this.SetWipeStep(WipeStep.Common_Mobile_WipeSMS);
                            // SMS, contacts, calls and calendar are cleared in turn with progress
                            // 20, 40, 60 and 80; their results do not affect success.
                            bool isSuccess = this.device.SmsManager.ClearAll(null, null).WaitDone();
                            base.OnProgress(20);
                            bool isSuccess5 = this.device.ContactManager.ClearAll(null, null).WaitDone();
                            base.OnProgress(40);
                            bool isSuccess2 = this.device.CallManager.ClearAll(null, null).WaitDone();
                            base.OnProgress(60);
                            bool isSuccess3 = this.device.CalendarManager.ClearAll(null, null).WaitDone();
                            base.OnProgress(80);

                            try
                            {
                                string msg = string.Empty;
                                // adb then clears the data of the three provider packages, and any
                                // exception is ignored.
                                bool ret = AdbHelper.ClearAppData(this.device, "com.android.providers.telephony", this.device.DeviceInfo.PSN, out msg);
                                bool ret2 = AdbHelper.ClearAppData(this.device, "com.android.providers.contacts", this.device.DeviceInfo.PSN, out msg);
                                bool ret3 = AdbHelper.ClearAppData(this.device, "com.android.providers.calendar", this.device.DeviceInfo.PSN, out msg);
                            }
                            catch
                            {
                            }

                            IAsyncTask task6 = this.device.ResetFactory(null, null);
                            // The factory reset's result alone decides success for this step.
                            success = task6.WaitDone();
                        }
                        // This step stops at 99 rather than 100.
                        base.OnProgress(99);
                    }
                }


                // A selected Message category resets the phone itself; it is not reset twice.
                if ((this.category & WipeCategory.FactoryRestore) == WipeCategory.FactoryRestore)
                {
                    // This check has no cancel test, so the reset runs after a Cancel as long as
                    // success is still true.
                    if (success == true && (this.category & WipeCategory.Message) != WipeCategory.Message)
                    {
                        IAsyncTask task6 = this.device.ResetFactory(null, null);
                        success = task6.WaitDone();
                    }
                }
                return success;
            }

            private void SetWipeStep(WipeStep curstep)
            {
                // oldStep only advances when a handler is attached; without one no step is
                // tracked.
                if (this.stepChanged != null)
                {
                    WipeStepChangedEventArgs e = new WipeStepChangedEventArgs(oldStep, curstep);
                    this.stepChanged(this, e);
                    this.oldStep = curstep;
                }
            }

            protected override bool OnWork(object workUserState)
            {
                try
                {
                    // DoComplete gets the result before it is returned; an exception from WipeAll
                    // returns false without calling it.
                    bool success = WipeAll();
                    base.DoComplete(success);
                    return success;
                }
                catch
                {
                    return false;
                }
            }

            internal sealed class WipeResult
            {
                /// <summary>
                /// Flags are only ever set to true, by SDwipeCallback, and are polled by the loops
                /// in WipeAll: isClearfinished ends phase one, isWipefinished ends phase two, and
                /// isfailed ends both.
                /// </summary>
                internal bool isClearfinished;
                internal bool isWipefinished;
                internal bool isfailed;

                internal void SDwipeCallback(object sender, XmlElement e)
                {
                    // Checked in order, so a body containing both "clearfinish" and "wipefinish"
                    // sets only isClearfinished.
                    if (e.InnerText.Contains("clearfinish"))
                    {
                        this.isClearfinished = true;
                    }
                    else if (e.InnerText.Contains("wipefinish"))
                    {
                        this.isWipefinished = true;
                    }
                    else if (e.InnerText.Contains("failed"))
                    {
                        this.isfailed = true;
                    }
                }
            }
        }
    }
}
