namespace Syromex.IOSDatabase.Photos
{
	public partial class Photo5Dao
	{
		/// <summary>
		/// Z_PRIMARYKEY entity names. The Z_SUPER of AlbumEntity and AssetEntity is the number of the album
		/// and the asset entity that names the album-asset join table (Z_{album}ASSETS with columns
		/// Z_{album}ALBUMS and Z_{asset}ASSETS); the Z_MAX of GenericAlbumEntity is the last album Z_PK given out.
		/// </summary>
		private const string AlbumEntity = "Album";
		private const string AssetEntity = "Asset";
		private const string GenericAlbumEntity = "GenericAlbum";
	}
}
