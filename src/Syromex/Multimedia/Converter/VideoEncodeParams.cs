/*
 * Stores video encoding settings set by callers. AssignTo copies them into a VideoParam when
 * MediaEncodeParams.ToEncodeParam builds an EncodeParam, while RemoteMediaConverter.Start reads
 * the same properties directly to fill its native struct.
 */
using System;
using Syromex.Multimedia.Interfaces;

namespace Syromex.Multimedia.Converter
{
	public class VideoEncodeParams : IVideoEncodeParams
	{
		public VideoEncodeParams()
		{
		}

		public uint FourCC					{ get; set; }
		public int Width					{ get; set; }
		public int Height					{ get; set; }
		public double FrameRate				{ get; set; }
		public int Bitrate					{ get; set; }
		public int MaxBitrate				{ get; set; }
		public bool UseVBR					{ get; set; }
		public VideoZoomMode ZoomMode		{ get; set; }
		public VideoInterpolationMode InterpolationMode{ get; set; }
		public uint Compression				{ get; set; }
		public int BitsDepth				{ get; set; }
		public MPEGFormat MpegFormat		{ get; set; }
		public TVNorm Norm					{ get; set; }
		public AspectRatio Aspect			{ get; set; }
		public bool FieldEnc				{ get; set; }

		/// <summary>
		/// Writes through ref into the caller's VideoParam. The renamed fields are UseVBR to IsVBR,
		/// ZoomMode to ResizeStyle, InterpolationMode to Interpolation and MpegFormat to Format,
		/// and enum values pass through unchanged here, unlike the uint casts in Start.
		/// </summary>
		public void AssignTo( ref VideoParam param )
		{
			param.FourCC		= FourCC;
			param.Width			= Width;
			param.Height		= Height;
			param.FrameRate		= FrameRate;
			param.Bitrate		= Bitrate;
			param.IsVBR			= UseVBR;
			param.MaxBitrate	= MaxBitrate;
			param.ResizeStyle	= ZoomMode;
			param.Interpolation	= InterpolationMode;
			param.Compression	= Compression;
			param.BitsDepth		= BitsDepth;
			param.Format		= MpegFormat;
			param.Norm			= Norm;
			param.Aspect		= Aspect;
			param.FieldEnc		= FieldEnc;
		}

	}
}
