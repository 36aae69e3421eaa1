namespace Syromex.Multimedia.Interfaces
{
	/// <summary>
	/// Media info of a source file: its length in seconds and its programs.
	/// </summary>
	public interface IMediaFileInfo
	{
		double					Length			{ get; }
		IMediaProgramInfos		Programs		{ get; }
	}
}
