/*
 * Tells video from audio, Video being 0 and Audio 1.
 */
namespace Syromex.Multimedia.Interfaces
{
	public enum MediaType
	{
		Video	= 0,
		Audio	= 1,
	}
}
