/*
 * Managed video encoding settings whose fields match the video fields of StructMediaEncodeParam,
 * where the enums and bools become 32-bit integers and FrameRate is an unsigned integer.
 */
namespace Syromex.Multimedia.Interfaces
{
	public struct VideoParam
	{
		public uint						FourCC;
		public int						Width;
		public int						Height;
		public double					FrameRate;
		public int						Bitrate;
		public bool						IsVBR;
		public int						MaxBitrate;
		public VideoZoomMode			ResizeStyle;
		public VideoInterpolationMode	Interpolation;
		public uint						Compression;
		public int						BitsDepth;
		public MPEGFormat				Format;
		public TVNorm					Norm;
		public AspectRatio				Aspect;
		public bool						FieldEnc;
	}
}
