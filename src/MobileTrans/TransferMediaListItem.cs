/*
 * Copies one media item from the source device to the destination device in stages: read into a
 * cache file, optionally convert, then write to the destination. TransferMedia drives the stages
 * and keeps the running background task in curTask, so Cancel can stop it. It counts finished
 * stages in currentStep against stepCount, so OnMediaProgress and OnUploadProgress can turn one
 * task's percent into an overall percent. OnUploadCompleted maps the write result onto the item's
 * Step on the main thread. In a transaction the write is left running and the cache stream is kept
 * in writingStream until completion or failure closes it. curItem must point at the item being
 * transferred before TransferMedia is called.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.ComponentModel;
using ZALRELIN.Configuration;
using ZALRELIN.Device;
using ZALRELIN.Conversion;

namespace MobileTrans
{
    /// <summary>
    /// Item base class for trasfering media item, such as photo.
    /// </summary>
    public class TransferMediaListItem : TransferListItem
    {
        /// <summary>
        /// The media item
        /// </summary>
        protected TransferItem curItem;
        /// <summary>
        /// The step.
        /// </summary>
        protected int stepCount;

        /// <summary>
        /// The index of current step
        /// </summary>
        protected int currentStep;
        private IFileMedia writeingMedia;
        /// <summary>
        /// Holds the cache stream handed to a write started in a transaction, so that DeleteFile
        /// can close it once that write completes or fails.
        /// </summary>
        private Stream writingStream;
        /// <summary>
        /// Initializes a new instance of the <see cref="MobileTrans.TransferMediaListItem"/> class.
        /// Construct
        /// </summary>
        /// <param name="initialID">Initial ID.</param>
        /// <param name="srcDevice">Src device.</param>
        /// <param name="dstDevice">Dst device.</param>
        /// <param name="rootTask">Root transfer task.</param>
        public TransferMediaListItem(int initialID, IMobileDevice srcDevice, IMobileDevice dstDevice, IRootTransferTask rootTask)
            : base(initialID, srcDevice, dstDevice, rootTask)
        {
        }

        /// <summary>
        /// Kills each running process whose name contains a string read from the resource table. A
        /// process whose name can't be read or that can't be killed is skipped: an access-denied
        /// Win32 error (native code 5) and any other exception both just move on to the next
        /// process.
        /// </summary>
        private static void EndConversionProcess()
        {
            // CleanUp for #EF0525: 转换完毕，但转换器还在转换进程中
            var allProcesses = Process.GetProcesses();

            foreach (var p in allProcesses)
            {
                string pName = string.Empty;
                try
                {
                    pName = p.ProcessName;
                    if (pName.Contains(AssemblyLoader.ResourceStringTable.ReadEncodedString(8423)))
                    {
                        p.Kill();
                    }
                }
                catch (Win32Exception ex)
                {
                    if (ex.NativeErrorCode == 5)
                    {
                        continue;
                    }

                }
                catch (Exception)
                {
                }
            }

        }
        /// <summary>
        /// Transfers the media:<see cref="ZALRELIN.Device.IMedia"/>
        /// </summary>
        /// <returns><c>true</c>, if media was transfered, <c>false</c> otherwise.</returns>
        /// <param name="destMediaMgr">Destination media mgr.</param>
        /// <param name="needConvert">If set to <c>true</c> need convert.</param>
        protected bool TransferMedia(IMedia sourceMedia, IMedia destMedia, string sourcefileName, string destFileName, IMediaCapacitability destMediaMgr, bool needConvert, bool inTransaction)
        {
            #region
            // A lost device connection fails the item before any file is opened, and the method
            // returns false at once.
            if (this.rootTask != null)
            {
                if (!rootTask.IsDevicesOnline)
                {
                    Console.WriteLine("设备与wmm的连接被断开,将会退出！");
                    PhoneTransferTrace.Log(string.Format("设备与wmm的连接被断开,将会退出！"));
                    curItem.Step = DetialStepStates.Failed;
                    return false;
                }
            }
            #endregion

            Stream fileIn = null;
            try
            {
                // A destination that supports assignment takes values from the source media
                // through Assign before any data moves.
                IMobileAssignable assignable = destMedia as IMobileAssignable;
                if (assignable != null)
                {
                    assignable.Assign(sourceMedia);
                }

                // stepCount counts the stages: one for the write, one more when converting, and
                // one for the read into the cache. A converted item therefore has 3 stages and a
                // plain one has 2.
                this.currentStep = 0;         
                this.stepCount = 1;                           
                if (needConvert)
                {
                    this.stepCount = stepCount + 1;
                }
                string strCachePath = string.Empty;
                if (fileIn == null)
                {
                    this.stepCount = stepCount + 1;
                    // The cache file is named after sourcefileName under the root task's cache
                    // path, and FileMode.Create truncates any file already left there.
                    strCachePath = Path.Combine(this.rootTask.TransferCachePath, sourcefileName);
                    fileIn = new FileStream(strCachePath, FileMode.Create, FileAccess.ReadWrite, FileShare.Read);
                    this.curTask = sourceMedia.Read(fileIn, null, null);
                    // A null task means the source has no asynchronous read. The code then opens
                    // the media directly and copies it into the cache file that strCachePath names.
                    if (this.curTask == null)
                    {
                        // not a asynchronous read method, copy without IStreamIo.Read.
                        using (Stream mediaIn = sourceMedia.Open(FileStreamAccess.Read, System.IO.FileOptions.RandomAccess))
                        {
                            mediaIn.CopyTo(fileIn);
                        }
                        // Rewinds the cache so that the later write reads it from the start.
                        fileIn.Seek(0, SeekOrigin.Begin);
                        this.currentStep++;

                    }
                    else
                    {
                        // Read progress feeds OnMediaProgress while WaitDone blocks. When WaitDone
                        // returns false, the item is marked failed and the method returns false.
                        this.curTask.ProgressChanged += OnMediaProgress;
                        if (!curTask.WaitDone())
                        {
                            this.curTask = null;
                            Console.WriteLine(String.Format ("Reading file from Mobile Device failed {0}=>{1}",sourceMedia.Path,strCachePath));
                            curItem.Step = DetialStepStates.Failed;
                            curItem.FailToolTip = "从手机读取";
                            return false;
                        }

                        this.currentStep++;
                        long len = fileIn.Seek(0, SeekOrigin.Begin);
                    }


                    // Clearing curTask after each stage keeps Cancel from acting on a task that
                    // has already finished.
                    this.curTask = null;
                }
                // Conversion works on the cache file by its path, so the stream is closed first.
                // On success fileIn is reopened on the converter's output, and the destination
                // title takes that file's name.
                if (needConvert && fileIn.CanRead)
                {
                    fileIn.Close();
                    fileIn = null;

                    curItem.Step = DetialStepStates.Converting;

                    #region 清理进程：BEGIN
                    // Stray converter processes are ended before a new conversion is started.
                    EndConversionProcess();
                    #endregion

                    ConversionTaskItem taskItem = StartConvertFile(sourceMedia, strCachePath, destMediaMgr);
                    this.curTask = taskItem;
                    curTask.ProgressChanged += OnMediaProgress;
                    if (taskItem.WaitDone())
                    {
                        this.currentStep++;
                        fileIn = File.OpenRead(taskItem.OutputFileName);
                        destMedia.Title = Path.GetFileName(taskItem.OutputFileName);                        
                    }
                    else
                    {
                        this.curTask = null;
                        curItem.Step = DetialStepStates.Failed;
                        curItem.FailToolTip = taskItem.StateText;
                        return false;                    
                    }

                    this.curTask = null;
                    taskItem = null;
                }

                // A cancel during reading or conversion returns false here. The finally block
                // still runs, and outside a transaction it rejects the destination changes,
                // because Step is not Finish.
                if (this.rootTask.IsCanceled)
                {
                    // cancel evoked during reading or conversion, return immedia
                    return false;
                }           
                // Outside a transaction the item shows Uploading and the write is waited on here.
                // Inside one the method returns right after starting the write and keeps fileIn in
                // writingStream; OnUploadCompleted later sets the final state.
                if (fileIn.CanRead)
                {
                    writeingMedia = destMedia;
                    if (inTransaction)
                    {
                        writingStream = fileIn;
                    }
                    if (!inTransaction)
                    {
                        curItem.Step = DetialStepStates.Uploading;
                    }
                    // curItem goes in as the user state next to the OnUploadCompleted callback, so
                    // the progress and completion handlers can find the item the write belongs to.
                    this.curTask = ((IFileMedia)destMedia).Write(fileIn, OnUploadCompleted, curItem);
                    if (this.curTask != null)
                    {
                        this.curTask.ProgressChanged += OnUploadProgress;
                    }

                    if (!inTransaction)
                    {
                        if (this.curTask != null)
                        {
                            bool wr = curTask.WaitDone();
                        }
                        this.currentStep++;
                        this.curTask = null;
                    }
                }
                else
                {
                    Console.WriteLine(String.Format("mediaitem not readable {0}",strCachePath));
                    if (fileIn != null)
                    {
                        fileIn.Close();
                        fileIn = null;
                    }
                    // Closes any kept transaction stream before the item is marked failed.
                    DeleteFile();                
                    curItem.Step = DetialStepStates.Failed;
                    curItem.FailToolTip = "数据传输失败";
                }

            }
            catch (Exception ex)
            {
                // Any exception fails the item and uses the exception message as its tooltip, so
                // the method returns false in both modes.
                curItem.Step = DetialStepStates.Failed;
                curItem.FailToolTip = ex.Message;
            }
            finally
            {
                // Outside a transaction the stream, if any, is closed, and any Step other than
                // Finish rolls back the destination. Inside one, only a Failed or Cancelled Step
                // rolls back and closes the kept stream, since the write may still be using it.
                if (!inTransaction)
                {
                    if (fileIn != null)
                    {
                        fileIn.Close();
                        fileIn.Dispose();
                    }
                    if (curItem.Step != DetialStepStates.Finish)
                    {
                        ((IDataItem)destMedia).RejectChanges();
                    }
                }
                else
                {
                    if (curItem.Step == DetialStepStates.Failed ||
                        curItem.Step == DetialStepStates.Cancelled)
                    {
                        ((IDataItem)destMedia).RejectChanges();
                        DeleteFile();
                    }
                }
            }

            // In a transaction the write may still be running, so any state other than Failed or
            // Cancelled counts as success. Outside one, only Finish does.
            if (!inTransaction)
            {
                return (curItem.Step == DetialStepStates.Finish);
            }
            else
            {
                return (curItem.Step != DetialStepStates.Failed
                     && curItem.Step != DetialStepStates.Cancelled);
            }
        }

        protected void OnMediaProgress(object sender, ProgressChangedEventArgs e)
        {
            // Each finished stage counts 100 and the running task's percent is added, then the sum
            // is shared across the stages. For example, with stepCount 3, currentStep 1 and 50
            // percent: (100 + 50) / 3 = 50 overall.
            int progress = (currentStep * 100 + e.ProgressPercentage) / stepCount;
            this.OnSaveProgress(this, new ProgressChangedEventArgs(progress, curItem));
        }

        protected void OnUploadProgress(object sender, ProgressChangedEventArgs e)
        {
            // The item comes from the event's user state when present, so the progress of a write
            // started for another item is credited to that item; otherwise it falls back to
            // curItem.
            TransferItem item = null;
            if (e.UserState != null)
            {
                item = e.UserState as TransferItem;
            }
            else
            {
                item = curItem;
            }

            // Batch items are set to Uploading here. The Step setter notifies listeners only on
            // the first such change.
            if (item.IsBatch)
            {
                item.Step = DetialStepStates.Uploading;
            }

            int progress = (currentStep * 100 + e.ProgressPercentage) / stepCount;

            this.OnSaveProgress(this, new ProgressChangedEventArgs(progress, item));
        }

        protected void OnUploadCompleted(object sender, SyncCompletedEventArgs e)
        {           
            // The result is applied on the main thread, and any kept transaction stream is closed
            // before the item's state is set.
            this.InvokeOnMainThread(
              delegate
              {
                  DeleteFile();
                  TransferItem item = null;
                  if (e.UserState != null)
                  {
                      item = e.UserState as TransferItem;
                  }
                  else
                  {
                      item = curItem;
                  }

                  // Success maps to Finish and Cancel to Cancelled. Every other result fails the
                  // item and shows the error text as its tooltip.
                  switch (e.Result)
                  {
                      case SyncResult.Success:
                          item.Step = DetialStepStates.Finish;
                          break;

                      case SyncResult.Cancel:
                          item.Step = DetialStepStates.Cancelled;
                          break;
                      case SyncResult.SourceNotExists:
                      case SyncResult.TargetNotExists:
                      default:
                          item.Step = DetialStepStates.Failed;
                          item.FailToolTip = e.ErrorText;
                          Console.WriteLine("向设备写入文件失败" + e.ErrorText + "ERRORCODE" + e.ErrorCode);
                          break;
                  }

                  // Batch items also advance the group's progress by one through ShowProgressStep,
                  // which adds to currentIndex and reports the step to the root task.
                  if (item.IsBatch)
                  {
                      this.ShowProgressStep(1);
                  }

              });
        }

        private void DeleteFile()
        {
            Stream tmpFstream = this.writingStream;
            if (tmpFstream != null)
            {
                tmpFstream.Close();
                this.writingStream = null;
            }
            
        }

        #region
        /// <summary>
        /// Start convert media file to target device.
        /// </summary>
        /// <returns><c>ConversionTaskItem</c></returns>
        /// <param name="sourceMedia">Source media.</param>
        /// <param name="cacheFileName">Cache file name.</param>
        /// <param name="targetMediaCapacita">Target media capacity.</param>
        public static ConversionTaskItem StartConvertFile(IMedia sourceMedia, string cacheFileName, IMediaCapacitability targetMediaCapacita)
        {
            // Conversion settings come from the destination's encode parameters, and output goes
            // to the configured converter directory, which is created if it is absent.
            IEncodeParams targetEncodeParams = targetMediaCapacita.EncodeParams;

            IConvertSettings convertSettings = new ConvertSettings(targetEncodeParams);
            convertSettings.OutputLocation = ZalrelinConfig.AppConfig.Converter.OutputDir;
            if (!Directory.Exists(convertSettings.OutputLocation))
            {
                DirectoryInfo info = Directory.CreateDirectory(convertSettings.OutputLocation);
            }

            ConversionTaskItem taskItem = new ConversionTaskItem(
                                        sourceMedia.Title,
                                        cacheFileName,
                                        null,
                                        convertSettings
                                    );
            // The task is registered with the task manager before it starts, and TransferMedia
            // waits on the returned task with WaitDone.
            int taskID = TaskManager.Instance.Tasks.Add(taskItem);
            taskItem.Start();
            return taskItem;
        }
        #endregion
    }
}
