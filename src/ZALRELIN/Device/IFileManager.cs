/*
 * Declares file operations on the device by path. Reads, writes, moves, thumbnails and search each
 * return an IAsyncTask and take a SyncCompletedHandler and userState. Opening a stream, delete,
 * rename, size, directory create and delete, existence, file info, GetFileMd5 and listings return
 * their result directly. Path supplies the device's own separator and combine rule.
 */
namespace ZALRELIN.Device
{
	public interface IFileManager
	{
		IAsyncTask WriteFile(string deviceFile,
		                     System.IO.Stream sourceStream,
		                     SyncCompletedHandler completed, object userState);

		IAsyncTask ReadFile(string deviceFile,
		                    System.IO.Stream destStream,
		                    SyncCompletedHandler completed, object userState);

		/// <summary>
		/// Overload that reads to destPath rather than into a stream.
		/// </summary>
		IAsyncTask ReadFile(string deviceFile, string destPath, SyncCompletedHandler completed, object userState);

		System.IO.Stream Open(string deviceFile, FileStreamAccess mode, System.IO.FileOptions options);

		bool Delete(string path);

		bool Rename(string ExistingFileName, string newFileName);

		IAsyncTask MoveFile(string srcFileName, string destFileName, 
		                    bool copy, 
		                    SyncCompletedHandler completed,
		                    object userState);

		long FileSize(string path);

		bool CreateDirectory(string path);

		bool DeleteDirectory(string path, bool recursive);

		bool Exists(string path);

		IDeviceFileInfo GetFileInfo(string path);

		string GetFileMd5(string path);

		IDeviceFileInfo[] GetFiles(string path);

		IDeviceFileInfo[] GetDirectories(string path);

		IDeviceFileInfo[] GetFileAndDirectories(string path);

		bool IsDirectory(string path);

		IDevicePath Path { get; }

		IAsyncTask GetThumbnail(System.IO.Stream stream, string path, System.Drawing.Size resolution, SyncCompletedHandler completed, object userState);

		/// <summary>
		/// Search also takes a SyncPageReadHandler alongside the final callback.
		/// </summary>
		IAsyncTask Search(string path, string key, SyncCompletedHandler callback, SyncPageReadHandler pageCompleted, object userState);
	}
}
