namespace Syromex.Multimedia.Interfaces
{
	/// <summary>
	/// The engine's media info for one file; MediaFileInfo wraps it.
	/// </summary>
	public interface IMediaInfo
	{
		double					Length			{ get; }
		IMediaProgramInfos		Programs		{ get; }
	}
}
