using System.Xml;
using ZALRELIN.Device;

namespace ZALRELIN.Conversion
{
    /// <summary>
    /// The settings of one conversion task. A copy takes its own clone of the encoding.
    /// </summary>
    public class ConvertSettings : IConvertSettings
    {
        public ConvertSettings(IEncodeParams encodeParams)
        {
            EncodeParams = encodeParams;
        }

        public ConvertSettings(IConvertSettings settings)
            : this(settings.EncodeParams == null ? null : (IEncodeParams)settings.EncodeParams.Clone())
        {
            OutputLocation = settings.OutputLocation;
            Merge = settings.Merge;
            MergedFilename = settings.MergedFilename;
            AddToITunes = settings.AddToITunes;
            DeleteOriginalFile = settings.DeleteOriginalFile;
            OpenFolderOnComplete = settings.OpenFolderOnComplete;
        }

        /// <summary>
        /// The settings a saved task holds as attributes of its ConvertSettings element; its
        /// encoding is not among them.
        /// </summary>
        public ConvertSettings(XmlElement node)
        {
            OutputLocation = node.GetAttribute("OutputLocation");
            MergedFilename = node.GetAttribute("MergedFilename");
            Merge = node.GetAttribute("Merge") == "true";
            AddToITunes = node.GetAttribute("AddToITunes") == "true";
            DeleteOriginalFile = node.GetAttribute("DeleteOriginalFile") == "true";
            OpenFolderOnComplete = node.GetAttribute("OpenFolderOnComplete") == "true";
        }

        public IEncodeParams EncodeParams { get; private set; }
        public string OutputLocation { get; set; }
        public bool Merge { get; set; }
        public string MergedFilename { get; set; }
        public bool AddToITunes { get; set; }
        public bool DeleteOriginalFile { get; set; }
        public bool OpenFolderOnComplete { get; set; }
    }
}
