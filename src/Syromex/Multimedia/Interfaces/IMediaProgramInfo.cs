namespace Syromex.Multimedia.Interfaces
{
	/// <summary>
	/// One program of a media file and its streams.
	/// </summary>
	public interface IMediaProgramInfo
	{
		int						ID				{ get; }
		IMediaVideoInfos		VideoStreams	{ get; }
		IMediaAudioInfos		AudioStreams	{ get; }
	}
}
