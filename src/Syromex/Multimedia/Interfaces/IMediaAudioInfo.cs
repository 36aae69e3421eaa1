/*
 * One audio stream, as IMediaAudioInfos hands it out by index.
 */
namespace Syromex.Multimedia.Interfaces
{
	public interface IMediaAudioInfo
	{
		int						Id				{ get; }
	}
}
