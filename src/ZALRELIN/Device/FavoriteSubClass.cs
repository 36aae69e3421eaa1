/*
 * Favorite kinds; None, Unknown, User and Regular share 0, and Default and Basic share 1.
 */
namespace ZALRELIN.Device
{
    public enum FavoriteSubClass
    {
        All = 2,
        None = 0, 
        Unknown = None,
        Default = 1,
        Basic = Default,
        Face = 3,
        Event = 4,
        Library = 5,
        User = 0,
        Regular = User,
        LatestImported = 6,
        LatestTaken = 7,
        Smart = 9,
        LatestViewed = 8,
    }
}
