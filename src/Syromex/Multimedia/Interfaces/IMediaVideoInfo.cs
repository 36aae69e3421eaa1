/*
 * Exposes an identifier plus a width and height for one video entry.
 */
namespace Syromex.Multimedia.Interfaces
{
	public interface IMediaVideoInfo
	{
		int						Id				{ get; }
		int						Width			{ get; }
		int						Height			{ get; }
	}
}
