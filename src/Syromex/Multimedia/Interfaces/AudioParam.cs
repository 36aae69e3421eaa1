/*
 * Audio encode settings, held in the Audio field of EncodeParam.
 */
namespace Syromex.Multimedia.Interfaces
{
	public struct AudioParam
	{
		public uint	FourCC;
		public int	SampleRate;
		public int	Channels;
		public int	Bitrate;
		public bool	IsVBR;
		public int	MaxBitrate;
		public int	BitsPerSample;
	}
}
