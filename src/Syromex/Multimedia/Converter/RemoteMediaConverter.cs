/*
 * Drives conversion through a native library. Callers set the output file, encode settings and
 * sources; Start then queues one conversion per source with WSMediaConverterLib, and Pause, Resume
 * and Stop forward to that library. Progress comes back through the ConvertNotification callback,
 * which maps the native step code to a MediaEncodingStep and forwards it to the caller's
 * IMediaConvertProgress. The nested ConvertProgress holds that sink and also offers an event
 * handler that throttles reports.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;

using Syromex.Multimedia.Interfaces;


namespace Syromex.Multimedia.Converter
{
	/// <summary>
	/// The start and length of a clip; new EncodeClipTime() leaves both at 0.
	/// </summary>
	public struct EncodeClipTime
	{
		public double Start;
		public double Length;

		public EncodeClipTime( double start, double length )
		{
			this.Start  = start;
			this.Length = length;
		}
	}

	public class RemoteMediaConverter : IRemoteMediaConverter, IMediaConvertControl
	{
		/// <summary>
		/// The COM E_FAIL HRESULT; unchecked lets the 0x80004005 literal, which is above
		/// int.MaxValue, be cast to a negative int.
		/// </summary>
		private const int E_FAIL		= unchecked((int)0x80004005);

		string					outputFile;
		MediaEncodeParams		mediaEncodeParams;
        EncodeClipTime          clipTime;
		SplitParams				splitParams;
		ConvertSourceList		sourceList;
		ConvertProgress			progress;
		bool					convertTaskFinish;
        /// <summary>
        /// Holding the delegate in a field keeps it reachable for as long as the converter is,
        /// which native code holding it as a function pointer needs; Start passes this same
        /// instance every time.
        /// </summary>
        ConvertNotificationCallback pcallBack;

        public RemoteMediaConverter()
		{
			// Each sub-object receives this converter so it can refer back to it; they are created
			// once and handed out by the properties below.
			mediaEncodeParams	= new MediaEncodeParams( this );
			clipTime            = new EncodeClipTime();
			splitParams			= new SplitParams( this );
			sourceList			= new ConvertSourceList( this );
			progress			= new ConvertProgress();
			convertTaskFinish	= false;
            pcallBack = new ConvertNotificationCallback(ConvertNotification);
		}

		public string						OutputFile					{ get { return outputFile; }
																		  set { outputFile = value; } }

		public IMediaEncodeParams			EncodeParams				{ get { return mediaEncodeParams; } }

        public EncodeClipTime               ClipTime                    { get { return clipTime; }
                                                                          set { this.clipTime = value; } }

        public ISplitParams					SplitParams					{ get { return splitParams; } }

		public IConvertSourceList			Sources						{ get { return sourceList; } }

		/// <summary>
		/// The sink lives inside ConvertProgress, so ConvertNotification and
		/// ConvertProgress.OnProgress both see the same client object.
		/// </summary>
		public IMediaConvertProgress		Progress					{ get { return progress.progress; }
																		  set { progress.progress = value; } }

		/// <summary>
		/// Built fresh from the video encode Width and Height on every read.
		/// </summary>
		public Size							OutputVideoSize				{ get { return new Size( mediaEncodeParams.VideoEncodeParams.Width, mediaEncodeParams.VideoEncodeParams.Height ); } }

		/// <summary>
		/// Order matters: the native conversion is stopped, the method waits one second, and only
		/// then are sources disposed. Once progress is null the Progress property throws, so a late
		/// callback ends in ConvertNotification's catch block and is only logged.
		/// </summary>
		protected void Dispose( bool disposing )
		{
            Console.WriteLine("===================dispose==========");
            int returnVal = Stop();

			Thread.Sleep( 1000 );

			DisposeConverter();

			progress	= null;

			// Each source still in the list is disposed, which releases its decoder.
			foreach( ConvertSource s in sourceList ) s.Dispose();
		}

		void DisposeConverter()
		{
		}


		/*
		 * copy required information from copyEncodeParam to param
		 */
		public int setStructMediaEncodeParam(StructMediaEncodeParam param, MediaEncodeParams copyEncodeParam) { 
			// Fills param the way Start does, except that video bitrate is not divided by 1000 and
			// autoBitrate is left unset; it returns 0 every time.
			param.FourCC                = copyEncodeParam.FileFourCC;
			param.audioFourCC			= copyEncodeParam.AudioEncodeParams.FourCC;
			param.nSampleRate			= copyEncodeParam.AudioEncodeParams.SampleRate;
			param.nChannels				= copyEncodeParam.AudioEncodeParams.Channels;
			param.nBitsPerSample		= copyEncodeParam.AudioEncodeParams.BitsPerSample;
			param.bFieldEnc				= copyEncodeParam.VideoEncodeParams.FieldEnc ? 1 : 0;
			param.bIsVBR				= copyEncodeParam.VideoEncodeParams.UseVBR ?  1 : 0;
			param.dFrameRate			= (uint)copyEncodeParam.VideoEncodeParams.FrameRate;
			param.nBitrate				= copyEncodeParam.VideoEncodeParams.Bitrate;
			param.nWidth				= copyEncodeParam.VideoEncodeParams.Width;
			param.nHeight				= copyEncodeParam.VideoEncodeParams.Height;
			param.nMaxBitrate			= copyEncodeParam.VideoEncodeParams.MaxBitrate;
			param.nResizeStyle			= (uint)copyEncodeParam.VideoEncodeParams.ZoomMode;
			param.nInterpolation		= (uint)copyEncodeParam.VideoEncodeParams.InterpolationMode;
			param.dwCompression			= copyEncodeParam.VideoEncodeParams.Compression;
			param.nBitsDepth			= copyEncodeParam.VideoEncodeParams.BitsDepth;
			param.dwFormat				= (uint)copyEncodeParam.VideoEncodeParams.MpegFormat;
			param.dwNorm				= (uint)copyEncodeParam.VideoEncodeParams.Norm;
			param.dwAspect				= (uint)copyEncodeParam.VideoEncodeParams.Aspect;
			param.videoFourCC			= copyEncodeParam.VideoEncodeParams.FourCC;
			return 0;
		}
        /// <summary>
        ///  修改  bitrate 传给 swconvert的时候 使用KBps
        /// 设置了RemoteMediaConverter里的客户端传来的参数或值到swconvert库里的参数结构里。
        /// 然后通过传结构的值给dll，实现转换
        /// </summary>
		public int Start()
		{
			// Each source is queued on its own, with the same encode settings and the same
			// OutputFile; an empty list queues nothing.
			foreach( ConvertSource s in sourceList)
			{
				StructMediaEncodeParam updateEncodeparam = new StructMediaEncodeParam();
				updateEncodeparam.FourCC						= mediaEncodeParams.FileFourCC;
				updateEncodeparam.audioFourCC					= mediaEncodeParams.AudioEncodeParams.FourCC;
				updateEncodeparam.nSampleRate					= mediaEncodeParams.AudioEncodeParams.SampleRate;
				updateEncodeparam.nChannels						= mediaEncodeParams.AudioEncodeParams.Channels;
				updateEncodeparam.nBitsPerSample				= mediaEncodeParams.AudioEncodeParams.BitsPerSample;
                // Integer division by 1000, so 128000 becomes 128 and anything below 1000 becomes
                // 0; the audio bitrate goes into autoBitrate.
                updateEncodeparam.autoBitrate = mediaEncodeParams.AudioEncodeParams.Bitrate/1000;

                updateEncodeparam.bFieldEnc						= mediaEncodeParams.VideoEncodeParams.FieldEnc ? 1 : 0;
                updateEncodeparam.bIsVBR = mediaEncodeParams.VideoEncodeParams.UseVBR ? 1 : 0;
				// The cast truncates toward zero, so 29.97 becomes 29 and 23.976 becomes 23.
				updateEncodeparam.dFrameRate					= (uint)mediaEncodeParams.VideoEncodeParams.FrameRate;
                updateEncodeparam.nBitrate = mediaEncodeParams.VideoEncodeParams.Bitrate/1000;
				updateEncodeparam.nWidth						= mediaEncodeParams.VideoEncodeParams.Width;
				updateEncodeparam.nHeight						= mediaEncodeParams.VideoEncodeParams.Height;
				updateEncodeparam.nMaxBitrate					= mediaEncodeParams.VideoEncodeParams.MaxBitrate;
				// Enum casts pass each enum's underlying numeric value.
				updateEncodeparam.nResizeStyle					= (uint)mediaEncodeParams.VideoEncodeParams.ZoomMode;
				updateEncodeparam.nInterpolation				= (uint)mediaEncodeParams.VideoEncodeParams.InterpolationMode;
				updateEncodeparam.dwCompression					= mediaEncodeParams.VideoEncodeParams.Compression;
				updateEncodeparam.nBitsDepth					= mediaEncodeParams.VideoEncodeParams.BitsDepth;
				updateEncodeparam.dwFormat						= (uint)mediaEncodeParams.VideoEncodeParams.MpegFormat;
				updateEncodeparam.dwNorm						= (uint)mediaEncodeParams.VideoEncodeParams.Norm;
				updateEncodeparam.dwAspect						= (uint)mediaEncodeParams.VideoEncodeParams.Aspect;
				updateEncodeparam.videoFourCC					= mediaEncodeParams.VideoEncodeParams.FourCC;

                Console.WriteLine("SolroTor outputFile" + this.OutputFile);
                // ConvertNotification ignores the task index it receives, so reports from every
                // queued file reach Progress in the same way.
                WSMediaConverterLib.addConvertFile(pcallBack, s.FileName, updateEncodeparam, this.OutputFile);
			}
			// Returns 0 without looking at what addConvertFile did.
			return 0;
		}

		public int Pause()
		{
			// Pause, Resume and Stop each forward to the library and return 0 without checking an
			// outcome.
			WSMediaConverterLib.pause();
			return 0;
		}

		public int Resume()
		{
			WSMediaConverterLib.resume();
			return 0;
		}

		public int Stop()
		{
			WSMediaConverterLib.stop();
			return 0;
		}

        /// <summary>
        /// The native progress callback. lparam picks the step: 1 to 6 map to specific steps, 7
        /// reports Encoding at 100 whatever progressVal says, and any other value reports Encoding
        /// with progressVal as given.
        /// </summary>
        public void ConvertNotification(int index, int progressVal, int lparam)
        {
            Console.WriteLine("ConvertNotification begin");
            // For example, lparam 7 with progressVal 42 is forwarded as Encoding, 100, while
            // lparam 9 with progressVal 42 goes out as Encoding, 42.
            int percent = progressVal;
            MediaEncodingStep step = MediaEncodingStep.Encoding; 
             switch (lparam)
             {
                 case 1:
                     step = MediaEncodingStep.Decoding;
                     break;
                 case 2:
                     step = MediaEncodingStep.AddExternalSubtitle;
                     break;
                 case 3:
                     step = MediaEncodingStep.DetachInternalSubtitle;
                     break;
                 case 4:
                     step = MediaEncodingStep.RenderInternalSubtitle;
                     break;
                 case 5:
                     step = MediaEncodingStep.RenderExternalSubtitle;
                     break;
                 case 6:
                     step = MediaEncodingStep.RenderWaterMark;
                     break;
                 case 7:
                     step = MediaEncodingStep.Encoding;
                     percent = 100;
                     break;
                 default:
                     step = MediaEncodingStep.Encoding;
                     break;
            }

            // Exceptions from the client are caught and logged so they cannot unwind back into
            // native code. A client return value of 1 stops the conversion.
            try
            {
                if (this.Progress != null)
                {
                    // Progress is always reported out of a maximum of 100.
                    int res = this.Progress.OnProgress(step, percent, 100);
                    if (res == 1)
                        Stop();
                }
            }
            catch(Exception)
            {
                Console.WriteLine("ConvertNotification Exception");
            }
            Console.WriteLine("ConvertNotification end");
        }
		/// <summary>
		/// Holds the client progress sink and an event handler that filters and forwards
		/// MediaEncodeProgressEventArgs, turning a client return of 1 into e.Cancel.
		/// </summary>
		private class ConvertProgress
		{
			/// <summary>
			/// Shared with RemoteMediaConverter.Progress; it is set to null after a COMException so
			/// later events skip the client.
			/// </summary>
			public IMediaConvertProgress	progress;
			public bool						Completed;
			/// <summary>
			/// lastst and lastPercent remember the tick count and percent of the last Analyzing or
			/// DetachInternalSubtitle report, for throttling.
			/// </summary>
			int								lastst;
			int								lastPercent;

			public ConvertProgress()
			{
			}

			public void OnProgress( object sender, MediaEncodeProgressEventArgs e )
			{
				if( progress != null )
				{
					try
					{
						int res = 0;

						switch( e.Step )
						{
						// Encoding and render steps are forwarded on every event and set
						// Completed; steps not listed here, such as Decoding, are not forwarded.
						case MediaEncodingStep.Encoding:
						case MediaEncodingStep.RenderInternalSubtitle:
						case MediaEncodingStep.RenderExternalSubtitle:
						case MediaEncodingStep.RenderWaterMark:
							res = progress.OnProgress( e.Step, e.Percent, 100 );
							Completed = true;
							break;
						case MediaEncodingStep.DetachInternalSubtitle:
						case MediaEncodingStep.Analyzing:
							int st = Environment.TickCount;
							// Forwards only when the percent changed or more than 500 ms have
							// passed; for example, percent 40 repeated after 200 ms is dropped,
							// but after 600 ms it is sent.
							if( e.Percent != lastPercent || st-lastst > 500 )
							{
								res = progress.OnProgress( e.Step, e.Percent, 100 );
								lastPercent	= e.Percent;
								lastst = st;
							}
							break;
						}

						if( res == 1 )
							e.Cancel = true;
					}
					catch( COMException )
					{
						e.Cancel = true;
						Completed = true;
						progress = null;
					}
					finally
					{
					}
				}
			}
		}
	}
}
