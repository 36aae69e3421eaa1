using System;

namespace ZALRELIN.Device
{
	/// <summary>
	/// Declares a playlist keyed by object id, with kind, smart and shuffle flags, a parent id,
	/// play order, times, raw smart bytes and its items.
	/// </summary>
	public interface IPlaylist: IBaseFolder, IObjectIdKeyDataItem, IMobileItemSync
	{
		PlaylistKind Kind { get; }

		bool IsSmart { get;}

		bool IsFolder { get; }

		bool Shuffled { get;}

		bool ShuffleItems { get; }

		object ParentId { get; }

		int PlayOrder {get;}

		DateTime AddedTime { get; }

		DateTime ModifiedTime { get;}

		byte[] SmartCriteria { get; }

		byte[] SmartInfo { get;}

		IPlaylistItems Items { get; }
	}
}
