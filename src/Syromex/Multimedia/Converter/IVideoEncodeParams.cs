/*
 * Video output settings such as FourCC, frame size, rate, bitrates and VBR, plus scaling,
 * interpolation, compression, bit depth, MPEG format, TV norm, aspect and field encoding.
 * RemoteMediaConverter.Start casts the enum values and FrameRate to uint, so a rate of 29.97
 * reaches the library as 29.
 */
using System;
using System.Drawing.Imaging;
using Syromex.Multimedia.Interfaces;


namespace Syromex.Multimedia.Converter
{
	public interface IVideoEncodeParams
	{
		uint						FourCC					{ get; set; }
		int							Width					{ get; set; }
		int							Height					{ get; set; }
		double						FrameRate				{ get; set; }
		int							Bitrate					{ get; set; }
		int							MaxBitrate				{ get; set; }
		bool						UseVBR					{ get; set; }

		VideoZoomMode				ZoomMode				{ get; set; }
		VideoInterpolationMode  	InterpolationMode		{ get; set; }
		uint						Compression				{ get; set; }
		int							BitsDepth				{ get; set; }
		MPEGFormat					MpegFormat				{ get; set; }
		TVNorm						Norm					{ get; set; }
		AspectRatio					Aspect					{ get; set; }
		bool						FieldEnc				{ get; set; }
	}
}
