namespace Syromex.Multimedia.Interfaces
{
	/// <summary>
	/// A decoder's stream of one media type (a COM object of the engine, released by its holder).
	/// </summary>
	public interface IMediaStream
	{
	}
}
