using System;
using Syromex.IOSDatabase.Photos;

namespace Syromex.IOSDatabase.Photos
{
	/// <summary>
	/// 同步平台相簿数据库读取
	/// </summary>
	public interface IPhotoDB : IDisposable
	{
		/// <summary>
		/// 获取相片数目
		/// </summary>
		/// <param name="count"></param>
		/// <returns></returns>
		bool GetPhotoCount(out int count);

		/// <summary>
		/// 获取相片总大小
		/// </summary>
		/// <param name="size"></param>
		/// <returns></returns>
		bool GetPhotoSize(out long size);

		/// <summary>
		/// 获取相边列表
		/// </summary>
		/// <returns></returns>
		IAlbumInfo[] GetAlbums();

		/// <summary>
		/// 获取相片边
		/// </summary>
		/// <param name="id"></param>
		/// <returns></returns>
		IAlbumInfo GetAlbum(int id);

		/// <summary>
		/// 获取相边中的相片
		/// </summary>
		/// <param name="albumId"></param>
		/// <returns></returns>
		IPhotoInfo[] GetPhotos(int albumId);

		/// <summary>
		/// 获取相片
		/// </summary>
		/// <param name="id"></param>
		/// <returns></returns>
		IPhotoInfo GetPhoto(int id);
	}
}
