/*
 * Holds the column aliases and parameter names that the Photos SQL text and its result readers
 * must both spell the same way.
 */
namespace Syromex.IOSDatabase.Photos
{
    /// <summary>
    /// Column aliases and parameter names of Photo5Dao's SQL.
    /// </summary>
    public static class SqlField
    {
        /// <summary>
        /// These are const, so their values are compiled into each caller; changing one means the
        /// code that uses it must be rebuilt as well.
        /// </summary>
        public const string Id = "id";
        public const string Count = "count";
        public const string Kind = "kind";
        public const string Title = "title";
        public const string Photocount = "photocount";
        public const string Keyphoto = "keyphoto";
        public const string Uid = "uid";
        public const string Dir = "dir";
        public const string Filename = "filename";
        public const string ThumbnailIndex = "thumbnailindex";
        public const string Datecreated = "datecreated";
        public const string Datemodifyed = "datemodifyed";
        public const string Savedassetype = "savedassetype";
        /// <summary>
        /// Name, Max and Super share the names of PrimaryKey's fields.
        /// </summary>
        public const string Name = "name";
        public const string Max = "max";
        public const string Super = "super";
        public const string Modifydate = "modifydate";
        public const string Createdate = "createdate";
        public const string Sorttoken = "sorttoken";
    }
}
