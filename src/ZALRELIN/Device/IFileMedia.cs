/*
 * Declares a media item backed by a file, with name, path, extension, MIME type, storage medium
 * and attributes. Open returns a stream directly. Reads into a stream or destPath, writes from a
 * stream, and thumbnail get and set each return an IAsyncTask with a SyncCompletedHandler and
 * userState.
 */
using System.Drawing;
using System.IO;

namespace ZALRELIN.Device
{
	public interface IFileMedia: IBaseMedia, IMobileItemSync
	{
		string FileName { get;}

		string Path { get;}

		string Extension { get;}

		string MimeType { get; }

		StoreMedium StoreMedium { get; }

		MediaAttributes Attributes { get;}

		Stream Open(FileStreamAccess mode, FileOptions options); 

		IAsyncTask Read(System.IO.Stream destStream, SyncCompletedHandler completed, object userState);

		IAsyncTask Read(string destPath, SyncCompletedHandler completed, object userState);

		IAsyncTask Write(Stream stream, SyncCompletedHandler completed, object userState);

		IAsyncTask GetThumbnail(Stream destStream, Size resolution, 
		                        SyncCompletedHandler completed, object userState);

		IAsyncTask SetThumbnail(Stream sourceStream,
		                        SyncCompletedHandler completed, object userState);
	}
}
