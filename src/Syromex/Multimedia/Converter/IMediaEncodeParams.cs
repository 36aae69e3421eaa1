/*
 * Output settings for a conversion: the container FourCC, a two-pass flag, video and audio disable
 * flags, an estimated disk space, and sub-objects for video, audio and metadata settings.
 */
using System;
using System.Drawing.Imaging;
using Syromex.Multimedia.Interfaces;



namespace Syromex.Multimedia.Converter
{
	public interface IMediaEncodeParams
	{
		uint FileFourCC { get; set; }
		bool UseTwoPass { get; set; }
		long EstimateDiskSpace { get; }
		bool DisableVideo { get; set; }
		bool DisableAudio { get; set; }
		IVideoEncodeParams VideoEncodeParams { get; }
		IAudioEncodeParams AudioEncodeParams { get; }
		IMediaMetaInfo MetaInfo { get; }
	}

}
