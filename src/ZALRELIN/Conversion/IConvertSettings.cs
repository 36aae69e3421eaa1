using ZALRELIN.Device;

namespace ZALRELIN.Conversion
{
    /// <summary>
    /// How a conversion task writes its output: the encoding, where, whether several inputs are
    /// merged into one file, and what happens when it is done.
    /// </summary>
    public interface IConvertSettings
    {
        IEncodeParams EncodeParams { get; }
        string OutputLocation { get; set; }
        bool Merge { get; set; }
        string MergedFilename { get; set; }
        bool AddToITunes { get; set; }
        bool DeleteOriginalFile { get; set; }
        bool OpenFolderOnComplete { get; set; }
    }
}
