namespace Syromex.Multimedia.Interfaces
{
	/// <summary>
	/// Everything one output file is encoded with: container, video, audio and tags.
	/// </summary>
	public struct EncodeParam
	{
		public uint			FourCC;
		public bool			VideoDisable;
		public bool			AudioDisable;
		public VideoParam	Video;
		public AudioParam	Audio;
		public MetaDataInfo	metaDataInfo;
	}
}
