/*
 * Indexed read-only list of IMediaVideoInfo entries, Count giving its length.
 */
namespace Syromex.Multimedia.Interfaces
{
	public interface IMediaVideoInfos
	{
		int						Count			{ get; }
		IMediaVideoInfo			this[int index]	{ get; }
	}
}
