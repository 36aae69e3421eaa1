using System;
using ZALRELIN.Device.Android.Protocols.Packets;

namespace ZALRELIN.Device.Android.Protocols
{
    /// <summary>
    /// Static helpers that build one protocol query each and hand it to the command session; none
    /// of them wait for the reply, the result comes back through the handler.
    /// </summary>
    internal static class FileOperator
    {
        /// <summary>
        /// Creates the file.
        /// </summary>
        /// <param name="filePath">The file path.</param>
        /// <param name="isdir">if set to <c>true</c> [isdir].</param>
        public static IIQAsyncResult RequestCreateFile(Session cmdSession, string filePath, bool isdir, IQResponseEventHandler handler)
        {
            // Creation is a "set" request; isdir picks between an empty file and a directory on
            // the phone.
            return cmdSession.SendIQPacket(IQPacketType.set, new CreateFileQuery(filePath, isdir), handler, null);
        }
        /// <summary>
        /// Prepares to send.
        /// </summary>
        /// <param name="filePath">The file path.</param>
        /// <param name="length">The length.</param>
        /// <param name="port">The port.</param>
        /// <param name="handler">The handler.</param>
        public static IIQAsyncResult RequestSendFile(Session cmdSession, string filePath,long length, int port, IQResponseEventHandler handler)
        {
            // Announces an upload of length bytes; the data itself travels over the given port, so
            // that port should already be bound.
            return cmdSession.SendIQPacket(IQPacketType.set, new SendFileQuery(filePath,length,port),handler,null);
        }

        public static IIQAsyncResult CancelSendFile(Session cmdSession, string filePath, IQResponseEventHandler handler)
        {
            // The length sent with a cancel is always zero here, so the phone is not told how much
            // was already written.
            return cmdSession.SendIQPacket(IQPacketType.set, new CancelSendQuery(filePath, 0), handler, null);
        }
        public static IIQAsyncResult RequestReceiveFile(Session cmdSession, string filePath, int port, IQResponseEventHandler handler)
        {
            // Download uses a "get" request, unlike upload which uses "set"; the phone pushes the
            // file to the given port.
            return cmdSession.SendIQPacket(IQPacketType.get, new ReceiveFileQuery(filePath, port), handler, null);
        }
        public static IIQAsyncResult CancelReceiveFile(Session cmdSession, string filePath, IQResponseEventHandler handler)
        {
            // Cancels a download; CancelReceiveQuery marks the transfer direction as read so the
            // phone stops the right stream.
            return cmdSession.SendIQPacket(IQPacketType.set, new CancelReceiveQuery(filePath),handler,null);
        }
        /// <summary>
        /// Binds the file port.
        /// </summary>
        /// <param name="cmdSession">The CMD session.</param>
        /// <param name="port">The port.</param>
        /// <param name="newStreamMode">if set to <c>true</c> [new stream mode].</param>
        /// <param name="handler">The handler.</param>
        public static IIQAsyncResult BindFilePort(Session cmdSession, int port, bool newStreamMode, IQResponseEventHandler handler)
        {
            // When newStreamMode is true the query goes out under the "filestream" namespace
            // instead of "file".
            return cmdSession.SendIQPacket(IQPacketType.set, new BindPortQuery(port, newStreamMode), handler, null);
        }
        public static IIQAsyncResult MMSBindFilePort(Session cmdSession, int port, bool newStreamMode, IQResponseEventHandler handler)
        {
            // Same as BindFilePort but with the bindmms action, so the bound port serves MMS media
            // rather than plain files.
            return cmdSession.SendIQPacket(IQPacketType.set, new BindPortQuery(port,FileAction.bindmms, newStreamMode), handler, null);
        }
        public static IIQAsyncResult UnBindFilePort(Session cmdSession, int port, bool newStreamMode, IQResponseEventHandler handler)
        {
            // Releases a port bound earlier; newStreamMode should match the value used when it was
            // bound, since it selects the namespace.
            return cmdSession.SendIQPacket(IQPacketType.set, new BindPortQuery(port,FileAction.unbind,newStreamMode) ,handler , null);
        }

        /// <summary>
        /// Deleted file.
        /// </summary>
        /// <param name="cmdSession">The CMD session.</param>
        /// <param name="path">The path.</param>
        /// <param name="handler">The handler.</param>
        public static IIQAsyncResult DeleteFile(Session cmdSession, string path, IQResponseEventHandler handler)
        {
           // Deletes with the del action on a plain FileQuery; path is the only argument sent.
           return cmdSession.SendIQPacket(IQPacketType.set, new FileQuery(FileAction.del, path), handler, null);
        }

        public static IIQAsyncResult RenameFile(Session cmdSession, string path, string newname, IQResponseEventHandler handler)
        {
            return cmdSession.SendIQPacket(IQPacketType.set, new RenameFileQuery(path, newname),handler , null);
        }
        /// <summary>
        /// Gets the file info.
        /// </summary>
        /// <param name="cmdSession">The CMD session.</param>
        /// <param name="path">The path.</param>
        /// <param name="handler">The handler.</param>
        public static IIQAsyncResult GetFileInfo(Session cmdSession, string path, IQResponseEventHandler handler)
        {
            // Asks for properties with the prop action; the reply is read as FilePropResponse.
            return cmdSession.SendIQPacket(IQPacketType.get, new FileQuery(FileAction.prop, path),handler, null);
        }

        public static IIQAsyncResult GetFileMd5(Session cmdSession, string path, IQResponseEventHandler handler)
        {
            // The checksum is computed on the phone and returned as text in FileMd5Response.
            return cmdSession.SendIQPacket(IQPacketType.get, new QueryFileMd5Query(path), handler, null);
        }

        /// <summary>
        /// Creates the directory asyn.
        /// </summary>
        /// <param name="cmdSession">The CMD session.</param>
        /// <param name="path">The path.</param>
        /// <param name="handler">The handler.</param>
        /// <param name="complted">The complted.</param>
        /// <param name="userState">User state.</param>
        public static IIQAsyncResult CreateDirectory(Session cmdSession, string path, IQResponseEventHandler handler, SyncCompletedHandler complted, object userState)
        {
            // Unlike the other helpers, this one passes a completion callback and user state, so
            // it can run inside a synchronisation sequence.
            return cmdSession.SendIQPacket(IQPacketType.set, new CreateFileQuery(path, true), handler, complted, userState);
        }

        public static IIQAsyncResult GetFiles(Session cmdSession,int pageSize, string path, FileSearchOption option, bool hasChild, IQResponseEventHandler handler, SyncPageReadHandler pageCompleted, SyncCompletedHandler completed, object userState)
        {
            // Directory listing is paged: pageSize goes into the query and pageCompleted fires
            // once per page before completed.
            return cmdSession.SendIQPacket(new IQPacket(IQPacketType.get ,new FileQuery(FileAction.dir, pageSize, path, hasChild,option)), handler, pageCompleted, completed, userState);
        }
        /// <summary>
        /// Requests the receive file thumbnail.
        /// </summary>
        /// <param name="cmdSession">The CMD session.</param>
        /// <param name="filePath">The file path.</param>
        /// <param name="thumbType">Type of the thumb.</param>
        /// <param name="width">The width.</param>
        /// <param name="height">The height.</param>
        /// <param name="port">The port.</param>
        /// <param name="completed">The completed.</param>
        /// <param name="userState">User state.</param>
        public static IIQAsyncResult RequestReceiveFileThumbnail(Session cmdSession,int  mediaId, string filePath, ThumbnailType thumbType, int width, int height, int port,IQResponseEventHandler completed, object userState)
        {
            // The thumbnail image is streamed back over port at the requested width and height;
            // completed here is the response handler.
            return cmdSession.SendIQPacket(IQPacketType.get, new MediaThumbnailQuery(mediaId,filePath, port, thumbType, width, height), completed, userState);
        }
        public static IIQAsyncResult RequestSearch(Session cmdSession,int pageSize, string path, string key, IQResponseEventHandler handle, SyncPageReadHandler pageCompleted, SyncCompletedHandler completed, object userState)
        {
            // Search is paged like GetFiles; key is sent as searchvalue and matched under path.
            return cmdSession.SendIQPacket(new IQPacket(IQPacketType.get,new FileSearchQuery(FileAction.search, pageSize, path, key)), handle, pageCompleted, completed, userState);
        }

        public static IIQAsyncResult UpdateDirectoryUserID(Session cmdSession, int uid, string path, IQResponseEventHandler handler)
        {
            // Sends the updateid action with the new user id for the given directory.
            return cmdSession.SendIQPacket(IQPacketType.set, new UpdateUIdQurey(uid, path),handler,null);
        }
    }

}
