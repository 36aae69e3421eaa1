namespace ZALRELIN.Device
{
	/// <summary>
	/// Description of IFavoriteManager.
	/// </summary>
	public interface IFavoriteManager
	{
		/// <summary>
		/// Root collection of all favourite folders.
		/// </summary>
		IFavoriteFolders FavoriteFolders { get; }
	}
}
