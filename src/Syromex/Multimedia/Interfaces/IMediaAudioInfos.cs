/*
 * A program's audio streams, read through Count and the indexer.
 */
namespace Syromex.Multimedia.Interfaces
{
	public interface IMediaAudioInfos
	{
		int						Count			{ get; }
		IMediaAudioInfo			this[int index]	{ get; }
	}
}
