/*
 * Lists the wipe categories, numbered explicitly from zero through six.
 */
namespace ZALRELIN.Control.SE
{
    public enum WipeListItem
    {
        WipeNote = 0,
        WipeApp = 1,
        WipeMedia = 2,
        WipePhoto = 3,
        WipePersonalData = 4,
        WipeDocument = 5,
        WipeFillBlankData = 6,
    }
}
