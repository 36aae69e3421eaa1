using System;

namespace Syromex.IOSDatabase.Photos
{
	/// <summary>
	/// 相片数据库中的相片信息
	/// </summary>
	public interface IPhotoInfo
	{
		/// <summary>
		/// Assets.Id
		/// </summary>
		int Id { get; }
		/// <summary>
		/// Read-only, like every member here; this view exposes no photo edits.
		/// </summary>
		string Title { get; }

		/// <summary>
		/// 相片路径信息
		/// </summary>
		string Path { get; }
		/// <summary>
		/// Returned as long so that sizes above 2 GB do not overflow.
		/// </summary>
		long Size { get; }
		AlbumCategory Category { get; }
		DateTime CreateTime { get; }
		PhotoType Type { get; }
	}
}
