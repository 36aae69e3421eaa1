using System.IO;


namespace Syromex.iTunes
{
    /// <summary>
    /// Parent and Child all DataObject MUST implement that interface.
    /// </summary>
    public interface IDot
    {
        /// <summary>
        /// Returns whether the record was parsed.
        /// </summary>
        bool Parse(BinaryReader reader);

        bool Write(BinaryWriter writer);

        long Offset
        {
            get;
        }

        string Signature
        {
            get;
        }

        /// <summary>
        /// Specific or calculate HeadLengt
        /// </summary>
        int HeaderLength
        {
            get;
        }

        /// <summary>
        /// Specific or calculate DataLength
        /// </summary>
        int DataLength
        {
            get;
        }
    }
}
