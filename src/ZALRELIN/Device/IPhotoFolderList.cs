/*
 * Declares photo folders, added by path and MediaFolderCategory and found by path, with a
 * CameraFolder property and removal by value or index.
 */
namespace ZALRELIN.Device
{
	/// <summary>
	/// Description of IPhotoFolderList.
	/// </summary>
	public interface IPhotoFolderList: System.Collections.ICollection
	{
		IPhotoFolder Add(string path,  MediaFolderCategory category);

		IPhotoFolder Find(string path);

		IPhotoFolder CameraFolder { get;}

		void Clear();
		
		bool Remove(IPhotoFolder value);
		
		void RemoveAt(int index);
		
		IPhotoFolder this[int index] { get; }
	}
}
