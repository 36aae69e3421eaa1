using Syromex.IOSDatabase.Photos;
using ZALRELIN.Common.Data;

namespace Syromex.IOSDatabase.Photos
{
	/// <summary>
	/// Every query has two overloads: one opens its own connection from DBPath, the other reuses a
	/// caller's SqliteHelper. Add, delete and photo-to-album edits take only the helper form, so
	/// the caller owns the connection for writes.
	/// </summary>
	public interface IPhotoDao
	{
		/// <summary>
		/// Path of the SQLite file that the overloads without a helper read from.
		/// </summary>
		string DBPath { get; }

		/// <summary>
		/// 获取SqliteHelper
		/// </summary>
		/// <returns></returns>
		SqliteHelper GetSqliteHelper();

		/// <summary>
		/// 获取相片数目
		/// </summary>
		/// <param name="count"></param>
		/// <returns></returns>
		bool GetPhotoCount(out int count);

		/// <summary>
		/// 获取相片数目
		/// </summary>
		/// <param name="count"></param>
		/// <returns></returns>
	    bool GetPhotoCount(out int count,SqliteHelper sqliteHelper);

		/// <summary>
		/// 获取相片的大小总和
		/// </summary>
		/// <param name="size"></param>
		/// <returns></returns>
		bool GetPhotoSize(out long size);

		/// <summary>
		/// 获取相片的大小总和
		/// </summary>
		/// <param name="size"></param>
		/// <returns></returns>
		bool GetPhotoSize(out long size,SqliteHelper sqliteHelper);

		/// <summary>
		/// 获取相簿列表
		/// </summary>
		/// <returns></returns>
		IAlbumInfo[] GetAlbums();

		/// <summary>
		/// 获取相簿列表
		/// </summary>
		/// <returns></returns>
		AlbumInfo5[] GetAlbums(SqliteHelper sqliteHelper);

		/// <summary>
		/// 获取相簿
		/// </summary>
		/// <param name="id"></param>
		/// <returns></returns>
		AlbumInfo5 GetAlbum(int id);

		/// <summary>
		/// 获取相簿
		/// </summary>
		/// <param name="id"></param>
		/// <param name="sqliteHelper"></param>
		/// <returns></returns>
		AlbumInfo5 GetAlbum(int id, SqliteHelper sqliteHelper);

		/// <summary>
		/// 获取相簿
		/// </summary>
		/// <param name="id"></param>
		/// <returns></returns>
		AlbumInfo5 GetAlbum(byte[] id);

		/// <summary>
		/// 获取相簿
		/// </summary>
		/// <param name="id"></param>
		/// <param name="sqliteHelper"></param>
		/// <returns></returns>
		AlbumInfo5 GetAlbum(byte[] id, SqliteHelper sqliteHelper);

		/// <summary>
		/// 修改相簿
		/// </summary>
		/// <param name="albumId"></param>
		/// <param name="title"></param>
		/// <returns></returns>
		bool EditAlbum(int albumId, string title);

		/// <summary>
		/// 修改相簿
		/// </summary>
		/// <param name="albumId"></param>
		/// <param name="title"></param>
		/// <param name="sqliteHelper"></param>
		/// <returns></returns>
		bool EditAlbum(int albumId, string title, SqliteHelper sqliteHelper);

		/// <summary>
		/// 删除相簿
		/// </summary>
		/// <param name="albumId"></param>
		/// <param name="sqliteHelper"></param>
		/// <returns></returns>
		bool DeleteAlbum(int albumId, SqliteHelper sqliteHelper);

		/// <summary>
		/// 删除相簿
		/// </summary>
		/// <param name="albumId"></param>
		/// <returns></returns>
		bool DeleteAlbum(int albumId);

		/// <summary>
		/// 新建相簿
		/// </summary>
		/// <param name="title"></param>
		/// <param name="album"></param>
		/// <returns></returns>
		bool AddAlbum(string title, out AlbumInfo5 album, SqliteHelper sqliteHelper);

		/// <summary>
		/// 往相簿中添加照片
		/// </summary>
		/// <param name="photoId"></param>
		/// <param name="albumId"></param>
		/// <param name="sqliteHelper"></param>
		/// <returns></returns>
		bool AddPhotoToAlbum(int photoId, int albumId, SqliteHelper sqliteHelper);

		/// <summary>
		/// 从相簿中移除相片
		/// </summary>
		/// <param name="photoId"></param>
		/// <param name="albumId"></param>
		/// <param name="sqliteHelper"></param>
		/// <returns></returns>		
		bool RemovePhotoFromAlbum(int photoId, int albumId, SqliteHelper sqliteHelper);

		/// <summary>
		/// 创建一个新的ID
		/// </summary>
		/// <param name="photoId"></param>
		/// <returns></returns>
		bool CreateNewId(out int photoId);

		/// <summary>
		/// 添加照片
		/// </summary>
		/// <param name="id"></param>
		/// <param name="photo"></param>
		/// <param name="sqliteHelper"></param>
		/// <returns></returns>
		bool AddPhoto(int id, out PhotoInfo5 photo, SqliteHelper sqliteHelper);

		/// <summary>
		/// 删除相片
		/// </summary>
		/// <param name="id"></param>
		/// <param name="sqliteHelper"></param>
		/// <returns></returns>
		bool DeletePhoto(int id, SqliteHelper sqliteHelper);

		/// <summary>
		/// 获取相簿相片列表
		/// </summary>
		/// <param name="albumId"></param>
		/// <returns></returns>
		PhotoInfo5[] GetPhotos(int albumId);

		/// <summary>
		/// 获取相簿相片列表
		/// </summary>
		/// <param name="albumId"></param>
		/// <param name="sqliteHelper"></param>
		/// <returns></returns>
		PhotoInfo5[] GetPhotos(int albumId, SqliteHelper sqliteHelper);

		/// <summary>
		/// 根据只持的格式来获取相片
		/// </summary>
		/// <param name="assetType"></param>
		/// <param name="sqliteHelper"></param>
		/// <returns></returns>
		PhotoInfo5[] GetPhotos(AssetType assetType, SqliteHelper sqliteHelper);

		/// <summary>
		/// 获取相片
		/// </summary>
		/// <param name="id"></param>
		/// <returns></returns>
		PhotoInfo5 GetPhoto(int id);

		/// <summary>
		/// 获取相片
		/// </summary>
		/// <param name="id"></param>
		/// <returns></returns>
		PhotoInfo5 GetPhoto(byte[] id);
		
		/// <summary>
		/// 获取相片
		/// </summary>
		/// <param name="id"></param>
		/// <param name="sqliteHelper"></param>
		/// <returns></returns>
		PhotoInfo5 GetPhoto(int id, SqliteHelper sqliteHelper);

		/// <summary>
		/// 获取相片
		/// </summary>
		/// <param name="id"></param>
		/// <param name="sqliteHelper"></param>
		/// <returns></returns>
		PhotoInfo5 GetPhoto(byte[] id, SqliteHelper sqliteHelper);

		/// <summary>
		/// 根据目标表的名称获取其的主键列信息
		/// </summary>
		/// <param name="name"></param>
		/// <param name="sqliteHelper"></param>
		/// <returns></returns>
		PrimaryKey GetPrimaryKeyByName(string name, SqliteHelper sqliteHelper);
	}
}
