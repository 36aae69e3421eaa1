/*
 * Starts app uninstall, install and move jobs on an Android device by running adb commands in
 * background tasks, then turns adb's text output into success or error codes. Each helper method
 * builds a task, starts it and returns it, so the caller can track or cancel it. The uninstall and
 * install tasks run the command through AdbHelper.ExecuteAdbCmd and poll the process task every
 * 200 ms, reporting a time-based progress capped at 90. They then search the lowercased output for
 * offline or not-found messages and for a line starting with "success" or "failure [...]". A
 * failure code is mapped onto an error enum by stripping known prefixes and underscores.
 */
using System;
using System.Linq;
using System.Text;
using System.IO;
using System.Runtime.InteropServices;
using System.Diagnostics;
using ZALRELIN.Common;

namespace ZALRELIN.Device.Android
{
    static class AndroidAppHelper
    {
        /// <summary>
        /// The serial comes from device.DeviceInfo.PSN, and the device itself is passed as the
        /// ICancelTaskMgr for the adb call.
        /// </summary>
        public static AppUninstallTask UnInstallApp(AndroidDevice device, string pkg, bool keepData, SyncCompletedHandler completed, object userState)
        {
            AppUninstallTask task = new AppUninstallTask(device, pkg, device.DeviceInfo.PSN, keepData, completed, userState);
            task.Start();
            return task;
        }

        /// <summary>
        /// Both completed/userState and completed2/userState2 receive the same result. See
        /// AppInstallTask.OnCompleted for the order in which they are called.
        /// </summary>
        public static AppInstallTask InstallApp(AndroidDevice device, string pkg, AppInstallMedia appInstallMedia, bool overwrite, SyncCompletedHandler completed, object userState, SyncCompletedHandler completed2, object userState2)
        {
            AppInstallTask task = new AppInstallTask(device, pkg, appInstallMedia, overwrite, completed, userState, completed2, userState2);
            task.Start();
            return task;
        }

        /// <summary>
        /// Follows the same build, start and return pattern, passing the destination media and the
        /// app size to the task.
        /// </summary>
        public static AppMovePlaceTask MoveAppPlace(AndroidDevice device, string pkg, AppInstallMedia moveAppDestMedia, long appSize, SyncCompletedHandler completed, object userState, SyncCompletedHandler completed2, object userState2)
        {
            AppMovePlaceTask task = new AppMovePlaceTask(device, pkg, moveAppDestMedia, appSize, completed, userState, completed2, userState2);
            task.Start();
            return task;
        }
    }

    /// <summary>
    /// Runs "adb shell pm uninstall [-k] pkg" against one device serial. ErrorCode and ErrorText
    /// describe the first problem found in adb's output.
    /// </summary>
    class AppUninstallTask : AsyncTask
    {
        ICancelTaskMgr taskMgr;
        string pkg, deviceSN;
        bool keepData;
        string resultStr;
        public AppUninstallTask(ICancelTaskMgr taskMgr, string pkg, string deviceSN, bool keepData,SyncCompletedHandler completed, object userState) : base(completed, userState)
        {
            this.taskMgr = taskMgr;
            this.pkg = pkg;
            this.deviceSN = deviceSN;
            this.keepData = keepData;
        }

        protected override bool OnWork(Object userState)
        {
            OnProgress(0);

            // With a null serial, all work is skipped and the method returns IsSuccess directly.
            if (deviceSN != null)
            {
                if (pkg != null)
                {
                    // The package name is appended raw to a shell command line, so any character
                    // other than a letter, digit, '.' or '_' rejects it. A null pkg skips this
                    // check.
                    foreach (char c in pkg)
                    {
                        if (!char.IsLetterOrDigit(c) && c != '.' && c != '_')
                        {
                            ErrorText = "invalid package name";
                            return false;
                        }
                    }
                }

                int startTime = Environment.TickCount;
                try
                {
                    string pm = "shell pm uninstall ";
                    if (keepData)
                    {
                        // pm's -k option keeps the app's data and cache directories.
                        pm += " -k ";
                    }
                    pm += pkg;
                    AsyncExecuteProcessTask task;
                    AdbHelper.ExecuteAdbCmd(taskMgr, pm, deviceSN, true, null, null, out task);
                    if (task != null)
                    {
                        while (!IsCancelled && !task.IsCompleted)
                        {
                            // Progress assumes the job takes about three seconds. After 1500 ms it
                            // reports 1500*100/3000 = 50, and from 2700 ms on it stays at 90 until
                            // adb finishes. The 100L keeps the multiplication in long. The loop
                            // also stops as soon as this task is cancelled.
                            int progress = (int)((Environment.TickCount - startTime) * 100L / 3000);
                            progress = Math.Min(90, progress);
                            OnProgress(progress);
                            task.WaitDone(200);
                        }

                        // If ExecuteAdbCmd returned no task, resultStr stays null and the method
                        // falls through to return false.
                        resultStr = task.ResultStr;
                    }
                    Trace.WriteLine("ADB uninstall App: " + resultStr);
                    if (resultStr != null)
                    {
                        // Lowercasing lets the Contains checks below match adb's messages in any
                        // case. It also lets the lowercase "failure " prefix match.
                        resultStr = resultStr.ToLower();
                        if (resultStr.Contains("device offline"))
                        {
                            ErrorCode = 3;
                            ErrorText = "device offline";
                            return false;
                        }
                        if (resultStr.Contains("device not found"))
                        {
                            ErrorCode = 4;
                            ErrorText = "device not found";
                            return false;
                        }

                        // Only the first "success" line or the first "failure" line counts.
                        // Success returns at once, and failure stops the scan.
                        string[] lines = resultStr.Split(new string[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
                        foreach (string line in lines)
                        {
                            if (line.StartsWith("success", StringComparison.CurrentCultureIgnoreCase))
                                return true;

                            if (line.StartsWith("failure "))
                            {
                                // Example: "failure [delete_failed_internal_error]" gives
                                // ErrorText "delete failed internal error". There is no
                                // "uninstall_" prefix to strip, so "deletefailedinternalerror" is
                                // parsed case-insensitively against AndroidAppUninstallErrorCode.
                                // A name with no match, or an empty string, makes Enum.Parse
                                // throw, and ErrorCode becomes 0.
                                string ecStr = line.Substring("failure ".Length).TrimStart('[').TrimEnd(']', '\r');
                                ErrorText = ecStr.Replace('_', ' ');
                                if (!string.IsNullOrEmpty(ecStr))
                                {
                                    if (ecStr.StartsWith("UNINSTALL_", StringComparison.InvariantCultureIgnoreCase))
                                    {
                                        ecStr = ecStr.Substring("UNINSTALL_".Length);
                                    }
                                    ecStr = ecStr.Replace("_", string.Empty);
                                }
                                try
                                {
                                    ErrorCode = (int)Enum.Parse(typeof(AndroidAppUninstallErrorCode), ecStr, true);
                                }
                                catch
                                {
                                    ErrorCode = 0;
                                } 
                                break;
                            }
                        }
                    }
                    // Reached when no success line was seen. ErrorText and ErrorCode are whatever
                    // the scan set, or their earlier values.
                    return false;
                }
                catch (AdbDeviceOfflineException exception)
                {
                    // Reports failure with the exception through DoComplete, then falls through to
                    // return IsSuccess.
                    OnCompleted(SyncResult.Fail, exception);
                }
            }
            return IsSuccess;
        }

        /// <summary>
        /// Both overloads reduce the SyncResult to a bool for DoComplete.
        /// </summary>
        protected void OnCompleted(SyncResult syncState)
        {
            OnCompleted(syncState, null);
        }


        private void OnCompleted(SyncResult result, Exception exception)
        {
            DoComplete(result == SyncResult.Success, exception);
        }
    }

    /// <summary>
    /// Runs "adb install [-r] [-s] "path"" for a local APK. If the file name is risky or non-Latin,
    /// it first works on a temporary copy. The result is reported to two completion handlers.
    /// </summary>
    class AppInstallTask : AsyncTask
    {
        protected AndroidDevice device;
        string pkg, deviceSN;
        AppInstallMedia appInstallMedia;
        SyncCompletedHandler completed2;
        object userState2;
        bool overwrite;

        /// <summary>
        /// Holds the running adb process task while OnWork waits, so Cancel and task_NewOutputLine
        /// can reach it. It is set back to null after the wait loop.
        /// </summary>
        AsyncExecuteProcessTask intallTask;

        internal AppInstallTask(AndroidDevice device, string pkg, AppInstallMedia appInstallMedia, bool overwrite, SyncCompletedHandler completed, object userState, SyncCompletedHandler completed2, object userState2) : base(completed, userState)
        {
            this.device = device;
            this.overwrite = overwrite;
            this.pkg = pkg;
            this.appInstallMedia = appInstallMedia;
            this.deviceSN = device.DeviceInfo.PSN;
            this.userState2 = userState2;
            this.completed2 = completed2;
        }

        /// <summary>
        /// Cancels the running adb process task first, then marks this task cancelled.
        /// </summary>
        public override void Cancel()
        {
            if (intallTask != null)
            {
                intallTask.Cancel();
            }
            base.Cancel();
        }


        protected override bool OnWork(Object userState)
        {
            OnProgress(0);

            if (deviceSN != null)
            {
                FileInfo file = new FileInfo(pkg);
                // A missing or empty file fails at once, with progress jumped to 100 so the
                // caller's progress display finishes.
                if (!file.Exists || file.Length == 0)
                {
                    OnProgress(100);   // 如果pkg无效，直接设置进度
                    OnCompleted(SyncResult.Fail);
                    return false;
                }
                // 如果文件名是中文或包括一些敏感字符串，拷贝成临时apk文件，安装完毕后删除临时文件。
                bool isCopy = false;
                string tempPkg = pkg;
                isCopy = Utils.CheckFileNameHasRisk(pkg);
                if (!isCopy)
                {
                    string fileName = file.Name;
                    for (int i = 0; i < fileName.Length; i++)
                    {
                        char c = fileName[i];
                        // Any character above 255 means the name is outside Latin-1, which forces
                        // the temporary copy.
                        if (c > 255)
                        {
                            isCopy = true;
                            break;
                        }
                    }
                }

                if (isCopy)
                {
                    // GetTempFileName creates an empty file with a unique name. That file is
                    // deleted and its name reused with an .apk extension. fileToCopy is already a
                    // full path, so Path.Combine returns it unchanged.
                    string fileToCopy = Path.GetTempFileName();
                    File.Delete(fileToCopy);
                    tempPkg = Path.Combine(Path.GetTempPath(), Path.ChangeExtension(fileToCopy, "apk"));
                    File.Copy(pkg, tempPkg, true);
                }
                // The size is taken from the file actually sent, which is the copy when one was
                // made.
                file = new FileInfo(tempPkg);
                long copyFileSize = file.Length;

                int startTime = Environment.TickCount;
                try
                {
                    StringBuilder logBuffer = new StringBuilder();
                    string pm = "install ";
                    if (overwrite)
                    {
                        // -r replaces an already installed app.
                        pm += " -r ";
                    }

                    if (appInstallMedia == AppInstallMedia.SDCard)
                    {
                        // -s asks for installation on the SD card. The path is quoted so spaces in
                        // it survive the command line.
                        pm = string.Format("{0} -s \"{1}\"", pm, tempPkg);
                    }
                    else
                    {
                        pm = string.Format("{0} \"{1}\"", pm, tempPkg);
                    }
                    string resultStr = string.Empty;
                    logBuffer.Length = 0;

                    AsyncExecuteProcessTask task;
                    AdbHelper.ExecuteAdbCmd(device, pm, deviceSN, true, null, null, out task);
                    if (task != null)
                    {
                        intallTask = task;
                        // Subscribes to adb's output lines, so a "waiting for device" line can
                        // abort the install while it runs.
                        task.NewOutputLine += task_NewOutputLine;
                        while (!task.IsCompleted)
                        {
                            // Progress grows with elapsed time and shrinks with file size. A
                            // 6,000,000-byte file after 2000 ms gives 2000*60000/6000000 = 20,
                            // capped at 90. copyFileSize is non-zero because the file was checked
                            // above. The loop runs until the process task reports completion.
                            int progress = (int)((Environment.TickCount - startTime) * 60000L / copyFileSize);
                            progress = Math.Min(90, progress);
                            OnProgress(progress);
                            task.WaitDone(200);
                        }
                        resultStr = task.ResultStr;
                    }
                    intallTask = null;
                    Trace.WriteLine("ADB install App: " + resultStr);
                    if (resultStr != null)
                    {
                        resultStr = resultStr.Trim().ToLower();
                        if (resultStr.Contains("device offline"))
                        {
                            ErrorText = "device offline";
                            ErrorCode = 2;
                            return false;
                        }
                        if (resultStr.Contains("device not found"))
                        {
                            ErrorText = "device not found";
                            ErrorCode = 3;
                            return false;
                        }
                        // Returns failure without setting ErrorText or ErrorCode.
                        if (resultStr.Contains("cannot connect to daemon"))
                        {
                            resultStr = "protocol failure";
                            return false;
                        }

                        // For a "failed to copy" message, permission denied maps to code 30 and no
                        // space left maps to code 8. Any other reason returns false with no code
                        // set.
                        if (resultStr.Contains("failed to copy"))
                        {
                            if (resultStr.Contains("permission denied"))
                            {
                                ErrorText = "permission denied";
                                ErrorCode = 30;
                            }
                            else if (resultStr.Contains("no space left on device"))
                            {
                                ErrorText = "Insufficient storage space";
                                ErrorCode = 8;
                            }
                            return false;
                        }

                        string[] lines = resultStr.Split(new string[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
                        foreach (string line in lines)
                        {
                            if (line.StartsWith("success", StringComparison.CurrentCultureIgnoreCase))
                                return true;

                            if (line.StartsWith("failure "))
                            {
                                // Example: "failure [install_failed_already_exists]" sets
                                // ErrorText to "install failed already exists". The prefix
                                // "install_failed_" is stripped, and "alreadyexists" is parsed
                                // case-insensitively against AndroidAppInstallErrorCode, giving 0
                                // if no member matches. The three prefix checks run in turn on the
                                // shrinking string, longest first.
                                string ecStr = line.Substring("failure ".Length).TrimStart('[').TrimEnd(']', '\r');
                                ErrorText = ecStr.Replace('_', ' ');
                                if (!string.IsNullOrEmpty(ecStr))
                                {
                                    if (ecStr.StartsWith("INSTALL_PARSE_FAILED_", StringComparison.InvariantCultureIgnoreCase))
                                    {
                                        ecStr = ecStr.Substring("INSTALL_PARSE_FAILED_".Length);
                                    }
                                    if (ecStr.StartsWith("INSTALL_FAILED_", StringComparison.InvariantCultureIgnoreCase))
                                    {
                                        ecStr = ecStr.Substring("INSTALL_FAILED_".Length);
                                    }
                                    if (ecStr.StartsWith("INSTALL_", StringComparison.InvariantCultureIgnoreCase))
                                    {
                                        ecStr = ecStr.Substring("INSTALL_".Length);
                                    }
                                    ecStr = ecStr.Replace("_", string.Empty);
                                }
                                try
                                {
                                    ErrorCode = (int)Enum.Parse(typeof(AndroidAppInstallErrorCode), ecStr, true);
                                }
                                catch
                                {
                                    ErrorCode = 0;
                                } 
                                logBuffer.Append(ErrorText);
                                break;
                            }
                            if (line.StartsWith("failed to copy"))
                            {
                                logBuffer.Append("Insufficient Storage");
                                ErrorCode = 8;
                                break;
                            }
                        }
                        if (logBuffer.Length > 0)
                        {
                            resultStr = logBuffer.ToString();
                        }
                        else if (!resultStr.Contains("failure"))
                        {
                            resultStr = string.Empty;
                        }
                    }
                    return false;
                }
                catch (Exception exception)
                {
                    OnCompleted(SyncResult.Fail, exception);
                }
                finally
                {
                    // tempPkg differs from pkg only when a copy was made. A failure to delete it
                    // is traced, not thrown.
                    if (tempPkg != pkg && File.Exists(tempPkg))
                    {
                        try
                        {
                            File.Delete(tempPkg);
                        }
                        catch (Exception ex)
                        {
                            Trace.WriteLine("Delete temp Apk Error: " + ex.Message);
                        }
                    }
                }
            }
            return IsSuccess;
        }

        /// <summary>
        /// adb prints "- waiting for device -" while it waits for the device to appear. Cancelling
        /// the process task at that point keeps the install from hanging.
        /// </summary>
        void task_NewOutputLine(object sender, AsyncExecuteCompletedEventArgs e) 
        {
            if (intallTask != null)
            {
                if (e.Result.Trim() == "- waiting for device -")
                {
                    intallTask.Cancel();
                }
            }
        }

        protected void OnCompleted(SyncResult syncState)
        {
            OnCompleted(syncState, null);
        }

        protected void OnCompleted(SyncResult result, Exception exception)
        {
            DoComplete(result == SyncResult.Success, exception);
        }

        /// <summary>
        /// Calls the base completion with userState first, then completed2 with userState2. Both
        /// get the same result, error code and error text.
        /// </summary>
        protected override void OnCompleted(SyncCompletedEventArgs e)
        {
            SyncCompletedEventArgs args2;
            args2 = new SyncCompletedEventArgs(this.userState, e.Result, e.ErrorCode, e.ErrorText);
            base.OnCompleted(args2);
            args2 = new SyncCompletedEventArgs(this.userState2, e.Result, e.ErrorCode, e.ErrorText);
            if (this.completed2 != null)
            {
                this.completed2(this, args2);
            }
        }

        /// <summary>
        /// Read-only access for subclasses to the values captured in the constructor.
        /// </summary>
        protected string Pkg
        {
            get { return pkg; }
        }

        protected string DeviceSN
        {
            get { return deviceSN; }
        }

        protected AppInstallMedia AppInstallMedia
        {
            get { return appInstallMedia; }
        }
    }
}
