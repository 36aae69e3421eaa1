/*
 * Describes an album with a read-only id, photo count, category and kind, and a settable Title.
 */
namespace Syromex.IOSDatabase.Photos
{
    public interface IAlbumInfo
    {
        #region Propertys

        int Id { get; }

        string Title { get; set; }

        int PhotoCount { get; }

        AlbumCategory Category { get; }

        AlbumKind Kind { get; }

        #endregion
    }
}
