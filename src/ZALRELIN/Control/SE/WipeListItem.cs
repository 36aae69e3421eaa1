/*
 * Categories a wipe can target, from notes and apps to filling blank data.
 */
using System.Resources;

namespace ZALRELIN.Control.SE
{
    public enum WipeListItem
    {
        WipeNote,
        WipeApp,
        WipeMedia,
        WipePhoto,
        WipePersonalData,
        WipeDocument,
        WipeFillBlankData
    }
}
