/*
 * Declares loadable statistics with one IStatItem for each data category, from contacts and
 * messages to media, call logs and events.
 */
namespace ZALRELIN.Device
{
	public interface IDataStatistics: IMobileReadSync
	{
		IStatItem Contacts { get; }

		IStatItem Sms { get; }

		IStatItem AppInfo { get; }
		
		IStatItem Photos { get; }

		IStatItem Musics { get; }
		
		IStatItem Medias { get; }

		IStatItem Playlists { get; }

		IStatItem Movies {get;}

		IStatItem Calllog  {get;}

		IStatItem Events  {get;}

		IStatItem  MMS {get;}
	}
}
