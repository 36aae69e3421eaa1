namespace Syromex.IOSDatabase.Photos
{
    /// <summary>
    /// Camera, Library and Stream take bit values 1, 2 and 4. None is 5. Sampledata holds all
    /// three: a reader of the whole library.
    /// </summary>
    public enum AlbumCategory
    {
        Camera = 1,
        Library = 2,
        Stream = 4,
        Sampledata = Camera | Library | Stream,

        None = 5,
        /// <summary>
        /// A shared photo stream album (the iCloud backup shows it apart); this reader gives none.
        /// </summary>
        PhotoShared = 8,
    }

    public enum AlbumKind
    {
        Real = 0,
        Virtual = 1,
    }

    public enum AssetType
    {
        MyStream = 2,
        Camera = 3,
        ShareStream = 4,
        /// <summary>
        /// PhotoLib is 0x100, far from the small values, so it never collides with them.
        /// </summary>
        PhotoLib = 0x100,
    }

    /// <summary>
    /// Values follow the EXIF Orientation tag, 1 to 8, with 0 for unknown.
    /// </summary>
    public enum EXIFOrientation
    {
        Unknown = 0,

        Top = 1,
        TopFlip = 2,

        Bottom = 3,
        BottomFlip = 4,

        LeftFlip = 5,
        Left = 6,

        RightFlip = 7,
        Right = 8,
    }

    public enum AttachmentDBItemType
    {
        Text = 0,
        GUID = 1,
        Pieces = 2,
    }
}
