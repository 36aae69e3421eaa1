using System.Runtime.InteropServices;

namespace Syromex.Multimedia.Interfaces
{
	/// <summary>
	/// The encode parameters in the layout the native engine reads (all 32-bit; bitrates in kbit/s,
	/// four-character codes packed with the first character in the lowest byte).
	/// </summary>
	[StructLayout( LayoutKind.Sequential )]
	public class StructMediaEncodeParam
	{
		public uint	FourCC;
		public uint	audioFourCC;
		public int	nSampleRate;
		public int	nChannels;
		public int	nBitsPerSample;
		public int	autoBitrate;
		public int	bFieldEnc;
		public int	bIsVBR;
		public uint	dFrameRate;
		public int	nBitrate;
		public int	nWidth;
		public int	nHeight;
		public int	nMaxBitrate;
		public uint	nResizeStyle;
		public uint	nInterpolation;
		public uint	dwCompression;
		public int	nBitsDepth;
		public uint	dwFormat;
		public uint	dwNorm;
		public uint	dwAspect;
		public uint	videoFourCC;
	}
}
