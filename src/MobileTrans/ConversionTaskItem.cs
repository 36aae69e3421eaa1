/*
 * Runs one media conversion as a resumable multi-step task, from input files or a single media
 * item to one output file whose name comes from the settings. A constructor fixes the output path,
 * and Initialize makes that path unique on disk. OnWork then walks the steps CheckParams,
 * InitConverter, Conversion and AddToItunes through HandleWork, which builds a
 * RemoteMediaConverter and blocks in RunConversion on an AutoResetEvent. The nested
 * ConvertProgressAgent receives converter callbacks, forwards progress, and sets that event when
 * encoding ends, fails or stops. Cancel and Stop set the same event so the blocked worker wakes.
 */
using System;
using System.IO;
using System.Xml;
using System.Timers;
using System.Drawing;
using System.Threading;
using System.Diagnostics;
using Syromex.Multimedia;
using Syromex.Multimedia.Converter;
using Syromex.Multimedia.Interfaces;
using MobileTrans.Resources;
using ZALRELIN;
using ZALRELIN.Common;
using ZALRELIN.Device;
using ZALRELIN.Conversion;
using System.Text;

namespace MobileTrans
{
    #region ConversionTask Class
    /// <summary>
    /// Task item whose TaskStep records how far the conversion got, so OnWork, CanPause and
    /// StateText all switch on it.
    /// </summary>
    public class ConversionTaskItem : MultiStepTaskItem<ConversionTaskItem, ConversionTaskStep>
    {
        /// <summary>
        /// Single-file form: merging needs several inputs, so a Merge setting is rejected here with
        /// ArgumentException.
        /// </summary>
        public ConversionTaskItem(string name, string inputFile, 
            string thumbFile, IConvertSettings convertSettings)
            : base(name, Clt)
        {
            this.m_inputFiles = new string[] { inputFile };
            this.m_thumbFile = thumbFile;
            // The settings are copied before MakeOutputFileName runs, because that method reads
            // the video size from m_convertSettings.
            this.m_convertSettings = new ConvertSettings(convertSettings);
            IEncodeParams encodeParams = convertSettings.EncodeParams;
            if (false == convertSettings.Merge)
            {
                this.m_outputFile = MakeOutputFileName(convertSettings.OutputLocation,
                    Path.GetFileName(inputFile), encodeParams.FormatExt);
            }
            else
            {
                throw new ArgumentException(MsgStrings.MergeFilesAtLeastTwo);
            }
        }

        /// <summary>
        /// With Merge set, all inputs go into one file named after MergedFilename. Without Merge,
        /// exactly one input is accepted and its own name is used. Any other count throws.
        /// </summary>
        public ConversionTaskItem(string name, string[] inputFiles, 
            string thumbFile, IConvertSettings convertSettings)
            : base(name, Clt)
        {
            this.m_inputFiles = inputFiles;
            this.m_thumbFile = thumbFile;
            this.m_convertSettings = new ConvertSettings(convertSettings);
            IEncodeParams encodeParams = convertSettings.EncodeParams;
            if (convertSettings.Merge)
            {
                this.m_outputFile = MakeOutputFileName(convertSettings.OutputLocation,
                    convertSettings.MergedFilename, encodeParams.FormatExt);
            }
            else if (inputFiles.Length == 1)
            {
                this.m_outputFile = MakeOutputFileName(convertSettings.OutputLocation,
                    inputFiles[0], encodeParams.FormatExt);
            }
            else
            {
                throw new ArgumentException(MsgStrings.MergeFilesAtLeastTwo);
            }
        }

        /// <summary>
        /// Media-item form: inputs come from IMedia and a stream rather than from paths, so
        /// m_inputFiles stays null for tasks built this way.
        /// </summary>
        public ConversionTaskItem(IMedia inputMedia, System.IO.Stream inputStream,
            string thumbFile, IConvertSettings convertSettings)
            : base(inputMedia.Title, Clt)
        {
            this.m_inputMedia = inputMedia;
            this.m_inputStream = inputStream;
            this.m_thumbFile = thumbFile;
            this.m_convertSettings = new ConvertSettings(convertSettings);
            IEncodeParams encodeParams = convertSettings.EncodeParams;
            if (convertSettings.Merge)
            {
                this.m_outputFile = MakeOutputFileName(convertSettings.OutputLocation,
                    convertSettings.MergedFilename, encodeParams.FormatExt);
            }
            else if (null != this.m_inputMedia)
            {
                // The output is named after the media's Path. InitializeConvert later registers
                // that path as a source by its file name only.
                this.m_outputFile = MakeOutputFileName(convertSettings.OutputLocation,
                    inputMedia.Path, encodeParams.FormatExt);
            }
            else
            {
                throw new ArgumentException(MsgStrings.MergeFilesAtLeastTwo);
            }
        }

        /// <summary>
        /// Runs once, before the type is first used, so the conversion scheduler is registered
        /// before any task of this kind can be queued.
        /// </summary>
        static ConversionTaskItem()
        {
            TaskManager.Instance.AddScheduler(ConversionTaskScheduler.Instance);
        }

        /// <summary>
        /// Rebuilds a task from XML. The fields are filled by Load, shown below.
        /// </summary>
        public ConversionTaskItem(XmlElement node) : base(node) { }

        #region Properties
        /// <summary>
        /// Both conditions must hold: HandleWork must have reported success, and the output file
        /// must still exist.
        /// </summary>
        public bool IsConversionOk
        {
            get { return m_conversionOk && File.Exists(this.m_outputFile); }
        }
        /// <summary>
        /// While Running, only the three preparation and conversion steps can be paused, and the
        /// AddToItunes step cannot. A Running task at step None, and every other state, falls back
        /// to the base rule.
        /// </summary>
        public override bool CanPause
        {
            get
            {
                if (this.State == TaskState.Running)
                {
                    switch (this.TaskStep)
                    {
                        case MobileTrans.ConversionTaskStep.AddToItunes:
                            return false;
                        case MobileTrans.ConversionTaskStep.CheckParams:
                        case MobileTrans.ConversionTaskStep.InitConverter:
                        case MobileTrans.ConversionTaskStep.Conversion:
                            return true;
                    }
                }
                return base.CanPause;
            }
        }
        /// <summary>
        /// Status text depends on state plus step. For example, Running at Conversion with
        /// EncodeParams.FormatExt ".mp4" reads "Converting to mp4..." once NewStepProgressChanged
        /// is true, and "Preparing..." until then.
        /// </summary>
        public override string StateText
        {
            get
            {
                switch (this.State)
                {
                    case TaskState.None:
                    case TaskState.Waiting:
                        return "";
                    case TaskState.Running:
                        switch (this.TaskStep)
                        {
                            case MobileTrans.ConversionTaskStep.Conversion:
                                // Until the new step has reported progress, the break falls
                                // through to "Preparing...".
                                if (this.NewStepProgressChanged)
                                {
                                    return string.Format("Converting to {0}...",
                                        m_convertSettings.EncodeParams.FormatExt.TrimStart(new char[] { '.' }));
                                }
                                break;
                            case MobileTrans.ConversionTaskStep.AddToItunes:
                                return "Adding file to iTunes...";
                        }
                        return "Preparing...";
                    case TaskState.Failed:
                        switch (this.TaskStep)
                        {
                            case MobileTrans.ConversionTaskStep.CheckParams:
                                return "Preparing...";
                            case MobileTrans.ConversionTaskStep.InitConverter:
                                return "Preparing the conversion signal...";
                            case MobileTrans.ConversionTaskStep.Conversion:
                                // Only a disk-space failure has its own message. Other conversion
                                // failures break out to the generic text naming the target
                                // extension.
                                if (this.m_failedReason == ConversionTaskErrorReason.NoEnoughSpace)
                                {
                                    return MsgStrings.NoEnoughSpace;
                                }
                                break;
                            case MobileTrans.ConversionTaskStep.AddToItunes:
                                return "Adding file to iTunes...";
                        }
                        // TrimStart removes every leading dot, so ".mp4" shows as "mp4".
                        return string.Format("Convert to {0} failed, please try again later.",
                            m_convertSettings.EncodeParams.FormatExt.TrimStart(new char[] { '.' }));
                }
                return base.StateText;
            }
        }
        public string[] InputFiles { get { return this.m_inputFiles; } }
        public IConvertSettings ConvertSettings { get { return this.m_convertSettings; } }
        public string OutputFileName { get { return this.m_outputFile; } }
        public string OutputFormatEx { get { return this.m_convertSettings.EncodeParams.FormatExt; } }
        public string ThumbnailFileName { get { return this.m_thumbFile; } }
        /// <summary>
        /// Static, so one watermark bitmap is shared by every conversion task.
        /// </summary>
        public static Bitmap CopyrightWatermark { get { return m_copyrightWatermark; } set { m_copyrightWatermark = value; } }
        public ConversionTaskErrorReason ErrorReason { get { return this.m_failedReason; } }
       
        #endregion
        #region Public Methods
        /// <summary>
        /// Matches a path against the inputs, ignoring case.
        /// </summary>
        public bool IsInputFile(string fileName)
        {
            return Array.Exists(this.m_inputFiles, (c) => string.Compare(c, fileName, true) == 0);
        }
        /// <summary>
        /// Builds a path of the form location + base name + optional "(W×H)" + extension. For
        /// example, "/out", "/in/clip.avi", ".mp4" with a 320×240 video size gives
        /// "/out/clip(320×240).mp4", and the task Name becomes "clip(320×240).mp4".
        /// </summary>
        private string MakeOutputFileName(string outputLocation, string fileName, string formatExt)
        {
            // When the helper flags the output folder, the system temp folder is used instead.
            if (Utils.CheckFileNameHasRisk(outputLocation))
            {
                outputLocation = Path.GetTempPath();
            }
            string newFileName = Path.GetFileNameWithoutExtension(fileName);
            bool hasRisk = Utils.CheckFileNameHasRisk(newFileName);
            if (hasRisk)
            {
                // A flagged base name is replaced by the Base64 of its UTF-16 bytes, so "ab"
                // (bytes 61 00 62 00) becomes "YQBiAA==".
                newFileName = Convert.ToBase64String(Encoding.Unicode.GetBytes(newFileName));
            }
            // The size suffix is added only when both width and height are positive. A zero in
            // either leaves the name plain.
            if (this.m_convertSettings.EncodeParams.VideoWidth > 0)
            {
                if (this.m_convertSettings.EncodeParams.VideoHeight > 0)
                {
                    newFileName += string.Format("({0}×{1})", 
                        this.m_convertSettings.EncodeParams.VideoWidth, 
                        this.m_convertSettings.EncodeParams.VideoHeight);
                }
            }
            if (false == string.IsNullOrEmpty(formatExt))
            {
                if (formatExt.Length > 0)
                {
                    // A dot is inserted only when the extension lacks one, so "mp4" and ".mp4"
                    // both yield "name.mp4".
                    if (formatExt[0] != '.')
                    {
                        newFileName += "." + formatExt;
                    }
                    else
                    {
                        newFileName += formatExt;
                    }
                }
                else
                {
                    newFileName += formatExt;
                }
            }
            // A flagged name keeps the Name the base class already holds, so the encoded form is
            // never shown as the task name.
            if (false == hasRisk)
            {
                this.Name = newFileName;
            }
            return Path.Combine(outputLocation, newFileName);
        }
        /// <summary>
        /// Only an explicit dispose stops a live converter. The finalizer path leaves it alone.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.DisposeConversion();
            }
            base.Dispose(disposing);
        }
        /// <summary>
        /// Stops the converter, waits 2 seconds, then detaches the progress agent so no further
        /// callbacks reach this task before the reference is dropped. Every exception is swallowed.
        /// </summary>
        private void DisposeConversion()
        {
            if (null != m_conversion)
            {
                IRemoteMediaConverter converter = m_conversion;
                try
                {
                    Console.WriteLine(MsgStrings.PressStopConversion);
                    int nRet = m_conversion.Stop();
                    Thread.Sleep(2000);
                    converter.Progress = null;
                    m_conversion = null;
                }
                catch (Exception) { }
            }
        }
        /// <summary>
        /// Restores input, thumbnail and output paths plus the failure reason from attributes, and
        /// the settings from a ConvertSettings child. A missing child makes the result false and
        /// leaves the current settings in place.
        /// </summary>
        public override bool Load(XmlElement node)
        {
            bool ok = base.Load(node);
            // Inputs are stored as one ';'-separated string, so "a.avi;b.avi" becomes two entries.
            this.m_inputFiles = node.GetAttribute("Inputs").Split(';');
            this.m_thumbFile = node.GetAttribute("ThumbPath");
            this.m_outputFile = node.GetAttribute("Output");
            // Enum.Parse throws ArgumentException unless the attribute holds a valid
            // ConversionTaskErrorReason name or value.
            this.m_failedReason = (ConversionTaskErrorReason)Enum.Parse(
                typeof(ConversionTaskErrorReason), node.GetAttribute("ErrorReason"));
            // convert settings
            XmlElement convertSettingsElement = FindChildNode(node, "ConvertSettings");
            if (convertSettingsElement != null)
            {
                this.m_convertSettings = new ConvertSettings(convertSettingsElement);
            }
            else
            {
                ok = false;
            }
            return ok;
        }
        /// <summary>
        /// Scans the direct children with a case-sensitive name match. With duplicates, the last
        /// match wins, and null is returned when nothing matches.
        /// </summary>
        private XmlElement FindChildNode(XmlElement xmlElement, string childName)
        {
            Console.WriteLine("Node is : ", childName, xmlElement.ToString());
            XmlElement childElement = null;
            // The foreach casts every child to XmlElement, so a text or comment child here would
            // raise InvalidCastException.
            foreach (XmlElement element in xmlElement)
            {
                if (element.Name.Equals(childName))
                {
                    childElement = element;
                }
            }
            return childElement;
        }
        public override bool Save(XmlElement node)
        {
            return false;
        }
        #endregion

        #region IConversionTask Members
        public override void Start(TaskExecuteMode execMode, object args)
        {
            base.Start(execMode, args);
        }
        /// <summary>
        /// Runs before work starts: it makes sure the output folder exists, then picks a file name
        /// not already taken on disk.
        /// </summary>
        protected override void Initialize(object args)
        {
            base.Initialize(args);
            // create folder
            DirectoryInfo di = new DirectoryInfo(Path.GetDirectoryName(this.m_outputFile));
            if (!di.Exists) di.Create();
            // increase filename
            int nCount = 1;
            string tstName = this.m_outputFile;
            string folder = Path.GetDirectoryName(this.m_outputFile);
            string name = Path.GetFileNameWithoutExtension(this.m_outputFile);
            string ext = this.ConvertSettings.EncodeParams.FormatExt;
            if (false == string.IsNullOrEmpty(ext))
            {
                // A single "." is kept as is. A longer extension loses only its first dot.
                if (ext.Length > 1)
                {
                    if (ext[0] == '.')
                    {
                        ext = ext.Remove(0, 1);
                    }
                }
            }
            // Adds a counter until the name is free. If "clip.mp4" and "clip[1].mp4" exist, the
            // result is "clip[2].mp4".
            while (File.Exists(tstName))
            {
                tstName = Path.Combine(folder, string.Format("{0}[{1}].{2}", name, nCount, ext));
                ++nCount;
            }
            this.m_outputFile = tstName;
            // Name tracks the final file name, so any counter suffix shows in the task name.
            this.Name = Path.GetFileName(this.m_outputFile);
        }
        /// <summary>
        /// Rejects settings the converter cannot run: a container code is required, plus at least
        /// one encoder, and each enabled stream needs all of its rates set. For example, audio-only
        /// needs SampleRate, AudioBitrate and Channel nonzero.
        /// </summary>
        private bool IsValidWorkParams(IEncodeParams encodeParams)
        {
            if (encodeParams.FileFourCC == 0) return false;
            if (encodeParams.VideoEncoder == 0 && encodeParams.AudioEncoder == 0) return false;
            if (encodeParams.VideoEncoder != 0)
            {
                if (encodeParams.FrameRate == 0 || encodeParams.VideoBitrate == 0) return false;
            }
            if (encodeParams.AudioEncoder != 0)
            {
                if (encodeParams.SampleRate == 0 || encodeParams.AudioBitrate == 0 || encodeParams.Channel == 0) return false;
            }
            return true;
        }

        /// <summary>
        /// Takes the size from the first source's video info only. It returns Size.Empty when there
        /// is no converter, no source, or no video info.
        /// </summary>
        private Size GetMediaSize(IRemoteMediaConverter converter)
        {
            if (null != converter)
            {
                if (converter.Sources.Count > 0)
                {
                    IConvertSource source = converter.Sources[0];
                    IMediaVideoInfo videoInfo = source.VideoInfo;
                    if (null != videoInfo)
                    {
                        return new Size(videoInfo.Width, videoInfo.Height);
                    }
                }
            }
            return Size.Empty;
        }

        /// <summary>
        /// Copies the task settings into the converter's parameters. Two-pass encoding is always
        /// off.
        /// </summary>
        private void SetEncodeParams(IMediaEncodeParams mediaParams, IEncodeParams encodeParams)
        {
            mediaParams.FileFourCC = encodeParams.FileFourCC;
            mediaParams.UseTwoPass = false;
            // The assignment both sets DisableVideo and tests it, so video parameters are written
            // only when a video encoder is chosen.
            if ((mediaParams.DisableVideo = (encodeParams.VideoEncoder == 0)) == false)
            {
                IVideoEncodeParams videoParams = mediaParams.VideoEncodeParams;
                videoParams.FourCC = encodeParams.VideoEncoder;
                videoParams.FrameRate = encodeParams.FrameRate;
                // MakeFourCC packs these four characters into the compression code.
                videoParams.Compression = ConversionTaskItem.MakeFourCC('Y', 'V', '1', '2');
                videoParams.BitsDepth = 12;
                videoParams.Bitrate = encodeParams.VideoBitrate;
                // Original resolution is read from m_conversion's first source, so this depends on
                // InitializeConvert having added the sources first.
                if (encodeParams.KeepOriginalResolution)
                {
                    Size videoSize = GetMediaSize(m_conversion);
                    videoParams.Width = videoSize.Width;
                    videoParams.Height = videoSize.Height;
                }
                else
                {
                    videoParams.Width = encodeParams.VideoWidth;
                    videoParams.Height = encodeParams.VideoHeight;
                }
                // The numeric settings are cast directly to the converter's enums, so their values
                // must match those enum members.
                videoParams.InterpolationMode = (VideoInterpolationMode)encodeParams.Interpolation;
                videoParams.ZoomMode = (VideoZoomMode)encodeParams.ResizeStyle;
                videoParams.Norm = (TVNorm)encodeParams.TVNorm;
                videoParams.MpegFormat = (MPEGFormat)encodeParams.MPEGFormat;
                videoParams.UseVBR = encodeParams.VideoVBR;
                // The VBR ceiling is twice the target, so a VideoBitrate of 1000 gives a
                // MaxBitrate of 2000. Audio below uses the same rule.
                videoParams.MaxBitrate = encodeParams.VideoBitrate * 2;
                videoParams.Aspect = AspectRatio.Unknown;
                videoParams.FieldEnc = false;
            }
            if ((mediaParams.DisableAudio = (encodeParams.AudioEncoder == 0)) == false)
            {
                IAudioEncodeParams audioParams = mediaParams.AudioEncodeParams;
                audioParams.FourCC = encodeParams.AudioEncoder;
                audioParams.SampleRate = encodeParams.SampleRate;
                audioParams.Bitrate = encodeParams.AudioBitrate;
                audioParams.Channels = encodeParams.Channel;
                audioParams.UseVBR = encodeParams.AudioVBR;
                audioParams.MaxBitrate = encodeParams.AudioBitrate * 2;
                audioParams.BitsPerSample = 16;
            }
        }
        /// <summary>
        /// Creates the converter, attaches the progress agent, and lines the sources up back to
        /// back on one timeline before applying encode parameters.
        /// </summary>
        private void InitializeConvert()
        {
            m_conversion = new RemoteMediaConverter();
            m_conversion.Progress = new ConvertProgressAgent(this);
            m_conversion.OutputFile = m_outputFile;
            double pos = 0.0;
            if (null != this.m_inputFiles)
            {
                foreach (string files in this.m_inputFiles)
                {
                    // Each file starts where the previous one ended: lengths 60 and 30 give start
                    // positions 0 and 60, and a media source would start at 90.
                    IConvertSource item = m_conversion.Sources.Add(files, DEC_MODEL.DECM_FILT, pos);
                    pos += item.TimeLength;
                }
            }
            if (null != m_inputMedia)
            {
                IConvertSource item = m_conversion.Sources.Add(Path.GetFileName(m_inputMedia.Path), DEC_MODEL.DECM_LT, pos);
                pos += item.TimeLength;
            }
            IMediaEncodeParams encodeParams = m_conversion.EncodeParams;
            SetEncodeParams(encodeParams, m_convertSettings.EncodeParams);
        }
        /// <summary>
        /// Returns true while a process with the looked-up name exists. RunConversion uses this to
        /// tell a slow conversion from a dead one.
        /// </summary>
        private bool WorkingIsProcessDaemon()
        {
            bool stop = false;
            try
            {
                Process[] processes = Process.GetProcessesByName("ZalrelinConvert");
                if (processes.Length > 0)
                {
                    // A running ZalrelinConvert process means the conversion is still alive. A
                    // COMException counts as none running.
                    stop = true;
                }
            }
            catch (System.Runtime.InteropServices.COMException){}
            return stop;
        }
        /// <summary>
        /// Fails the task with NoEnoughSpace when the output drive's free space is below the
        /// converter's estimate or below 1 MiB (1048576 bytes). Every exception, such as from
        /// DriveInfo, is ignored.
        /// </summary>
        private void OnAfterCheckConversionProgress()
        {
            if (null != m_conversion)
            {
                try
                {
                    DriveInfo driveInfo = new DriveInfo(Path.GetPathRoot(this.m_outputFile));
                    if (driveInfo.AvailableFreeSpace < m_conversion.EncodeParams.EstimateDiskSpace)
                    {
                        this.m_failedReason = ConversionTaskErrorReason.NoEnoughSpace;
                        Failed();
                    }
                    else if (driveInfo.AvailableFreeSpace < (1024 * 1024))
                    {
                        this.m_failedReason = ConversionTaskErrorReason.NoEnoughSpace;
                        Failed();
                    }
                }
                catch (Exception) { }
            }
        }
        /// <summary>
        /// Starts the converter and blocks this worker until the event is set by the agent, by
        /// Cancel or Stop, or by the fallback below. It returns whether the task is still Running
        /// afterwards.
        /// </summary>
        private bool RunConversion()
        {
            // The event is created before Start so that callbacks arriving right away have
            // something to set.
            m_waitContext = new AutoResetEvent(false);
            int nRet = m_conversion.Start();
            // A nonzero start code fails the task at once, without waiting.
            if (nRet != 0)
            {
                Failed();
            }
            else
            {
                bool ok;
                do
                {
                    // Waits in 10 s slices for the converter to signal completion. A timeout alone
                    // is not a failure while a ZalrelinConvert process is still running.
                    ok = m_waitContext.WaitOne(10000, false);
                    if (false == ok)
                    {
                        if (false == WorkingIsProcessDaemon())
                        {
                            // With no ZalrelinConvert process left, the task allows 2 more seconds for
                            // a late signal before failing. Forcing ok to true ends the loop.
                            ok = m_waitContext.WaitOne(2000, false);
                            if (false == ok)
                            {
                                Failed();
                                // Sets the event so the state matches a normal wake before the
                                // handle is closed below.
                                m_waitContext.Set();
                                ok = true;
                            }
                        }
                    }
                }
                while (false == ok);
            }
            // Closing and nulling the event makes later Set calls from the agent, Cancel or Stop
            // skip it.
            if (null != m_waitContext)
            {
                m_waitContext.Close();
                m_waitContext = null;
            }
            // On cancel or stop, the converter is stopped and detached but kept in m_conversion.
            // Otherwise it is disposed through DisposeConversion.
            if (this.IsCancelled || this.IsStopped)
            {
                m_conversion.Progress = null;
                m_conversion.Stop();
            }
            else
            {
                DisposeConversion();
                if (this.IsFailed)
                {
                    // try to check is the disk has enough free space
                    OnAfterCheckConversionProgress();
                }
            }
            return this.State == TaskState.Running;
        }
        /// <summary>
        /// Drives the steps in order while updating TaskStep, so StateText and CanPause follow the
        /// progress. Its return value says whether to go on to AddToItunes.
        /// </summary>
        private bool HandleWork()
        {
            bool ok = false;
            m_conversionOk = false;
            this.TaskStep = ConversionTaskStep.CheckParams;
            if (this.IsValidWorkParams(this.m_convertSettings.EncodeParams))
            {
                try
                {
                    this.TaskStep = ConversionTaskStep.InitConverter;
                    // Any converter left from an earlier run is stopped before a new one is built.
                    this.DisposeConversion();
                    this.InitializeConvert();
                    this.TaskStep = ConversionTaskStep.Conversion;
                    // Checks disk space once before starting, so a full drive fails fast with
                    // NoEnoughSpace.
                    OnAfterCheckConversionProgress();
                    ok = this.RunConversion();
                    m_conversionOk = ok;
                    // A failed or cancelled run deletes the partial output. Errors from the delete
                    // are ignored.
                    if (!ok || this.IsCancelled)
                    {
                        try
                        {
                            File.Delete(this.m_outputFile);
                        }
                        catch { /* ignore */ }
                    }
                }
                catch (Exception)
                {
                    Failed();
                }
            }
            else
            {
                Failed();
            }
            return ok;
        }
        private void HandleAddToITunes()
        {
            if (this.m_convertSettings.AddToITunes)
            {
                if (!string.IsNullOrEmpty(m_outputFile))
                {
                }
            }
        }
        /// <summary>
        /// The timer starts here, so CalcRemainingTime counts preparation time too. Resuming at any
        /// step before AddToItunes redoes the whole conversion.
        /// </summary>
        protected override void OnWork(object args)
        {
            this.m_calcRemainingStartTime = DateTime.Now;
            switch (TaskStep)
            {
                case ConversionTaskStep.None:
                case ConversionTaskStep.CheckParams:
                case ConversionTaskStep.InitConverter:
                case ConversionTaskStep.Conversion:
                    if (HandleWork())
                    {
                        // After a successful conversion, control jumps straight into the
                        // AddToItunes case in the same call.
                        goto case ConversionTaskStep.AddToItunes;
                    }
                    break;
                case ConversionTaskStep.AddToItunes:
                    if (State == TaskState.Running)
                    {
                        HandleAddToITunes();
                    }
                    break;
            }
        }
        /// <summary>
        /// Extrapolates linearly from the rate so far. For example, 40 % after 20 s is 2 % per
        /// second, leaving 60 / 2 = 30 s. It returns TimeSpan.MaxValue outside the Conversion step
        /// or before any progress.
        /// </summary>
        public TimeSpan CalcRemainingTime()
        {
            if (TaskStep == ConversionTaskStep.Conversion)
            {
                if (ProgressPercentage > 0)
                {
                    if (m_calcRemainingStartTime != DateTime.MinValue && m_calcRemainingStartTime != default(DateTime))
                    {
                        DateTime timeEnd = DateTime.Now;
                        TimeSpan timeSpan = timeEnd.Subtract(m_calcRemainingStartTime);
                        double estimate = timeSpan.TotalSeconds;
                        return TimeSpan.FromSeconds((100 - ProgressPercentage) / ((ProgressPercentage / estimate)));
                    }
                }
            }
            return TimeSpan.MaxValue;
        }
        /// <summary>
        /// Setting Cancel here is what makes the agent return code 1 to the converter once the task
        /// has failed or stopped.
        /// </summary>
        protected override void OnProgressChanged(CancelableTaskProgressChangedEventArgs e)
        {
            base.OnProgressChanged(e);
            if (this.IsFailed || this.IsStopped)
            {
                e.Cancel = true;
            }
        }
        /// <summary>
        /// Post-processing runs only for a Finished task. Deleting originals is skipped for merged
        /// output.
        /// </summary>
        protected override void OnCompleted(TaskCompletedEventArgs e)
        {
            base.OnCompleted(e);
            if (e.CompletedState == TaskState.Finished)
            {
                if (!m_convertSettings.Merge)
                {
                    if (m_convertSettings.DeleteOriginalFile)
                    {
                        Thread.Sleep(1000);
                        foreach (string fileName in m_inputFiles)
                        {
                            // Each input gets up to 3 delete attempts with 2 s between failures,
                            // so a locked file costs about 6 s before it is left in place.
                            int nDelCount = 3;
                            do
                            {
                                try
                                {
                                    File.Delete(fileName);
                                    break;
                                }
                                catch (System.Exception)
                                {
                                    --nDelCount;
                                    Thread.Sleep(2000);
                                    if (nDelCount <= 0)
                                    {
                                        break;
                                    }
                                }
                            } while (true);
                        }
                    }
                }
                if (m_convertSettings.OpenFolderOnComplete)
                {
                    // Opens the output folder in the macOS workspace through MonoMac.
                    MonoMac.AppKit.NSWorkspace.SharedWorkspace.OpenUrl (MonoMac.Foundation.NSUrl.FromFilename (m_convertSettings.OutputLocation));
                }
            }
        }
        /// <summary>
        /// Wakes RunConversion whenever an event exists. When none exists, the call does nothing.
        /// </summary>
        private void OnConversionMixNotify(bool mix)
        {
            if (null != m_waitContext)
            {
                m_waitContext.Set();
            }
        }
        public IMarshalBitmapData GetPreviewImage(Size imageSize)
        {
            return null;
        }
        /// <summary>
        /// The converter is paused only while Running. Base.Pause runs in every case.
        /// </summary>
        public override void Pause()
        {
            if (this.State == TaskState.Running)
            {
                if (null != m_conversion)
                {
                    m_conversion.Pause();
                }
            }
            base.Pause();
        }
        /// <summary>
        /// The converter resumes only if base.Resume actually moved the task to Running, so a
        /// refused resume leaves it paused.
        /// </summary>
        public override void Resume()
        {
            TaskState oldState = this.State;
            base.Resume();
            if (this.State != oldState)
            {
                if (this.State == TaskState.Running && null != m_conversion)
                {
                    m_conversion.Resume();
                }
            }
        }
        public override void RestartResume()
        {
            base.RestartResume();
        }
        private void SignalWaitContext()
        {
            if (null != m_waitContext)
            {
                m_waitContext.Set();
            }
        }
        /// <summary>
        /// Setting the event wakes a blocked RunConversion so it can see IsCancelled and stop the
        /// converter. Stop below does the same.
        /// </summary>
        public override void Cancel()
        {
            base.Cancel();
            SignalWaitContext();
        }
        public override void Stop()
        {
            base.Stop();
            SignalWaitContext();
        }
        #endregion
        #region ConvertProgressAgent Class
        /// <summary>
        /// Adapter the converter calls back into. It turns encoding steps into task progress,
        /// failure and cancellation, and wakes the owner's wait.
        /// </summary>
        public class ConvertProgressAgent : IMediaConvertProgress
        {
            public ConvertProgressAgent(ConversionTaskItem owner)
            {
                m_owner = owner;
            }

            /// <summary>
            /// Returning 1 passes a Cancel set by the owner's progress handling back to the
            /// converter. Otherwise it returns 0.
            /// </summary>
            int IMediaConvertProgress.OnProgress(MediaEncodingStep step, int done, int total)
            {
                int code = 0;
                switch (step)
                {
                    case MediaEncodingStep.Started:
                    case MediaEncodingStep.Proceeding:
                        // Integer percent: done 37 of total 200 gives 3700 / 200 = 18.
                        CancelableTaskProgressChangedEventArgs ce = new CancelableTaskProgressChangedEventArgs((int)(done * 100 / total), null);
                        m_owner.OnProgressChanged(ce);
                        if (ce.Cancel) code = 1;
                        // The engine reports a finished file as Encoding at 100 %: that ends the wait.
                        else if (done >= total) m_owner.OnConversionMixNotify(true);
                        break;
                    case MediaEncodingStep.Failed:
                        m_owner.Failed();
                        m_owner.OnConversionMixNotify(false);
                        break;
                    case MediaEncodingStep.Stoped:
                    case MediaEncodingStep.Stopped:
                        // A stop reported by the converter is recorded as a requested
                        // cancellation, and the wait is then released.
                        m_owner.RequestedState = TaskState.Cancelled;
                        m_owner.OnConversionMixNotify(false);
                        break;
                    case MediaEncodingStep.Forced:
                        m_owner.OnConversionMixNotify(true);
                        break;
                }
                return code;
            }
            private ConversionTaskItem m_owner;
        }
        #endregion
        #region Private Members
        /// <summary>
        /// Category name passed to the base class by the non-XML constructors.
        /// </summary>
        private const string Clt = "Conversion";
        /// <summary>
        /// Null for tasks built from an IMedia. m_inputMedia is null for tasks built from paths.
        /// </summary>
        private string[] m_inputFiles;
        private string m_thumbFile;
        private IMedia m_inputMedia;
        private ConvertSettings m_convertSettings;
        private System.IO.Stream m_inputStream;
        private string m_outputFile;
        /// <summary>
        /// Live converter between InitializeConvert and DisposeConversion. Pause, Resume and the
        /// progress checks act on it only when set.
        /// </summary>
        private IRemoteMediaConverter m_conversion;
        /// <summary>
        /// Exists only while RunConversion waits. The agent, Cancel and Stop set it to end that
        /// wait.
        /// </summary>
        private AutoResetEvent m_waitContext;
        private DateTime m_calcRemainingStartTime;   
        private bool m_conversionOk;
        private ConversionTaskErrorReason m_failedReason;
        private static Bitmap m_copyrightWatermark;
        /// <summary>
        /// Packs four characters little-endian, first character in the low byte: 'A','B','C','D'
        /// gives 0x44434241.
        /// </summary>
        public static UInt32 MakeFourCC(char ch0, char ch1, char ch2, char ch3)
        {
            UInt32 fourcc = ((UInt32)ch0 | ((UInt32)ch1 << 8) | ((UInt32)ch2 << 16) | ((UInt32)ch3 << 24));
            return fourcc;
        }
        #endregion
    }
    #endregion
}
