/*
 * Declares the XML payloads for media records: image, video and audio queries each pair a
 * MediaAction with one node under an element named for the media kind, and ImageResponse carries
 * the returned images as repeated image elements. ImageNode describes one picture, with
 * default-valued fields that drop out of the serialized XML.
 */
namespace ZALRELIN.Device.Android.Protocols.Packets
{
    public class ImageQuery : IQQuery
    {
        public MediaAction action;
        [System.Xml.Serialization.XmlElement("image")]
        public ImageNode item;
        public ImageQuery(MediaAction action, ImageNode item)
            : base("image")
        {
            this.action = action;
            this.item = item;
        }
    }
    public class VideoQuery : IQQuery
    {
        public MediaAction action;
        [System.Xml.Serialization.XmlElement("video")]
        public VideoNode item;
        public VideoQuery(MediaAction action, VideoNode item)
            : base("video")
        {
            this.action = action;
            this.item = item;
        }
    }
    public class AudioQuery : IQQuery
    {
        public MediaAction action;
        /// <summary>
        /// Holds a single AudioNode, written as one audio element.
        /// </summary>
        [System.Xml.Serialization.XmlElement("audio")]
        public AudioNode items;
        public AudioQuery(MediaAction action, AudioNode items)
            : base("audio")
        {
            this.action = action;
            this.items = items;
        }
    }
    public class ImageResponse : IQResponse
    {
        [System.Xml.Serialization.XmlElement("image")]
        public ImageNode[] items;
    }
    [System.Xml.Serialization.XmlRootAttribute("image")]
    public class ImageNode
    {
        [System.Xml.Serialization.XmlAttribute("id")]
        public int id;
        public string path;
        public string name;
        [System.ComponentModel.DefaultValueAttribute(0)]
        public long size;
        /// <summary>
        /// The default is -1, not 0: a filesize of -1 is omitted under XmlSerializer rules, while 0
        /// is written.
        /// </summary>
        [System.ComponentModel.DefaultValueAttribute(-1)]
        public long filesize;
        public MediaFolderNode folder;
        public ImageOrientation orientation;

        /// <summary>
        /// Kept local only; XmlIgnore keeps it out of the XML in both directions.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public StoreMedium storeMedia;
        [System.Xml.Serialization.XmlElementAttribute("addtime")]
        [System.ComponentModel.DefaultValueAttribute(0)]
        public long addtime;
        [System.ComponentModel.DefaultValueAttribute(0)]
        public long lastmodified;
        public string mimetype;
    }
}
