/*
 * Static entry points for the media features of a device session. Each method wraps one request
 * packet and hands it to Session.SendIQPacket, returning the async handle that call gives back.
 * Image, audio and video listings are get queries that carry a page size and take page and
 * completion handlers. Playlists take only a completion handler, while scanning and saving use the
 * single-callback overload. The thumbnail request is passed straight to FileOperator.
 */
using ZALRELIN.Device.Android.Protocols.Packets;
using System.Diagnostics.CodeAnalysis;
using ZALRELIN.Device.Android;

namespace ZALRELIN.Device.Android.Protocols
{
  internal static class MediaOperator
  {
    #region 媒体扫描器

    /// <summary>
    /// The path is carried inside the mediascanner element of MediaScanerQuery and sent as a get
    /// request with the single-callback overload.
    /// </summary>
    public static IAsyncTask MediaScanner(Session session, string path,
      IQResponseEventHandler callback, object userState)
    {
      return session.SendIQPacket(IQPacketType.get, new MediaScanerQuery(path),
        callback, userState);
    }

    #endregion

    #region 图片

    /// <summary>
    /// The three Load methods differ only in the namespace string given to IQQuery: image, audio or
    /// video. pageSize goes with it, and the packet-based overload used here also takes
    /// pageCompleted besides completed.
    /// </summary>
    public static IAsyncTask LoadImages(Session session, int pageSize,
      IQResponseEventHandler callback, SyncPageReadHandler pageCompleted,
      SyncCompletedHandler completed, object userState)
    {
      return session.SendIQPacket(new IQPacket(IQPacketType.get,
        new IQQuery("image", pageSize)),
        callback, pageCompleted, completed, userState);
    }

    /// <summary>
    /// The caller builds the query, so its namespace and payload decide what is saved; this method
    /// only picks set as the packet type.
    /// </summary>
    public static IAsyncTask SaveMedias(Session session, IQQuery query,
      IQResponseEventHandler callback, object userState)
    {
      return session.SendIQPacket(IQPacketType.set, query, callback, userState);
    }

    #endregion

    #region 音频

    public static IAsyncTask LoadMusics(Session session, int pageSize,
     IQResponseEventHandler callback, SyncPageReadHandler pageCompleted,
     SyncCompletedHandler completed, object userState)
    {
      return session.SendIQPacket(new IQPacket(IQPacketType.get,
        new IQQuery("audio", pageSize)),
        callback, pageCompleted, completed, userState);
    }

    #endregion

    #region 视频

    public static IAsyncTask LoadMovies(Session session, int pageSize,
      IQResponseEventHandler callback, SyncPageReadHandler pageCompleted,
      SyncCompletedHandler completed, object userState)
    {
      return session.SendIQPacket(new IQPacket(IQPacketType.get,
        new IQQuery("video", pageSize)),
        callback, pageCompleted, completed, userState);
    }

    #endregion

    #region 播放清单

    /// <summary>
    /// Unlike the media lists, no page size and no page handler are passed, so results come through
    /// callback and completed only.
    /// </summary>
    public static IAsyncTask LoadPlaylists(Session session,
      IQResponseEventHandler callback, SyncCompletedHandler completed,
      object userState)
    {
      return session.SendIQPacket(IQPacketType.get,
        new IQQuery("playlist"),
        callback, completed, userState);
    }

    #endregion

    #region 媒体缓存
    /// <summary>
    /// Returns IIQAsyncResult rather than IAsyncTask because it forwards every argument unchanged
    /// to FileOperator.
    /// </summary>
    public static IIQAsyncResult RequestReceiveFileThumbnail(Session cmdSession,
      int mediaId, string filePath, ThumbnailType thumbType, int width, int height,
      int port, IQResponseEventHandler handler, object userState)
    {
      return FileOperator.RequestReceiveFileThumbnail(cmdSession, mediaId, filePath,
        thumbType, width, height, port, handler, userState);
    }
    #endregion
  }

}
