/*
 * XML-serializable packet types for media traffic. Queries derive from IQQuery and pass their
 * namespace to its constructor; responses derive from IQResponse and are read by field name. A
 * field maps to an element of the same name unless XmlElement, XmlAttribute or XmlText says
 * otherwise. Category and folder nodes carry an id attribute with the name as element text, and
 * audio, video and scanner results share them.
 */
using System.Xml.Serialization;
using System.Diagnostics.CodeAnalysis;
using System.ComponentModel;

namespace ZALRELIN.Device.Android.Protocols.Packets
{
  #region 媒体扫描器
  //查询
  public class MediaScanerQuery : IQQuery
  {
    /// <summary>
    /// A struct, so the mediascanner field exists without allocation and the constructor can set
    /// path directly.
    /// </summary>
    [SuppressMessage("Microsoft.Performance", "CA1812")]
    public struct Mediascanner
    {
      public string path;
    }

    public Mediascanner mediascanner;
    /// <summary>
    /// The namespace is fixed to mediascanner; path is written as a child element of the
    /// mediascanner element.
    /// </summary>
    public MediaScanerQuery(string path)
      : base("mediascanner")
    {
      mediascanner.path = path;
    }
  }

  //查询结果
  public class MediaScanResponse : IQResponse
  {
    /// <summary>
    /// One scanned item. album, artist and genre are reference-typed nodes and stay null when the
    /// reply has no such element.
    /// </summary>
    [SuppressMessage("Microsoft.Performance", "CA1812")]
    public class MediaNode
    {
      public int id;
      public string name;
      public string path;
      public string mediatype;
      [DefaultValue(0)]
      public long size; 
      /// <summary>
      /// DefaultValue only affects writing: XmlSerializer omits a field equal to it. Reading leaves
      /// a missing field at its CLR default, so a missing filesize reads as 0, not -1.
      /// </summary>
      [DefaultValue(-1)]
      public long filesize;
      [XmlElement("addtime")]
      public long addtime;
      public long lastmodified;
      public double duration;
      public string resolution;
      public int year;
      public MediaCategoryNode album;
      public MediaCategoryNode artist;
      public MediaCategoryNode genre;
    }

    public MediaNode mediascanner;
  }
  #endregion

  /// <summary>
  /// For example, &lt;album id="3"&gt;Pop&lt;/album&gt; reads as id 3 and name Pop.
  /// </summary>
  public class MediaCategoryNode
  {
    [XmlAttribute("id")]
    public int id;
    [XmlText]
    public string name;
  }

  public class MediaFolderNode
  {
    [XmlAttribute("id")]
    public int id;
    [XmlText]
    public string name;
  }

  #region 音频

  //响应  
  [SuppressMessage("Microsoft.Performance", "CA1812")]
  public class AudioResponse : IQResponse
  {
    /// <summary>
    /// Each repeated audio element becomes one array entry, with no wrapping element around them.
    /// </summary>
    [XmlElement("audio")]
    public AudioNode[] items;
  }
  /// <summary>
  /// XmlRoot only matters when an AudioNode is serialized on its own; inside AudioResponse the
  /// element name comes from the items field.
  /// </summary>
  [XmlRoot("audio")]
  public class AudioNode
  {
    [XmlAttribute("id")]
    public int id;
    public string name;
    public string path;
    [DefaultValue(0)]
    public long size;
    [DefaultValue(-1)]
    public long filesize;
    [DefaultValue(0.0)]
    public double duration;
    [XmlElement("addtime"), DefaultValue(0)]
    public long addtime;
    [DefaultValue(0)]
    public long lastmodified;
    public MediaCategoryNode album;
    public MediaCategoryNode artist;
    public MediaCategoryNode genre;
    [DefaultValue(0)]
    public int year;
    public string mimetype;
  }
  #endregion

  #region 视频

  //响应
  [XmlRoot("video")]
  [SuppressMessage("Microsoft.Performance", "CA1812")]
  public class VideoResponse : IQResponse
  {
    [XmlElement("video")]
    public VideoNode[] items;
  }
  public class VideoNode
  {
    [XmlAttribute("id")]
    public int id;
    public string name;
    public string path;
    [DefaultValue(0.0)]
    public double duration;
    [XmlElement("addtime"), DefaultValue(0)]
    public long addtime;
    [DefaultValue(0)]
    public long lastmodified;
    /// <summary>
    /// The folder comes back as id attribute plus name text, the same shape as the category nodes.
    /// </summary>
    public MediaFolderNode folder;
    public string resolution;
    [DefaultValue(0)]
    public long size;
    [DefaultValue(-1)]
    public long filesize;
    public string mimetype;
  }


  #endregion

  #region 播放清单

  //播放清单请求
  [SuppressMessage("Microsoft.Performance", "CA1812")]
  public class PlaylistQuery : IQQuery
  {
    /// <summary>
    /// XmlSerializer writes fields in declaration order, so action is written before the playlist
    /// element.
    /// </summary>
    public MediaAction action;
    [XmlElement("playlist")]
    public PlaylistResponse.PlaylistNode item;
    public PlaylistQuery(MediaAction action, PlaylistResponse.PlaylistNode item)
      : base("playlist")
    {
      this.action = action;
      this.item = item;
    }
  }

  //播放清单响应
  [SuppressMessage("Microsoft.Performance", "CA1812")]
  public class PlaylistResponse : IQResponse
  {
    [XmlElement("playlist")]
    public PlaylistNode[] items;

    /// <summary>
    /// id and oldid are attributes. members is a wrapped array: one members element holding an item
    /// element per entry.
    /// </summary>
    public class PlaylistNode
    {
      [XmlAttribute]
      public int id;
      [XmlAttribute, DefaultValue(0)]
      public int oldid;
      public string name;
      [XmlArrayItem(ElementName = "item")]
      public PlaylistItemNode[] members;
    }
  }

  /// <summary>
  /// order is an attribute and mediaid the element text, for example &lt;item
  /// order="2"&gt;15&lt;/item&gt; gives order 2 and mediaid 15.
  /// </summary>
  public class PlaylistItemNode : DataSubNode
  {
    [XmlAttribute]
    public int order;
    [XmlText]
    public int mediaid;
  }

  #endregion

  #region 媒体缓存
  //请求媒体
  [SuppressMessage("Microsoft.Performance", "CA1812")]
  public class MediaIQQuery : IQQuery
  {
    public MediaAction action;
    /// <summary>
    /// A general media query: the caller picks both the namespace and the action.
    /// </summary>
    public MediaIQQuery(string ns, MediaAction action)
      : base(ns)
    {
      this.action = action;
    }
  }
  #endregion
}
