namespace ZALRELIN.Device
{
	/// <summary>
	/// Description of IPhotoFolder.
	/// </summary>
	public interface IPhotoFolder: IMediaFolder
	{
		/// <summary>
		/// Photos held in this folder.
		/// </summary>
		IPhotoList Items { get; }
	}
}
