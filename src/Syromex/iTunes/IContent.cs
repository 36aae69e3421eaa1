namespace Syromex.iTunes
{
    /// <summary>
    /// DataObject children must implement by IContent interface.
    /// </summary>
    public interface IContent
    {
        /// <summary>
        /// DataObject Unknown1
        /// </summary>
        int Unknown1
        {
            get;
            set;
        }

        int Unknown2
        {
            get;
            set;
        }

        int Unknown3
        {
            get;
            set;
        }
    }
}
