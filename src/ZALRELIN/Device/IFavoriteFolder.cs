/*
 * Declares a syncable favorite folder with a default folder id, a subclass, a settable cover media
 * id and its favorite items.
 */
namespace ZALRELIN.Device
{
	/// <summary>
	/// Description of IFavoriteFolder.
	/// </summary>
	public interface IFavoriteFolder: IBaseFolder, IObjectIdKeyDataItem, IMobileItemSync
	{
		object DefaultFolderId { get;}
		
		FavoriteSubClass SubClass { get;}

		object CoverMediaId { get; set;}

		IFavoriteItems Items { get;}

	}
}
