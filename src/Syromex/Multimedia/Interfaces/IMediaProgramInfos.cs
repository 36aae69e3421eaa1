/*
 * The programs of a media file, as returned by its Programs property.
 */
namespace Syromex.Multimedia.Interfaces
{
	public interface IMediaProgramInfos
	{
		int						Count			{ get; }
		IMediaProgramInfo		this[int index]	{ get; }
	}
}
