using System;
using System.Drawing;
using System.Globalization;
using System.Reflection;
using System.Xml;
using ZALRELIN.Device;

namespace ZALRELIN.Conversion
{
    /// <summary>
    /// Encoder settings for media converted for a device: video as H.264/AAC in MP4 at the
    /// device's screen size (the source's size when the screen size is not known), audio as MP3.
    /// Codecs and containers are four-character codes, first character in the lowest byte.
    /// </summary>
    public class EPEncodeParams : IEncodeParams
    {
        public string FormatExt { get; set; }
        public uint FileFourCC { get; set; }
        public uint VideoEncoder { get; set; }
        public int VideoWidth { get; set; }
        public int VideoHeight { get; set; }
        public double FrameRate { get; set; }
        public int VideoBitrate { get; set; }
        public EPVideoResizeStyle ResizeStyle { get; set; }
        public EPVideoInterpolationStyle Interpolation { get; set; }
        public EPTVNorm TVNorm { get; set; }
        public EPMPEGFormat MPEGFormat { get; set; }
        public bool VideoVBR { get; set; }
        public bool KeepOriginalResolution { get; set; }
        public uint AudioEncoder { get; set; }
        public int AudioBitrate { get; set; }
        public int SampleRate { get; set; }
        public int Channel { get; set; }
        public bool AudioVBR { get; set; }

        /// <summary>
        /// The settings for media of the given type on a device with the given screen; the
        /// platform does not change them.
        /// </summary>
        public static IEncodeParams Build(Size screenSize, MediaType mediaType, MobilePlatformID platform)
        {
            EPEncodeParams p = new EPEncodeParams();
            p.AudioBitrate = 128;
            p.SampleRate = 44100;
            p.Channel = 2;
            if (mediaType == MediaType.Audio)
            {
                p.FormatExt = "mp3";
                p.FileFourCC = p.AudioEncoder = FourCC("mp3 ");
                return p;
            }
            p.FormatExt = "mp4";
            p.FileFourCC = FourCC("mp4 ");
            p.VideoEncoder = FourCC("avc1");
            p.AudioEncoder = FourCC("mp4a");
            p.FrameRate = 30;
            p.VideoBitrate = 1500;
            p.ResizeStyle = EPVideoResizeStyle.KeepScale;
            p.KeepOriginalResolution = screenSize.IsEmpty;
            p.VideoWidth = Math.Max(screenSize.Width, screenSize.Height);
            p.VideoHeight = Math.Min(screenSize.Width, screenSize.Height);
            return p;
        }

        /// <summary>
        /// The settings for audio, which need no screen size.
        /// </summary>
        public static IEncodeParams BuildAudioEncodeParams(MobilePlatformID platform)
        {
            return Build(Size.Empty, MediaType.Audio, platform);
        }

        private static uint FourCC(string code)
        {
            return code[0] | (uint)code[1] << 8 | (uint)code[2] << 16 | (uint)code[3] << 24;
        }

        public object Clone()
        {
            return MemberwiseClone();
        }

        /// <summary>
        /// One child element a setting, named as the property, holding its invariant text.
        /// </summary>
        public void SaveToXml(XmlElement node)
        {
            foreach (PropertyInfo property in typeof(IEncodeParams).GetProperties())
            {
                XmlElement child = node.OwnerDocument.CreateElement(property.Name);
                child.InnerText = Convert.ToString(property.GetValue(this, null), CultureInfo.InvariantCulture);
                node.AppendChild(child);
            }
        }
    }
}
