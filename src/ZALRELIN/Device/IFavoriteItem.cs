/*
 * Declares one favorite entry that links a folder id and a media id, with a settable order, media
 * and folder.
 */
namespace ZALRELIN.Device
{
	/// <summary>
	/// Description of IFavoriteItem.
	/// </summary>
	public interface IFavoriteItem: IObjectIdKeyDataItem, IDataItem, IMobileItemSync
	{
		object FolderId { get;}

		object MediaId { get;}

		int Order { get; set;}

		IMedia Media { get; set;}

		IMediaFolder Folder { get;set;}
	}
}
