/*
 * Represents one input file for conversion: it keeps the file name, decode model, start time and
 * decode selections, and resolves media, video and audio stream info from them on demand.
 * LoadMediaInfo is the shared entry point: the info properties, TimeLength and Init all call it,
 * so reading any of them can start a scan. Stream selections in videoDecodeParams and
 * audioDecodeParams must be set before the first successful scan, because the results are cached
 * after that.
 */
#define TRACE

using System;
using System.Diagnostics;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using Syromex.Multimedia.Interfaces;

namespace Syromex.Multimedia.Converter
{
	public class ConvertSource : DisposableObject,IConvertSource
	{
		long				streamStartPosition;
		DEC_MODEL			decodeModal;
		double				timeLength;
		IMediaFileInfo		mediaInfo;
		IMediaVideoInfo		videoInfo;
		IMediaAudioInfo		audioInfo;
		IMediaStream		videoStream;
		IMediaStream		audioStream;

		/// <summary>
		/// The owning converter, whose encode settings Init reads.
		/// </summary>
		RemoteMediaConverter converter;

		VideoDecodeParams	videoDecodeParams	= new VideoDecodeParams();
		AudioDecodeParams	audioDecodeParams	= new AudioDecodeParams();

		public ConvertSource( RemoteMediaConverter converter, string fileName, DEC_MODEL decodeModel, double timeStart )
		{
			this.converter			= converter;
			FileName		= fileName;
			decodeModal		= decodeModel;
			TimeStart		= timeStart;
		}

		public string FileName	{ get; private set; }

		public DEC_MODEL DecodeModel
		{
			get	{ return decodeModal; }
			// The setter acts only on a real change, so assigning the same model keeps the current
			// decoder.
			set	{ if( value != decodeModal ) { decodeModal = value; DisposeDecoder(); } }
		}

		public double TimeStart { get; set; }

		public double TimeLength
		{
			// Reading loads media info first, so a value set earlier is replaced by the file's
			// length once streams are first resolved.
			get	{ bool ok = LoadMediaInfo(); return timeLength; }
			set	{ timeLength = value; }
		}

		public IVideoDecodeParams VideoDecodeParams	{ get { return videoDecodeParams; } }

		public IAudioDecodeParams AudioDecodeParams	{ get { return audioDecodeParams; } }

		public IMediaStream VideoStream
		{
			// Reading triggers Init, which loads media info.
			get	{ Init(); return null; }
		}

		public IMediaStream AudioStream
		{
			get	{ Init(); return null; }
		}

		public IMediaFileInfo MediaInfo
		{
			get	{ bool ok = LoadMediaInfo(); return mediaInfo; }
		}

		public IMediaVideoInfo VideoInfo
		{
			get	{ LoadMediaInfo(); return videoInfo; }
		}

		public IMediaAudioInfo AudioInfo
		{
			get	{ bool ok = LoadMediaInfo(); return audioInfo; }
		}

		protected override void Dispose( bool disposing )
		{
			// Decoder resources are released before the base class finishes disposal.
			DisposeDecoder();
			base.Dispose( disposing );
		}

		IMediaInfo CreateMediaInfoIntf( DEC_MODEL decModel )
		{
			IMediaInfo mi = null;
			return mi;
		}

		/// <summary>
		/// Returns true only when file info exists and at least one of the video or audio stream
		/// infos was found.
		/// </summary>
		bool LoadMediaInfo()
		{
			if( mediaInfo == null )
			{
				IMediaInfo mif = CreateMediaInfoIntf( DecodeModel );
				if( mif != null )
					mediaInfo	= new MediaFileInfo( mif, FileName );
			}

			// The scan runs only while both stream infos are still null. Once either is found,
			// later calls reuse the cache, while a scan that finds nothing runs again on every
			// call.
			if( mediaInfo != null && videoInfo == null && audioInfo == null )
			{
				timeLength = mediaInfo.Length;
				IMediaProgramInfos pis = mediaInfo.Programs;
				// Every program is visited, and each inner break ends only its stream loop. So
				// with ProgramID 0, a match in a later program replaces one found in an earlier
				// program.
				for( int i=0; i<pis.Count; i++ )
				{
					IMediaProgramInfo pi = pis[i];
					int pid				= pi.ID;

					if( videoDecodeParams.ProgramID == 0 || videoDecodeParams.ProgramID == pid )
					{
						try
						{
							IMediaVideoInfos vsis = pi.VideoStreams;
							if( vsis != null )
							{
								for( int j=0; j<vsis.Count; j++ )
								{
									IMediaVideoInfo vsi = vsis[j];
									// StreamID 0 accepts any stream, so the first video stream of
									// a matching program is taken; otherwise only the stream whose
									// Id equals StreamID is taken.
									if( videoDecodeParams.StreamID == 0 || videoDecodeParams.StreamID == vsi.Id )
									{
										videoInfo = vsi;
										break;
									}
								}
							}
						}
						catch( Exception err )
						{
							// This call is compiled in because TRACE is defined at the top of the
							// file. A failure here skips video for this program, but audio
							// scanning still runs.
							Trace.WriteLine( "GetVideoStreamInfos Failed, " + err.ToString() );
						}
					}

					if( audioDecodeParams.ProgramID == 0 || audioDecodeParams.ProgramID == pid )
					{
						try
						{
							IMediaAudioInfos asis = pi.AudioStreams;
							if( asis != null )
							{
								for( int j=0; j<asis.Count; j++ )
								{
									IMediaAudioInfo asi = asis[j];
									if( audioDecodeParams.StreamID == 0 || audioDecodeParams.StreamID == asi.Id )
									{
										audioInfo = asi;
										break;
									}
								}
							}
						}
						catch( Exception err )
						{
							Trace.WriteLine( "GetAudioStreamInfos Failed, " + err.ToString() );
						}
					}
				}
			}

			return mediaInfo != null && (videoInfo != null || audioInfo != null);
		}

		void Init()
		{
			LoadMediaInfo();

			IMediaEncodeParams mparam = converter.EncodeParams;
		}

		void DisposeDecoder()
		{
		}

		/// <summary>
		/// Open runs Init. Any other flag releases the COM stream of the given media type, and once
		/// both streams are released the decoder is disposed. Every branch returns null.
		/// </summary>
		IMediaStream OnClipCallback(MediaType mediaType, SlideClipFlags flags)
		{
			switch( flags )
			{
			case SlideClipFlags.Open:
				Init();
				break;
			default:
				switch( mediaType )
				{
					case MediaType.Video:
						// FinalReleaseComObject drops all runtime-callable-wrapper references at
						// once, so the field is cleared right after to keep the released object
						// from being used again.
						if( videoStream != null ) Marshal.FinalReleaseComObject( videoStream );
						videoStream = null;
						break;
					case MediaType.Audio:
						if( audioStream != null ) Marshal.FinalReleaseComObject( audioStream );
						audioStream = null;
						break;
				}

				if( videoStream==null && audioStream==null )
					DisposeDecoder();
				break;
			}

			return null;
		}
	}
}
