/*
 * Defines the numeric codes for source types, string-field kinds, playlist, media and album kinds,
 * track properties and text encodings. Each member has an explicit value, so member order carries
 * no meaning and only the numbers matter.
 */
namespace Syromex.iTunes
{
    /// <summary>
    /// Values are sparse, and a number with no member here still casts to SourceType and prints as
    /// plain digits.
    /// </summary>
    public enum SourceType
    {
        Podcast=0x07,
        Movie = 0x1C,
        TVShow = 0x1D,
        Book = 0x1E,
        App = 0x1F,
        Tones = 0x20,
        Genre = 0x21,
        iTunesU=0x22,
        Radio = 0x2A,
        ShareLib = 0x34,
    }

    public enum HohmKind
    {
        Unknown01    = 0x01,
        MediaTitle   = 0x02,
        Album        = 0x03,
        Artist       = 0x04,
        Genre        = 0x05,
        Kind         = 0x06,
        Comments     = 0x08,
        Category     = 0x09,
        Location     = 0x0B,
        Composer     = 0x0C,
        Path         = 0x0D,
        Grouping     = 0x0E,
        Description  = 0x12,
        DownloadURL  = 0x13,
        iTunesSummary = 0x16,
        iTunesPodcastKeywords = 0x17,
        Series        = 0x18,
        Episode       = 0x19,
        Unknown1a    = 0x1a,
        AlbumArtist = 0x1B,
        ContentRating = 0x1C,
        AssetInfo = 0x1D,
        SortName      = 0x1E,
        SortAlbum     = 0x1F,
        SortArtist    = 0x20,
        SortAlbumArtist = 0x21,
        Unknown24     = 0x24,
        Unknown2b     = 0x2b,
        Copyright     = 0x2E,
        VersionName   = 0x2D,
        PackageName   = 0x2F,
        SortComposer  = 0x22,
        SortSeries    = 0x23,
        FeedURL       = 0x25,
        Unknown30     = 0x30,
        Unknown32     = 0x32,
        Unknown33     = 0x33,
        Flavor        = 0x34,
        CloudArtworkToken = 0x36,
        ReDownloadParams = 0x38,
        Acount = 0x3C,

        /// <summary>
        /// Numbering jumps here, so the playlist, playlist-item and album or artist codes sit in
        /// ranges separate from the track fields above.
        /// </summary>
        PlaylistTitle = 0x64,
        SmartCriteria = 0x65,
        SmartInfo = 0x66,
        Subscription = 0x67,
        Unknown69 = 0x69,
        PodcastUnknown1 = 0x6C,

        PlaylistItemTitle = 0xC8,

        AlbumFeedURL  = 0x131,
        ArtisName       = 0x190,

        AlbumName     = 0x12c,
        AlbumNodeArtist    = 0x12d,

        AlbumNodeArtist2 = 0x12E,

        AppTitle            = 0x132,

        Unknown1F7 = 0x1F7,

        Unknown1FF = 0x1FF,

        Unknown202 = 0x202,
    }

    public enum PlaylistKind
    {
        Master = 0,
        Category = 1,
        PredefinedSmart = 2,
        CustomizedSmart = 3,
        Common = 4,
    }

    /// <summary>
    /// Not marked [Flags], yet many values are unions of others: Podcast 0x0C is AudioPodcast 0x04
    /// | Audiobook 0x08, and each Ex member adds 0x2000 or 0x02 to the member with its base name. A
    /// bit test such as HasFlag(AudioPodcast) is therefore also true for Podcast and VideoPodcast.
    /// </summary>
    public enum MediaKind
    {

        /// <summary>
        /// Audio is 0, so an unassigned MediaKind reads as Audio.
        /// </summary>
        Audio = 0x00,
        Music = 0x01,
        Movie = 0x02,

        Podcast = 0x0C,
        AudioPodcast = 0x04,
        VideoPodcast = 0x06,

        Audiobook = 0x8,

        AudioiTunesU = 0x200000,
        AudioiTunesUEx = 0x202000,
        VideoiTunesU = 0x200002,
        VideoiTunesUEx = 0x202002,

        MusicVideo = 0x21,
        MusicVideoEx = 0x023,

        TVShow = 0x40,
        TVShowEx = 0x42,


        AudioRecoding = 0x100000,

        Unknown = 0x2004,
        VideoPodcastEx = 0x2006,
        Unknown1 = 0x202001,

        Epub = 0x400000,
        PDF = 0x800000,

        Ringtones = 0x4000,
    }



    /// <summary>
    /// Unknown is declared last but holds 0, the value of an unassigned AlbumKind.
    /// </summary>
    public enum AlbumKind
    {
        Normal      = 0x02,
        PodcastSubscription   = 0x03,
        iTunesUSubscription      = 0x06,

        Unknown    = 0x00
    }

    /// <summary>
    /// Numbered 0 to 35 independently of HohmKind. Matching names carry different numbers (Album is
    /// 1 here and 0x03 there), so converting between the two enums needs an explicit mapping, not a
    /// cast.
    /// </summary>
    public enum TrackPropertyKind
    {
        Name        = 0,
        Album       = 1,
        Artist      = 2,
        Genre       = 3,
        Kind        = 4,
        Comments    = 5,
        Category    = 6,
        Location    = 7,
        Composer    = 8,
        Path        = 9,
        Grouping    = 10,
        Description = 11,
        DownloadURL  = 12,
        iTunesSummary = 13,
        iTunesPodcastKeywords = 14,
        Show        = 15, 
        EpisodeId   = 16,
        AlbumArtist = 17,
        ContentRating = 18,
        AssetInfo = 19,
        SortName      = 20,
        SortAlbum     = 21,
        SortArtist    = 22,
        SortAlbumArtist = 23,
        Copyright     = 24,
        VersionName   = 25,
        PackageName   = 26,
        SortComposer  = 27,
        SortSeries    = 28,
        FeedURL     = 29,
        Flavor        = 30,
        CloudArtworkToken = 31,
        ReDownloadParams = 32,
        Acount = 33,

        AlbumFeedURL  = 34,
        PodcastUnknown1 = 35,
    }

    public enum PropertyEncoding
    {
        ASCII = 0,

        Unicode = 1,

        UTF8 = 2,

        UTF7 = 3,
    }    
}
