/*
 * Reinstalls a package through adb "shell pm install -r", placing it by AppInstallMedia, and turns
 * the command's text output into a true or false result. OnWork builds the command and starts it
 * with AdbHelper.ExecuteAdbCmd. It then polls the returned task every 200 ms and reports a
 * time-based progress estimate scaled by appSize. When the command ends, its lowercased output is
 * searched in order: "device offline" completes the task with an error, "success" returns true,
 * and otherwise a "failure [...]" line is pulled out before false is returned.
 */
namespace ZALRELIN.Device.Android
{
    using System;
    using System.Diagnostics;
    using System.Text;
    using ZALRELIN.Common;

    internal class AppMovePlaceTask : AppInstallTask
    {
        /// <summary>
        /// Divisor of the progress estimate in OnWork; zero or a negative value keeps the reported
        /// progress at 0.
        /// </summary>
        private long appSize;

        internal AppMovePlaceTask(AndroidDevice device, string pkg, AppInstallMedia appInstallMedia, long appSize, SyncCompletedHandler completed, object userState, SyncCompletedHandler completed2, object userState2) : base(device, pkg, appInstallMedia, true, completed, userState, completed2, userState2)
        {
            this.appSize = appSize;
        }

        protected override bool OnWork(object userState)
        {
            base.OnProgress(0);
            // With DeviceSN null no command runs, and the base class's IsSuccess is returned as it
            // stands.
            if (base.DeviceSN != null)
            {
                int tickCount = Environment.TickCount;
                try
                {
                    StringBuilder stringBuilder = new StringBuilder();
                    // The base string ends in a space and each branch adds one more, so SD yields
                    // shell pm install -r  -s "pkg". The -s flag asks pm for external storage, -f
                    // asks for internal storage, and any other media adds no flag.
                    string str = "shell pm install -r ";
                    if (this.AppInstallMedia == AppInstallMedia.SD)
                    {
                        str = str + " -s \"" + base.Pkg + "\"";
                    }
                    else if (this.AppInstallMedia == AppInstallMedia.Memory)
                    {
                        str = str + " -f \"" + base.Pkg + "\"";
                    }
                    else
                    {
                        str = str + " \"" + base.Pkg + "\"";
                    }

                    // Stays empty when no task was started, so the parsing below finds no marker
                    // and false is returned.
                    string input = string.Empty;
                    stringBuilder.Length = 0;

                    // 执行adb
                    AsyncExecuteProcessTask task;
                    AdbHelper.ExecuteAdbCmd(base.device, str, base.DeviceSN, true, null, null, out task);

                    // A started command is waited on; progress is only estimated when a size is
                    // known, because the size is the divisor below.
                    if (task != null)
                    {
                        while (!task.IsCompleted)
                        {
                            // Elapsed milliseconds times 60000, divided by appSize, computed in
                            // long so the product cannot overflow int; e.g. 500 ms with appSize
                            // 6,000,000 gives 500 * 60000 / 6,000,000 = 5.
                            int num2 = (this.appSize > 0L) ? (int)(((Environment.TickCount - tickCount) * 60000L) / this.appSize) : 0;
                            // Capped so the bar stays at or below 90 until the command returns.
                            num2 = Math.Min(90, num2);
                            base.OnProgress(num2);
                            // Waits up to 200 ms each pass, so progress is refreshed about five
                            // times a second.
                            task.WaitDone(200);
                        }
                        // The full raw output is kept as ErrorText whether or not the install
                        // worked.
                        base.ErrorText = task.ResultStr;
                        input = task.ResultStr;
                    }

                    Trace.WriteLine("ADB move App place : " + input);
                    if (input != null)
                    {
                        // Lowercasing makes every match below case-insensitive, which is why the
                        // failure prefix is written in lowercase.
                        input = input.ToLower();
                        if (input.Contains("device offline"))
                        {
                            // Thrown so the catch below reports SyncResult.Error with this
                            // exception through OnCompleted.
                            throw new AdbDeviceOfflineException();
                        }
                        // Checked before the failure lines, so any output containing "success"
                        // returns true.
                        if (input.Contains("success"))
                        {
                            return true;
                        }

                        string[] strArray = input.Split(new string[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
                        foreach (string str3 in strArray)
                        {
                            if (str3.StartsWith("failure "))
                            {
                                // Only the first line starting with "failure " is used, with its
                                // brackets trimmed: "failure [reason_code]" becomes "reason_code".
                                stringBuilder.Append(str3.Substring("failure ".Length).TrimStart(new char[] { '[' }).TrimEnd(new char[] { ']' }));
                                break;
                            }
                        }
                        if (stringBuilder.Length > 0)
                        {
                            input = stringBuilder.ToString();
                            return false;
                        }
                    }
                }
                catch (AdbDeviceOfflineException e)
                {
                    // An offline device is finished here as an error, and the return value then
                    // mirrors the base IsSuccess.
                    base.OnCompleted(SyncResult.Error, e);
                    return base.IsSuccess;
                }
                // Null output, or output with neither "success" nor a failure line, ends here as
                // false.
                return false;
            }
            return base.IsSuccess;
        }
    }
}
