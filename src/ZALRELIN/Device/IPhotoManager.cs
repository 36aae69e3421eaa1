namespace ZALRELIN.Device
{
	/// <summary>
	/// Description of IPhotoManager.
	/// </summary>
	public interface IPhotoManager: IMobileListSync, IFavoriteManager, IMobilePrepareSaveSync, IMediaCapacitability
	{
		IPhotoFolderList Folders { get; }
		/// <summary>
		/// Total number of photos across all folders.
		/// </summary>
		int PhotoCount { get; }
	}
}
