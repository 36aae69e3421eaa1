/*
 * Audio output settings exposed to callers; RemoteMediaConverter.Start reads them and divides
 * Bitrate by 1000 before passing it on.
 */
using System;
using System.Drawing.Imaging;
using Syromex.Multimedia.Interfaces;

namespace Syromex.Multimedia.Converter
{
	public interface IAudioEncodeParams
	{
		uint					FourCC					{ get; set; }
		int						SampleRate				{ get; set; }
		int						Channels				{ get; set; }
		int						Bitrate					{ get; set; }
		bool					UseVBR					{ get; set; }
		int						MaxBitrate				{ get; set; }
		int						BitsPerSample			{ get; set; }
	}
}
