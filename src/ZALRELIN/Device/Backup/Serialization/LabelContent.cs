/*
 * Root object holding the array of contact property label records for serialization.
 */
namespace ZALRELIN.Device.Backup.Serialization
{
    internal class LabelContent
    {
        public ContactPropertyLabelRecord[] Labels;
    }
}
