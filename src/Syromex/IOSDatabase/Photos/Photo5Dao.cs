/*
 * Reads and edits the Photos library SQLite database of an iOS device: albums, photos, the join
 * rows that link them, and the Z_PRIMARYKEY counters. Most operations come as a pair of overloads.
 * One overload opens its own SqliteHelper through GetSqliteHelper and disposes it; the other takes
 * a helper from the caller so several calls can share one connection. The schema differs by OS
 * major version, so the link table names are either fixed constants for majors 5 to 8 or are built
 * from Z_PRIMARYKEY. The uid column is a blob below major 8 and a dashed hex string from 8 on,
 * converted by ConvertUid and HexUidToByte.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Text;
using Mono.Data.Sqlite;
using ZALRELIN.Common.Data;
using DORLAVIO.Localization;

namespace Syromex.IOSDatabase.Photos
{
	public partial class Photo5Dao : IPhotoDao
	{
		#region 预先定义SQL
		/// <summary>
		/// Id -1 marks the synthetic root Library album built by CreateRootAlbum; GetAlbum,
		/// CheckAlbumExist and GetPhotos recognise it and skip the ZGENERICALBUM lookup by id.
		/// </summary>
		private const int SCamera = -1;

		/// <summary>
		/// 获取ios5&6.1 libray的图片数量
		/// param:assettype all albumkind(camera|stream|library) photo:256|video:1536|screenshot:256
		/// </summary>
		private const string SFromLibrarySQL = "select count(*) as count from [ZGENERICASSET] where [ZSAVEDASSETTYPE] = @assettype";
		/// <summary>
		/// 获取ios5&6.1 libray的图片大小
		/// param:assettype all albumkind(camera|stream|library) photo:256|video:1536|screenshot:256
		/// </summary>
		private const string SFromLibrarySizeSQL = "select sum(ZORIGINALFILESIZE) as size from [ZADDITIONALASSETATTRIBUTES] left join [ZGENERICASSET] on [ZADDITIONALASSETATTRIBUTES].[ZASSET] = [ZGENERICASSET].[Z_PK] where [ZGENERICASSET].[ZSAVEDASSETTYPE] = @assettype";
		private const string SAlbumFieldSQL = "select [Z_PK] as [id] ,[ZKIND] as [kind],[ZCACHEDCOUNT] as [photocount],[ZTITLE] as [title],  [ZKEYASSET] as [keyphoto], [ZUUID] as [uid] ";
		/// <summary>
		/// Reads every album row with no filter; GetAlbums drops and reorders rows in memory
		/// according to the configured albumType.
		/// </summary>
		private const string SAlbumSQL = "select [Z_PK] as [id] ,[ZKIND] as [kind],[ZCACHEDCOUNT] as [photocount],[ZTITLE] as [title],  [ZKEYASSET] as [keyphoto], [ZUUID] as [uid] from [ZGENERICALBUM] ";
		/// <summary>
		/// 通过id获取相册
		/// </summary>
		private const string SAlbumByIdSQL = "select [Z_PK] as [id] ,[ZKIND] as [kind],[ZCACHEDCOUNT] as [photocount],[ZTITLE] as [title],  [ZKEYASSET] as [keyphoto], [ZUUID] as [uid] from [ZGENERICALBUM]  where [Z_PK] = @id  " +
															"order by [ZUUID] ";

		/// <summary>
		/// 计算相册照片数
		/// </summary>
		private const string SPhotoCountByAlbumKindSQL = "select count(*) as count from [ZGENERICASSET] where [ZSAVEDASSETTYPE] = @kind";

		/// <summary>
		/// The column list shared by every photo query, so CreatePhoto can read any of their rows
		/// with the same SqlField names.
		/// </summary>
		private const string SPhotoSQLField = "select [ZGENERICASSET].[Z_PK] as [id], [ZKIND] as [kind], [ZDIRECTORY] as [dir],[ZFILENAME] as [filename], [ZTHUMBNAILINDEX] as [thumbnailindex], ROUND([ZGENERICASSET].[ZDATECREATED]) as [datecreated],ROUND([ZGENERICASSET].[ZMODIFICATIONDATE]) as [datemodifyed],  [ZSAVEDASSETTYPE] as [savedassetype], [ZUUID] as [uid], [ZCOMPLETE] as [complete], [ZADDITIONALASSETATTRIBUTES].[ZORIGINALFILESIZE] as [size] ";
		private const string SPhotoSQLTable = "from [ZGENERICASSET] left join [ZADDITIONALASSETATTRIBUTES] on [ZGENERICASSET].[Z_PK] = [ZADDITIONALASSETATTRIBUTES].[ZASSET]";
		/// <summary>
		/// The left join keeps assets that have no attributes row, whose size is then NULL and read
		/// as 0 by CreatePhoto. ROUND yields floating point values, which is why CreatePhoto casts
		/// the dates through double.
		/// </summary>
		private const string SPhotoSQL = "select [ZGENERICASSET].[Z_PK] as [id], [ZKIND] as [kind], [ZDIRECTORY] as [dir],[ZFILENAME] as [filename], [ZTHUMBNAILINDEX] as [thumbnailindex], ROUND([ZGENERICASSET].[ZDATECREATED]) as [datecreated],ROUND([ZGENERICASSET].[ZMODIFICATIONDATE]) as [datemodifyed],  [ZSAVEDASSETTYPE] as [savedassetype], [ZUUID] as [uid], [ZCOMPLETE] as [complete], [ZADDITIONALASSETATTRIBUTES].[ZORIGINALFILESIZE] as [size] " +
													"from [ZGENERICASSET] left join [ZADDITIONALASSETATTRIBUTES] on [ZGENERICASSET].[Z_PK] = [ZADDITIONALASSETATTRIBUTES].[ZASSET]";

		/// <summary>
		/// ZDIRECTORY and ZFILENAME are not set here, so a freshly added asset has no file path
		/// until something else fills it.
		/// </summary>
		private const string SAddPhotoSQL = "insert into [ZGENERICASSET] ([Z_PK], [ZSAVEDASSETTYPE], [ZKIND], [ZTHUMBNAILINDEX], [ZMODIFICATIONDATE], [ZDATECREATED], [ZSORTTOKEN], [ZCOMPLETE],  [ZUUID]) " +
													"values (@id, @savedassetype, @kind, @thumbnailindex, @modifydate, @createdate, @sorttoken, @complete, @uid)";

		//2013-5-2 添加了 newalbum param: id,kind,photocount,title,uid
		private const string SAddAlbumSQL = "insert into [ZGENERICALBUM] ([Z_PK],[ZKIND],[ZCACHEDCOUNT],[ZTITLE],[ZUUID]) values (@id, @kind, @photocount, @title, @uid )";
		/// <summary>
		/// Join rows linking an album to an asset; which numbered table applies depends on the OS
		/// major version, chosen in AddPhotoToAlbum, RemovePhotoFromAlbum, DeletePhoto and
		/// DeleteAlbum.
		/// </summary>
		private const string SAddAlbumToAlbumPathSQL = "insert into [Z_6ASSETS] ([Z_6ALBUMS],[Z_11ASSETS]) values (@albumid, @photoid)";
		private const string SAddAlbumToAlbumPathSQLOS7 = "insert into [Z_8ASSETS] ([Z_8ALBUMS],[Z_14ASSETS]) values (@albumid, @photoid)";
		private const string SAddAlbumToAlbumPathSQLOS71 = "insert into [Z_11ASSETS] ([Z_11ALBUMS],[Z_17ASSETS]) values (@albumid, @photoid)";
		private const string SAddAlbumToAlbumPathSQLOS7Dot2 = "insert into [Z_16ASSETS] ([Z_16ALBUMS],[Z_23ASSETS]) values (@albumid, @photoid)";
		/// <summary>
		/// {0} is the album entity's Z_SUPER and {1} the asset entity's, both from
		/// GetPrimaryKeyValue; with the fallbacks 16 and 23 the text equals
		/// SAddAlbumToAlbumPathSQLOS7Dot2.
		/// </summary>
		private const string SAddAlbumToAlbumPathSQLOS73 = "insert into [Z_{0}ASSETS] ([Z_{0}ALBUMS],[Z_{1}ASSETS]) values (@albumid, @photoid)";//7.3的path表大概有20个数字

		private const string SDeletePhotoSQL = "delete from [ZGENERICASSET] where [Z_PK] = @id";
		/// <summary>
		/// Removes every album link of one asset, by the asset column of the join table;
		/// DeletePhoto runs it before deleting the asset row.
		/// </summary>
		private const string SDeleteAlbumPathSQL = "delete from [Z_6ASSETS] where [Z_6ASSETS].[Z_11ASSETS] = @id";
		private const string SDeleteAlbumPathSQLOS7 = "delete from [Z_8ASSETS] where [Z_8ASSETS].[Z_14ASSETS] = @id";
		private const string SDeleteAlbumPathSQLOS71 = "delete from [Z_11ASSETS] where [Z_11ASSETS].[Z_17ASSETS] = @id";
		private const string SDeleteAlbumPathSQLOS7Dot2 = "delete from [Z_16ASSETS] where [Z_16ASSETS].[Z_23ASSETS] = @id";
		private const string SDeleteAlbumPathSQLOS73 = "delete from [Z_{0}ASSETS] where [Z_{1}ASSETS] = @id";
		/// <summary>
		/// Removes every asset link of one album, by the album column; DeleteAlbum runs it before
		/// deleting the album row.
		/// </summary>
		private const string SDeleteAlbumLinksSQL = "delete from [Z_6ASSETS] where [Z_6ASSETS].[Z_6ALBUMS] = @id";
		private const string SDeleteAlbumLinksSQLOS7 = "delete from [Z_8ASSETS] where [Z_8ASSETS].[Z_8ALBUMS] = @id";
		private const string SDeleteAlbumLinksSQLOS71 = "delete from [Z_11ASSETS] where [Z_11ASSETS].[Z_11ALBUMS] = @id";
		private const string SDeleteAlbumLinksSQLOS7Dot2 = "delete from [Z_16ASSETS] where [Z_16ASSETS].[Z_16ALBUMS] = @id";
		private const string SDeleteAlbumLinksSQLOS73 = "delete from [Z_{0}ASSETS] where [Z_{0}ALBUMS] = @id";

		/// <summary>
		/// Removes the single link row for one asset in one album; the asset itself stays.
		/// </summary>
		private const string SDeletePhotoFromAlbumPathSQL = "delete from [Z_6ASSETS] where [Z_6ASSETS].[Z_11ASSETS] = @photoid and [Z_6ASSETS].[Z_6ALBUMS] = @albumid";
		private const string SDeletePhotoFromAlbumPathSQLOS7 = "delete from [Z_8ASSETS] where [Z_8ASSETS].[Z_14ASSETS] = @photoid and [Z_8ASSETS].[Z_8ALBUMS] = @albumid";
		private const string SDeletePhotoFromAlbumPathSQLOS71 = "delete from [Z_11ASSETS] where [Z_11ASSETS].[Z_17ASSETS] = @photoid and [Z_11ASSETS].[Z_11ALBUMS] = @albumid";
		private const string SDeletePhotoFromAlbumPathSQLOS7Dot2 = "delete from [Z_16ASSETS] where [Z_16ASSETS].[Z_23ASSETS] = @photoid and [Z_16ASSETS].[Z_16ALBUMS] = @albumid";
		private const string SDeletePhotoFromAlbumPathSQLOS73 = "delete from [Z_{0}ASSETS] where [Z_{1}ASSETS] = @photoid and [Z_{0}ALBUMS] = @albumid";

		private const string SDeleteAlbumSQL = "delete from [ZGENERICALBUM] where [ZGENERICALBUM].[Z_PK] = @id";
		/// <summary>
		/// 获取指定相册下的图片
		/// param:albumid
		/// </summary>
		private const string SPhotoByAlbumKindSQL = SPhotoSQL + " left join [Z_{0}ASSETS] as assets on assets.Z_{1}ASSETS = [ZGENERICASSET].[Z_PK] where ZFILENAME is not null and assets.Z_{0}ALBUMS = @id and [ZGENERICASSET].ZTRASHEDSTATE = 0 order by [ZGENERICASSET].[ZSORTTOKEN] ASC ";
		/// <summary>
		/// Same as SPhotoByAlbumKindSQL without the filename and trash filters; GetPhotos uses the
		/// filtered form only when the OS major version is 8.
		/// </summary>
		private const string SPhotoByAlbumSQL = SPhotoSQL + " left join [Z_{0}ASSETS] as assets on assets.Z_{1}ASSETS = [ZGENERICASSET].[Z_PK] where assets.Z_{0}ALBUMS = @id order by [ZGENERICASSET].[ZSORTTOKEN] ASC ";
		/// <summary>
		/// Every asset with saved type 256 in sort order; this is what GetPhotos returns for the
		/// root album id SCamera.
		/// </summary>
		private const string SPhotoSreenshotSQL = SPhotoSQL +" where [ZSAVEDASSETTYPE] = 256 order by [ZGENERICASSET].[ZSORTTOKEN] ASC";
		private const string SPhotoByAssetTypeSQL = SPhotoSQL + " where [ZSAVEDASSETTYPE] = @saveassettype order by [ZUUID] ";
		/// <summary>
		/// Looked up by Z_PK; also used by CheckPhotoExist, where only the row count matters.
		/// </summary>
		private const string SPhotoByIdSQL = SPhotoSQL + "where [ZGENERICASSET].[Z_PK] = @id";
		/// <summary>
		/// The bound value must have the storage form of ZUUID for the OS version: a blob below 8,
		/// a dashed hex string from 8 on.
		/// </summary>
		private const string SPhotoByUidSQL = SPhotoSQL + "where [ZUUID] = @id";

		/// <summary>
		/// Same storage rule for the uid as SPhotoByUidSQL; GetAlbum(byte[]) converts before
		/// binding.
		/// </summary>
		private const string SAlbumByUidSQL = "select [Z_PK] as [id] ,[ZKIND] as [kind],[ZCACHEDCOUNT] as [photocount],[ZTITLE] as [title],  [ZKEYASSET] as [keyphoto], [ZUUID] as [uid] from [ZGENERICALBUM]  where [ZUUID] = @id  " +
													"order by [ZUUID] ";

		/// <summary>
		/// 存储的照片最大uid
		/// </summary>
		private const string SMaxPhotoUidSQL = "select [ZGENERICASSET].[Z_PK] as [id], [ZKIND] as [kind], [ZDIRECTORY] as [dir],[ZFILENAME] as [filename], [ZTHUMBNAILINDEX] as [thumbnailindex], ROUND([ZGENERICASSET].[ZDATECREATED]) as [datecreated],ROUND([ZGENERICASSET].[ZMODIFICATIONDATE]) as [datemodifyed],  [ZSAVEDASSETTYPE] as [savedassetype], [ZUUID] as [uid], [ZCOMPLETE] as [complete], [ZADDITIONALASSETATTRIBUTES].[ZORIGINALFILESIZE] as [size] , max([ZUUID])  from [ZGENERICASSET] left join [ZADDITIONALASSETATTRIBUTES] on [ZGENERICASSET].[Z_PK] = [ZADDITIONALASSETATTRIBUTES].[ZASSET] where [ZGENERICASSET].[ZSAVEDASSETTYPE] = 256";

		/// <summary>
		/// In SQLite, a single max() with bare columns returns those columns from the row holding
		/// the maximum, so this yields the asset row with the highest Z_PK.
		/// </summary>
		private const string SMaxPhotoPkSQL = "select [ZGENERICASSET].[Z_PK] as [id], [ZKIND] as [kind], [ZDIRECTORY] as [dir],[ZFILENAME] as [filename], [ZTHUMBNAILINDEX] as [thumbnailindex], ROUND([ZGENERICASSET].[ZDATECREATED]) as [datecreated],ROUND([ZGENERICASSET].[ZMODIFICATIONDATE]) as [datemodifyed],  [ZSAVEDASSETTYPE] as [savedassetype], [ZUUID] as [uid], [ZCOMPLETE] as [complete], [ZADDITIONALASSETATTRIBUTES].[ZORIGINALFILESIZE] as [size] , max([ZGENERICASSET].[Z_PK])  from [ZGENERICASSET] left join [ZADDITIONALASSETATTRIBUTES] on [ZGENERICASSET].[Z_PK] = [ZADDITIONALASSETATTRIBUTES].[ZASSET]";

		/// <summary>
		/// Z_PRIMARYKEY holds one row per entity: Z_ENT, its name, the last issued key in Z_MAX and
		/// Z_SUPER, which this class uses as the number in the join table names.
		/// </summary>
		private const string SPkSQL = "select [Z_PRIMARYKEY].[Z_ENT] as id, [Z_PRIMARYKEY].[Z_NAME] as name, [Z_PRIMARYKEY].[Z_MAX] as max,[Z_PRIMARYKEY].[Z_SUPER] as super  from [Z_PRIMARYKEY] ";
		private const string SPkByNameSQL = "select [Z_PRIMARYKEY].[Z_ENT] as id, [Z_PRIMARYKEY].[Z_NAME] as name, [Z_PRIMARYKEY].[Z_MAX] as max,[Z_PRIMARYKEY].[Z_SUPER] as super  from [Z_PRIMARYKEY] where [Z_PRIMARYKEY].[Z_NAME] = @name";
		/// <summary>
		/// Rewrites a counter row matched by Z_ENT; AddAlbum uses it to advance Z_MAX after
		/// inserting an album.
		/// </summary>
		private const string SUpdatePkByNameSQL = "update [Z_PRIMARYKEY] set [Z_NAME] = @name,[Z_MAX] = @max, [Z_SUPER] = @super where [Z_PRIMARYKEY].[Z_ENT] = @id";


		/// <summary>
		/// 获取最大uid. 数据库表中的 uid(16) 直接可以由所有相册图片比较获得; 而 Guid.Length = 16, 需要把所有相册遍历然后解析生成Guid
		/// </summary>
		private const string SAlbumMaxUidSQL = "select [Z_PK] as [id] ,[ZKIND] as [kind],[ZCACHEDCOUNT] as [photocount],[ZTITLE] as [title],  [ZKEYASSET] as [keyphoto], [ZUUID] as [uid] , max([ZUUID]) from [ZGENERICALBUM] where [ZGENERICALBUM].[ZKIND] = @kind";
		/// <summary>
		/// Bare columns come from the album row with the highest Z_PK.
		/// </summary>
		private const string SAlbumMaxPkSQL = "select [Z_PK] as [id] ,[ZKIND] as [kind],[ZCACHEDCOUNT] as [photocount],[ZTITLE] as [title],  [ZKEYASSET] as [keyphoto], [ZUUID] as [uid] , max([Z_PK]) from [ZGENERICALBUM]";

		/// <summary>
		/// 修改照片完成状态
		/// </summary>
		private const string SUpdatePhotoCompleteSQL = "update  [ZGENERICASSET] set [ZCOMPLETE] = @complete  where [ZGENERICASSET].[Z_PK] = @id";

		/// <summary>
		/// Only the title changes; EditAlbum checks existence first because an update that matches
		/// no row is not an error in SQLite.
		/// </summary>
		private const string SUpdateAlbumNameSQL = "update  [ZGENERICALBUM] set [ZTITLE] = @title  where [ZGENERICALBUM].[Z_PK] = @id";
		#endregion

		/// <summary>
		/// Path of the SQLite file; each helper from GetSqliteHelper opens this path.
		/// </summary>
		private string dbPath;
		/// <summary>
		/// Drives every schema choice: the join table names and whether uids are stored as blobs
		/// (below 8) or as hex strings (8 and later).
		/// </summary>
		private Version osVersion;
		/// <summary>
		/// Uid handed out by CreateNewMaxUid when neither user albums nor library photos have a uid
		/// to increase from.
		/// </summary>
		private readonly Guid defaultHeadUid = new Guid("90000000-0000-0000-0000-000000000000");
		/// <summary>
		/// Uid given to the synthetic root album from CreateRootAlbum; it never exists in the
		/// database.
		/// </summary>
		private readonly Guid defaultMinUid = new Guid("9FFFFFFF-FFFF-FFFF-FFFF-FFFFFFFFFFFF");
		/// <summary>
		/// Flag mask of categories this instance exposes; GetAlbums keeps only albums whose
		/// category bits all lie inside it, and the count and size queries pick the asset type from
		/// it.
		/// </summary>
		private AlbumCategory albumType;

		/// <summary>
		/// Stores the arguments without checking them; nothing is opened until a method needs a
		/// helper.
		/// </summary>
		public Photo5Dao(string photoDBPath, Version osVersion, AlbumCategory albumType)
		{
			dbPath = photoDBPath;
			this.osVersion = osVersion;
			this.albumType = albumType;
		}
		/// <summary>
		/// Returns a new helper per call, and the caller owns and disposes it. Dates are configured
		/// as ticks with unspecified kind.
		/// </summary>
		public SqliteHelper GetSqliteHelper()
		{
			return new SqliteHelper(dbPath,
					Mono.Data.Sqlite.SQLiteDateFormats.Ticks, DateTimeKind.Unspecified);
		}
		/// <summary>
		/// Opens and disposes a helper around the shared overload.
		/// </summary>
		public bool GetPhotoCount(out int count)
		{
			using(SqliteHelper sqliteHelper = GetSqliteHelper())
			{
				return GetPhotoCount(out count, sqliteHelper);
			}
		}
		/// <summary>
		/// Camera maps to saved asset type 3 and Library to 256. Any other value, including a mask
		/// with several flags, keeps the default 256. A count aggregate yields one row even for an
		/// empty table, so false comes back only if the helper returns no rows.
		/// </summary>
		public bool GetPhotoCount(out int count, SqliteHelper sqliteHelper)
		{
			count = 0;
			int assettype = 256;
			switch(albumType)
			{
				case AlbumCategory.Camera:
					assettype = 3;
					break;
				case AlbumCategory.Library:
					assettype = 256;
					break;
			}
			DataTable photoInfoTable = sqliteHelper.ExecuteDataTable(SFromLibrarySQL,
				new SqliteParameter("assettype",assettype));
			if(photoInfoTable.Rows.Count>0)
			{
				count = Convert.ToInt32(photoInfoTable.Rows[0][SqlField.Count]);
				return true;
			}
			return false;
		}
		/// <summary>
		/// Opens and disposes a helper around the shared overload.
		/// </summary>
		public bool GetPhotoSize(out long size)
		{
			using(SqliteHelper sqliteHelper = GetSqliteHelper())
			{
				return GetPhotoSize(out size, sqliteHelper);
			}
		}
		/// <summary>
		/// The asset type is chosen as in GetPhotoCount. The method returns true on every path that
		/// does not throw, so callers see an empty result as size 0, not as false.
		/// </summary>
		public bool GetPhotoSize(out long size, SqliteHelper sqliteHelper)
		{
			size = 0;
			int assettype = 256;
			switch(albumType)
			{
				case AlbumCategory.Camera:
					assettype = 3;
					break;
				case AlbumCategory.Library:
					assettype = 256;
					break;
			}
			DataTable photoInfoTable = sqliteHelper.ExecuteDataTable(SFromLibrarySizeSQL,
				new SqliteParameter("assettype",assettype));
			if(photoInfoTable.Rows.Count > 0)
			{
				// SUM over no matching rows gives NULL, read back as DBNull; it is turned into 0
				// here.
				if(photoInfoTable.Rows[0]["size"] is DBNull)
				{
					size = 0; //相册中没有图片 size = DBNull  Camera相册存在没有图片的情况
				}
				else
				{
					size = Convert.ToInt64(photoInfoTable.Rows[0]["size"]);
				}
				return true;
			}
			return true;
		}

		#region 相册
		/// <summary>
		/// Opens and disposes a helper around the shared overload.
		/// </summary>
		public IAlbumInfo[] GetAlbums()
		{
			using(SqliteHelper sqliteHelper = GetSqliteHelper())
			{
				return GetAlbums(sqliteHelper);
			}
		}
		/// <returns>按 Camera (Virtual|Real)->Real|Stream|Library(Virtual|Real)</returns>
		public AlbumInfo5[] GetAlbums(SqliteHelper sqliteHelper)
		{
			// Result order: the real Camera album, then the synthetic root Library album, then the
			// real Stream album, then user Library albums in query order. With all three present,
			// the list [libA, libB] becomes [camera, root, stream, libA, libB] through three
			// inserts at index 0.
			DataTable tableAlbums = sqliteHelper.ExecuteDataTable(SAlbumSQL);
			List<AlbumInfo5> listAlbum = new List<AlbumInfo5>();
			AlbumInfo5 cameraAlbum = null, streamAlbum = null;
			foreach(DataRow row in tableAlbums.Rows)
			{
				AlbumInfo5 newAlbum = CreateAlbum(row);
				// The mask test keeps an album only if all its category bits are inside albumType.
				// A None category (0) passes the test but has no case in the switch, so it is
				// dropped there.
				if(newAlbum != null
					&& ((newAlbum.Category & albumType) == newAlbum.Category))
				{
					switch(newAlbum.Category)
					{
						case AlbumCategory.Camera:
							// Only the real Camera album is kept, and it is retitled with the
							// localized name. Virtual camera rows (kind 2) are skipped, and if
							// several real ones exist the last one read wins.
							if(newAlbum.Kind == AlbumKind.Real)
							{
								newAlbum.Title = ML.GetText("IPHONE_CAMERAROLL_TITLE", "Camera Roll");
								cameraAlbum = newAlbum;
							}
							break;
						case AlbumCategory.Stream:
							if(newAlbum.Kind == AlbumKind.Real)
							{
								newAlbum.Title = ML.GetText("IPHONE_PHOTOSTREAM_TITLE", "Photo Stream");
								streamAlbum = newAlbum;
							}
							break;
						case AlbumCategory.Library:
							listAlbum.Add(newAlbum);
							break;
					}
				}
			}
			// The inserts run in reverse of the final order because each goes to index 0.
			if(streamAlbum != null)
			{
				listAlbum.Insert(0, streamAlbum);
			}
			// The root album is added only when Library is in the mask, whether or not any Library
			// rows were found.
			if((this.albumType & AlbumCategory.Library) == AlbumCategory.Library)
			{
				AlbumInfo5 rootAlbum = CreateRootAlbum(sqliteHelper);
				listAlbum.Insert(0, rootAlbum);
			}
			if(cameraAlbum != null)
			{
				listAlbum.Insert(0, cameraAlbum);
			}
			return listAlbum.ToArray();
		}
		/// <summary>
		/// Builds an album that has no database row: id SCamera, Library category, title from
		/// localization, no key photo and defaultMinUid as uid. Its count is the number of assets
		/// with saved type 256, the same set GetPhotos returns for SCamera.
		/// </summary>
		private AlbumInfo5 CreateRootAlbum(SqliteHelper sqliteHelper)
		{
			string rootAlbumTitle = ML.GetText("IPHONE_LIBRARY_TITLE", "Library");
			DataTable photoInfoTable = sqliteHelper.ExecuteDataTable(SPhotoCountByAlbumKindSQL, new SqliteParameter("kind", 256));
			int photocount = 0;
			if (photoInfoTable.Rows.Count > 0)
			{
				DataRow photoRow = photoInfoTable.Rows[0];
				photocount = Convert.ToInt32(photoRow[SqlField.Count]);
			}
			AlbumInfo5 albumInfo = new AlbumInfo5(SCamera, AlbumCategory.Library /*soft define*/, AlbumKind.Real /*soft define*/, rootAlbumTitle, photocount, -1,/*pid*/
				this.defaultMinUid.ToByteArray());
			return albumInfo;
		}
		/// <summary>
		/// Opens and disposes a helper around the shared overload.
		/// </summary>
		public AlbumInfo5 GetAlbum(int id)
		{
			using(SqliteHelper sqliteHelper = GetSqliteHelper())
			{
				return GetAlbum(id, sqliteHelper);
			}
		}
		/// <summary>
		/// SCamera short-circuits to the synthetic root album. Any other id is looked up in
		/// ZGENERICALBUM, and null is returned when no row matches or CreateAlbum rejects the row.
		/// </summary>
		public AlbumInfo5 GetAlbum(int id, SqliteHelper sqliteHelper)
		{
			if(id == SCamera)
			{
				return CreateRootAlbum(sqliteHelper);
			}
			DataTable albumTable = sqliteHelper.ExecuteDataTable(SAlbumByIdSQL, new SqliteParameter("id", id));
			if(albumTable.Rows.Count > 0)
			{
				DataRow row = albumTable.Rows[0];
				AlbumInfo5 albumInfo = CreateAlbum(row);
				return albumInfo;
			}
			return null;
		}
		/// <summary>
		/// Opens and disposes a helper around the shared overload.
		/// </summary>
		public AlbumInfo5 GetAlbum(byte[] id)
		{
			using(SqliteHelper sqliteHelper = GetSqliteHelper())
			{
				return GetAlbum(id, sqliteHelper);
			}
		}
		/// <summary>
		/// From major 8 the bytes are turned into a dashed hex string before binding. ConvertUid
		/// throws for a null array (ArgumentNullException derives from ArgumentException) or for a
		/// length other than 16; both are logged and give null, as does an unknown uid.
		/// </summary>
		public AlbumInfo5 GetAlbum(byte[] id, SqliteHelper sqliteHelper)
		{
			DataTable albumTable = null;
			try
			{
				if(osVersion.Major < 8)
					albumTable = sqliteHelper.ExecuteDataTable(SAlbumByUidSQL, new SqliteParameter("id", id));
				else albumTable = sqliteHelper.ExecuteDataTable(SAlbumByUidSQL, new SqliteParameter("id", ConvertUid(id)));
				if(albumTable.Rows.Count > 0)
				{
					DataRow row = albumTable.Rows[0];
					return CreateAlbum(row);
				}
			}
			catch(ArgumentException e)
			{
				Loger.WriteLine(string.Format("convert uid error:{0}", e), LogerLevel.Error);
			}
			return null;
		}

		/// <summary>
		/// Opens and disposes a helper around the shared overload.
		/// </summary>
		public bool EditAlbum(int albumId, string title)
		{
			using(SqliteHelper sqliteHelper = GetSqliteHelper())
			{
				return EditAlbum(albumId, title, sqliteHelper);
			}
		}
		/// <summary>
		/// Returns false for an unknown id or when the transaction throws; otherwise it passes on
		/// the helper's transaction result. The synthetic SCamera id passes the existence check,
		/// but no row has that Z_PK.
		/// </summary>
		public bool EditAlbum(int albumId, string title, SqliteHelper sqliteHelper)
		{
			if(!CheckAlbumExist(sqliteHelper, albumId))
			{
				return false;
			}
			// The sqls and parameters arrays are parallel: parameters[i] is bound to sqls[i].
			string[] sqls = new string[]{
				SUpdateAlbumNameSQL
			};
			SqliteParameter[][] parameters = new SqliteParameter[][]{
				new SqliteParameter[]{
					new SqliteParameter("id", albumId),
					new SqliteParameter(SqlField.Title, title)
				}
			};
			try
			{
				return sqliteHelper.ExecuteTransaction(sqls, parameters);
			}
			catch
			{
				return false;
			}
		}
		/// <summary>
		/// Deletes the album's link rows before the album row, inside one transaction, so a failure
		/// leaves both in place.
		/// </summary>
		public bool DeleteAlbum(int albumId, SqliteHelper sqliteHelper)
		{
			if(!CheckAlbumExist(sqliteHelper, albumId))
			{
				return false;
			}
			string[] sqls; 
			// Majors 5, 6, 7 and 8 use fixed table names. Every other major, above 8 and also
			// below 5, takes the table numbers from the Z_SUPER values of AlbumEntity and
			// AssetEntity, falling back to 16 and 23 when a row is missing.
			if(osVersion.Major == 5)
			{
				sqls = new string[]{
					SDeleteAlbumLinksSQL,
					SDeleteAlbumSQL
				};
			}
			else if(osVersion.Major == 6)
			{
				sqls = new string[]{
					SDeleteAlbumLinksSQLOS7,
					SDeleteAlbumSQL
				};
			}
			else if(osVersion.Major == 7)
			{
				sqls = new string[]{
					SDeleteAlbumLinksSQLOS71,
					SDeleteAlbumSQL
				};
			}
			else if(osVersion.Major == 8)
			{
				sqls = new string[]{
					SDeleteAlbumLinksSQLOS7Dot2,
					SDeleteAlbumSQL
				};
			}
			else
			{
				PrimaryKey albumPk = GetPrimaryKeyByName(AlbumEntity, sqliteHelper);
				PrimaryKey photoPk = GetPrimaryKeyByName(AssetEntity, sqliteHelper);
				sqls = new string[]{
					string.Format(SDeleteAlbumLinksSQLOS73,GetPrimaryKeyValue(albumPk, 16),GetPrimaryKeyValue(photoPk, 23)),
					SDeleteAlbumSQL
				};
			}
			// Both statements use the same @id: the album column in the join table and Z_PK in
			// ZGENERICALBUM.
			SqliteParameter[][] parameters = new SqliteParameter[][]{		
				new SqliteParameter[]{
					new SqliteParameter("id", albumId)
				},
				new SqliteParameter[]{
					new SqliteParameter("id", albumId)
				}
			};
			try
			{
				return sqliteHelper.ExecuteTransaction(sqls, parameters);
			}
			catch
			{
				return false;
			}
		}
		/// <summary>
		/// Opens and disposes a helper around the shared overload.
		/// </summary>
		public bool DeleteAlbum(int albumId)
		{
			using(SqliteHelper sqliteHelper = GetSqliteHelper())
			{
				return DeleteAlbum(albumId, sqliteHelper);
			}
		}
		/// <summary>
		/// Creates a user album of kind 1550, which CreateAlbum reads back as Library/Virtual. The
		/// uid comes from CreateNewMaxUid and the id from Z_MAX of GenericAlbumEntity plus one. For
		/// example, Z_MAX 12 gives id 13, and afterwards Z_MAX is written back as 13. The out album
		/// is set before the insert runs, so it is filled even when false is returned.
		/// </summary>
		public bool AddAlbum(string title, out AlbumInfo5 album, SqliteHelper sqliteHelper)
		{
			int id = 0;
			Guid uid;
			CreateNewMaxUid(sqliteHelper, out uid);
			PrimaryKey pkUserAlbum = GetPrimaryKeyByName(GenericAlbumEntity, sqliteHelper);
			DataTable table = sqliteHelper.ExecuteDataTable(SAlbumMaxPkSQL);
			if(pkUserAlbum != null)
			{
				id = pkUserAlbum.max + 1;
			}
			// A missing counter row leaves id at 0, so the first album then gets id 1.
			if(id == 0)
			{
				id = 1;
			}
			AlbumInfo5 newalbum = new AlbumInfo5(id, AlbumCategory.Library, AlbumKind.Virtual, title, 0, -1, uid.ToByteArray());
			newalbum.kind = 1550;
			album = newalbum;
			string[] sqls = new string[]{SAddAlbumSQL};
			SqliteParameter parameter = null;
			// The uid parameter must match the stored form that CreateAlbum reads back: raw bytes
			// below major 8, the ConvertUid string from 8 on.
			if(osVersion.Major < 8)
			{
				parameter = new SqliteParameter("uid", uid.ToByteArray());
			}
			else
			{
				parameter = new SqliteParameter("uid", ConvertUid(uid.ToByteArray()));
			}
			SqliteParameter[][] parameters = new SqliteParameter[][]{		
				new SqliteParameter[]{
					new SqliteParameter("id", id),
					new SqliteParameter(SqlField.Kind, 1550),
					new SqliteParameter(DbType.Int32){ ParameterName = SqlField.Photocount, Value = 0 },
					new SqliteParameter(SqlField.Title, title),
					parameter
				}
			};
			try
			{
				bool result = sqliteHelper.ExecuteTransaction(sqls, parameters);
				// The counter is advanced by a separate statement after the insert transaction
				// returns, and only when a Z_PRIMARYKEY row was found.
				if(pkUserAlbum != null)
				{
					pkUserAlbum.max += 1;
					UpdatePkByName(pkUserAlbum, sqliteHelper);
				}
				return result;
			}
			catch
			{
				return false;
			}
		}
		/// <summary>
		/// Both ids must exist; the synthetic SCamera id counts as an existing album. One link row
		/// is inserted in the join table that applies to the OS version. Whether a pair that is
		/// already linked is rejected depends on the table's own constraints, and a throw becomes
		/// false.
		/// </summary>
		public bool AddPhotoToAlbum(int photoId, int albumId, SqliteHelper sqliteHelper)
		{
			if(!CheckAlbumExist(sqliteHelper, albumId) || !CheckPhotoExist(sqliteHelper, photoId))
			{
				return false;
			}
			string[] sqls = null;
			if(osVersion.Major == 5)
			{
				sqls = new string[]{
					SAddAlbumToAlbumPathSQL
				};
			}
			else if(osVersion.Major == 6)
			{
				sqls = new string[]{
					SAddAlbumToAlbumPathSQLOS7
				};
			}
			else if(osVersion.Major == 7)
			{
				sqls = new string[]{
					SAddAlbumToAlbumPathSQLOS71
				};
			}
			else if(osVersion.Major == 8)
			{
				sqls = new string[]{
					SAddAlbumToAlbumPathSQLOS7Dot2
				};
			}
			else
			{
				// For example, Z_SUPER 16 for the album entity and 23 for the asset entity format
				// the statement into the same text as the major 8 constant.
				PrimaryKey albumPk = GetPrimaryKeyByName(AlbumEntity, sqliteHelper);
				PrimaryKey photoPk = GetPrimaryKeyByName(AssetEntity, sqliteHelper);
				sqls = new string[]{					
					string.Format(SAddAlbumToAlbumPathSQLOS73,GetPrimaryKeyValue(albumPk, 16),GetPrimaryKeyValue(photoPk, 23))
				};
			}

			SqliteParameter[][] parameters = new SqliteParameter[][]{
				new SqliteParameter[]{
					new SqliteParameter("albumid",albumId),
					new SqliteParameter("photoid",photoId)
				}
			};

			try
			{
				return sqliteHelper.ExecuteTransaction(sqls, parameters);
			}
			catch
			{
				return false;
			}
		}
		/// <summary>
		/// Removes only the link row for this pair, after both existence checks; the asset row and
		/// any other links stay.
		/// </summary>
		public bool RemovePhotoFromAlbum(int photoId, int albumId, SqliteHelper sqliteHelper)
		{
			if(!CheckAlbumExist(sqliteHelper, albumId) || !CheckPhotoExist(sqliteHelper, photoId))
			{
				return false;
			}
			string[] sqls;
			if(osVersion.Major == 5)
			{
				sqls = new string[]{
					SDeletePhotoFromAlbumPathSQL
				};
			}
			else if(osVersion.Major == 6)
			{
				sqls = new string[]{
					SDeletePhotoFromAlbumPathSQLOS7
				};
			}
			else if(osVersion.Major == 7)
			{
				sqls = new string[]{
					SDeletePhotoFromAlbumPathSQLOS71
				};
			}
			else if(osVersion.Major == 8)
			{
				sqls = new string[]{
					SDeletePhotoFromAlbumPathSQLOS7Dot2
				};
			}
			else
			{
				PrimaryKey albumPk = GetPrimaryKeyByName(AlbumEntity, sqliteHelper);
				PrimaryKey photoPk = GetPrimaryKeyByName(AssetEntity, sqliteHelper);
				sqls = new string[]{					
					string.Format(SDeletePhotoFromAlbumPathSQLOS73,GetPrimaryKeyValue(albumPk, 16),GetPrimaryKeyValue(photoPk, 23))
				};
			}

			SqliteParameter[][] parameters = new SqliteParameter[][]{
				new SqliteParameter[]{
					new SqliteParameter("albumid",albumId),
					new SqliteParameter("photoid",photoId)
				}
			};

			try
			{
				return sqliteHelper.ExecuteTransaction(sqls, parameters);
			}
			catch
			{
				return false;
			}
		}
		#endregion

		#region 照片
		/// <summary>
		/// The id is random from IOSUtils.GenerateRandomIntId and the method always reports
		/// success; nothing here checks the id against existing rows.
		/// </summary>
		public bool CreateNewId(out int photoId)
		{
			photoId = IOSUtils.GenerateRandomIntId();

			return true;
		}
		/// <summary>
		/// Inserts one asset row with saved type 256 (read back as Library), kind 0 (read back as
		/// Photo) and complete 0. The same now value is used for modification date, creation date
		/// and sort token, so the new photo sorts by when it was added. The returned PhotoInfo5 has
		/// empty name and path because no file columns are written, and it is built before the
		/// insert, so it exists even when false is returned.
		/// </summary>
		public bool AddPhoto(int id, out PhotoInfo5 photo, SqliteHelper sqliteHelper)
		{			
			Guid uid;
            CreateNewMaxUid(sqliteHelper, out uid);

			string[] sqls = new string[]{SAddPhotoSQL};
			// Converted with IOSUtils.DateTimeTo2001; CreatePhoto reads these columns back with
			// IOSUtils.DateTimeFrom2001.
			long now = IOSUtils.DateTimeTo2001(DateTime.Now);
			SqliteParameter parameter = null;
			if(osVersion.Major < 8)
			{
				parameter = new SqliteParameter("uid", uid.ToByteArray());
			}
			else
			{
				parameter = new SqliteParameter("uid", ConvertUid(uid.ToByteArray()));
			}
			SqliteParameter[][] parameters = new SqliteParameter[][]{		
				new SqliteParameter[]{
					new SqliteParameter("id", id),
					new SqliteParameter("savedassetype", 256),
					new SqliteParameter(DbType.Int32){ ParameterName = "complete", Value = 0 },
					new SqliteParameter(DbType.Int32){ ParameterName = SqlField.Kind, Value = 0 },
					new SqliteParameter(DbType.Int32){ ParameterName = SqlField.ThumbnailIndex, Value = 0 },
					new SqliteParameter(SqlField.Modifydate, now),
					new SqliteParameter(SqlField.Createdate, now),
					new SqliteParameter(SqlField.Sorttoken, now),
					parameter
				}
			};

			photo = new PhotoInfo5(id, string.Empty,string.Empty,
									uid.ToByteArray(), DateTime.Now, PhotoType.Photo);
			try
			{
				bool result = sqliteHelper.ExecuteTransaction(sqls, parameters);
				return result;
			}
			catch
			{
				return false;
			}
		}
		public bool DeletePhoto(int id, SqliteHelper sqliteHelper)
		{
			if(!CheckPhotoExist(sqliteHelper, id))
			{
				return false;
			}
			string[] sqls; 
			if(osVersion.Major == 5)
			{
				sqls = new string[]{
					SDeleteAlbumPathSQL,
					SDeletePhotoSQL
				};
			}
			else if(osVersion.Major == 6)
			{
				sqls = new string[]{
					SDeleteAlbumPathSQLOS7,
					SDeletePhotoSQL
				};
			}
			else if(osVersion.Major == 7)
			{
				sqls = new string[]{
					SDeleteAlbumPathSQLOS71,
					SDeletePhotoSQL
				};
			}
			else if(osVersion.Major == 8)
			{
				sqls = new string[]{
					SDeleteAlbumPathSQLOS7Dot2,
					SDeletePhotoSQL
				};
			}
			else
			{
				// With supers 16 and 23 the format gives "delete from [Z_16ASSETS] where
				// [Z_23ASSETS] = @id", the major 8 statement without table prefixes.
				PrimaryKey albumPk = GetPrimaryKeyByName(AlbumEntity, sqliteHelper);
				PrimaryKey photoPk = GetPrimaryKeyByName(AssetEntity, sqliteHelper);
				sqls = new string[]{
					string.Format(SDeleteAlbumPathSQLOS73,GetPrimaryKeyValue(albumPk, 16),GetPrimaryKeyValue(photoPk, 23)),
					SDeletePhotoSQL
				};
			}
			SqliteParameter[][] parameters = new SqliteParameter[][]{		
				new SqliteParameter[]{
					new SqliteParameter("id", id)
				},
				new SqliteParameter[]{
					new SqliteParameter("id", id)
				}
			};
			try
			{
				return sqliteHelper.ExecuteTransaction(sqls, parameters);
			}
			catch
			{
				return false;
			}
		}
		/// <summary>
		/// SCamera is accepted without a query because the root album has no row.
		/// </summary>
		private bool CheckAlbumExist(SqliteHelper sqliteHelper, int albumId)
		{
			if(albumId == SCamera)
			{
				return true;
			}
			DataTable albumTable = sqliteHelper.ExecuteDataTable(SAlbumByIdSQL,
				new SqliteParameter("id", albumId));
			if(albumTable.Rows.Count > 0)
			{
				return true;
			}
			return false;
		}
		/// <summary>
		/// Reuses the full photo query by Z_PK; a match is any returned row.
		/// </summary>
		private bool CheckPhotoExist(SqliteHelper sqliteHelper, int photoId)
		{
			DataTable albumTable = sqliteHelper.ExecuteDataTable(SPhotoByIdSQL,
				new SqliteParameter("id", photoId));
			if(albumTable.Rows.Count > 0)
			{
				return true;
			}
			return false;
		}
		public string DBPath
		{
			get { return dbPath; }
		}


		/// <summary>
		/// Opens and disposes a helper around the shared overload.
		/// </summary>
		public PhotoInfo5[] GetPhotos(int albumId)
		{
			using(SqliteHelper sqliteHelper = GetSqliteHelper())
			{
				return GetPhotos(albumId, sqliteHelper);
			}
		}

		/// <summary>
		/// SCamera returns every saved type 256 asset. For other ids the join table numbers always
		/// come from Z_PRIMARYKEY, even for majors 5 to 7. Only major 8 adds the filters for a
		/// non-null filename and an untrashed state. A SqliteException or FormatException is logged
		/// and yields an empty array; other exceptions propagate.
		/// </summary>
		public PhotoInfo5[] GetPhotos(int albumId, SqliteHelper sqliteHelper)
		{
			DataTable photoInfoTable = null;
			try
			{
				if (albumId == SCamera)
				{
					photoInfoTable = sqliteHelper.ExecuteDataTable(SPhotoSreenshotSQL);
				}
				else if (osVersion.Major == 8)
				{
					// Falls back to 16 and 23 when the entity rows are missing.
					PrimaryKey albumPk = GetPrimaryKeyByName(AlbumEntity, sqliteHelper);
					PrimaryKey photoPk = GetPrimaryKeyByName(AssetEntity, sqliteHelper);
					string photoInAlbumSql = string.Format(SPhotoByAlbumKindSQL, GetPrimaryKeyValue(albumPk, 16), GetPrimaryKeyValue(photoPk, 23));
					photoInfoTable = sqliteHelper.ExecuteDataTable(photoInAlbumSql, new SqliteParameter("id", albumId));
				}
				else
				{
					PrimaryKey albumPk = GetPrimaryKeyByName(AlbumEntity, sqliteHelper);
					PrimaryKey photoPk = GetPrimaryKeyByName(AssetEntity, sqliteHelper);
					string photoInAlbumSql = string.Format(SPhotoByAlbumSQL, GetPrimaryKeyValue(albumPk, 16), GetPrimaryKeyValue(photoPk, 23));
					photoInfoTable = sqliteHelper.ExecuteDataTable(photoInAlbumSql, new SqliteParameter("id", albumId));
				}
			}
			catch(System.FormatException e)
			{
				Loger.WriteLine(string.Format("convert error{0}", e), LogerLevel.Warn);
			}
			catch(Mono.Data.Sqlite.SqliteException e)
			{
				Loger.WriteLine(string.Format("query sql exception {0}",e),LogerLevel.Warn);
				photoInfoTable = null;
			}
			
			List<PhotoInfo5> photoList = new List<PhotoInfo5>();
			if(photoInfoTable != null)
			{
				// Every returned row is added; a row whose id reads as int.MinValue is added as
				// null, because that is what CreatePhoto returns for it.
				foreach(DataRow row in photoInfoTable.Rows)
				{
					PhotoInfo5 newPhoto = CreatePhoto(row);
					photoList.Add(newPhoto);
				}
			}
			return photoList.ToArray();
		}
		/// <summary>
		/// The enum value is cast to int and bound as ZSAVEDASSETTYPE; results are ordered by uid,
		/// not by sort token. Query errors of the two caught kinds are logged and give an empty
		/// array.
		/// </summary>
		public PhotoInfo5[] GetPhotos(AssetType assetType, SqliteHelper sqliteHelper)
		{
			List<PhotoInfo5> photoList = new List<PhotoInfo5>();
			DataTable photoInfoTable = null;
			try
			{
				photoInfoTable = sqliteHelper.ExecuteDataTable(SPhotoByAssetTypeSQL,
					new SqliteParameter("saveassettype", (int)assetType));
			}
			catch(System.FormatException e)
			{
				Loger.WriteLine(string.Format("convert error{0}", e), LogerLevel.Warn);
			}
			catch(Mono.Data.Sqlite.SqliteException e)
			{
				Loger.WriteLine(string.Format("query sql exception {0}",e),LogerLevel.Warn);
				photoInfoTable = null;
			}
			if(photoInfoTable != null)
			{
				foreach(DataRow row in photoInfoTable.Rows)
				{
					PhotoInfo5 newPhoto = CreatePhoto(row);
					photoList.Add(newPhoto);
				}
			}
			return photoList.ToArray();
		}
		/// <summary>
		/// Opens and disposes a helper around the shared overload.
		/// </summary>
		public PhotoInfo5 GetPhoto(int id)
		{
			using(SqliteHelper sqliteHelper = GetSqliteHelper())
			{
				return GetPhoto(id, sqliteHelper);
			}
		}
		/// <summary>
		/// Opens and disposes a helper around the shared overload.
		/// </summary>
		public PhotoInfo5 GetPhoto(byte[] id)
		{
			using(SqliteHelper sqliteHelper = GetSqliteHelper())
			{
				return GetPhoto(id, sqliteHelper);
			}
		}
		/// <summary>
		/// Returns the first matching row as a PhotoInfo5, or null when nothing matches or the
		/// query throws one of the caught exceptions.
		/// </summary>
		public PhotoInfo5 GetPhoto(int id, SqliteHelper sqliteHelper)
		{
			DataTable photoInfoTable = null;
			try
			{
				photoInfoTable = sqliteHelper.ExecuteDataTable(SPhotoByIdSQL,
													new SqliteParameter("id", id));
			}
			catch(System.FormatException e)
			{
				Loger.WriteLine(string.Format("convert error{0}", e), LogerLevel.Warn);
			}
			catch(Mono.Data.Sqlite.SqliteException e)
			{
				Loger.WriteLine(string.Format("query sql exception {0}",e),LogerLevel.Warn);
				photoInfoTable = null;
			}

			if(photoInfoTable != null)
			{
				if(photoInfoTable.Rows.Count > 0)
				{
					DataRow row = photoInfoTable.Rows[0];
					return CreatePhoto(row);
				}
			}
			return null;
		}
		/// <summary>
		/// The uid is bound in the form the OS version stores. A null array or one not 16 bytes
		/// long makes ConvertUid throw from major 8 on; that is logged and gives null.
		/// </summary>
		public PhotoInfo5 GetPhoto(byte[] id, SqliteHelper sqliteHelper)
		{
			DataTable photoInfoTable = null;
			try
			{
				if(osVersion.Major < 8)
					photoInfoTable = sqliteHelper.ExecuteDataTable(SPhotoByUidSQL, 
						new SqliteParameter("id", id) );
				else photoInfoTable = sqliteHelper.ExecuteDataTable(SPhotoByUidSQL, 
						new SqliteParameter("id", ConvertUid(id)));
			}
			catch(ArgumentException e)
			{
				Loger.WriteLine(string.Format("uid error:{0}", e), LogerLevel.Error);
				photoInfoTable = null;
			}
			catch(Mono.Data.Sqlite.SqliteException e)
			{
				Loger.WriteLine(string.Format("query sql exception {0}",e),LogerLevel.Warn);
				photoInfoTable = null;
			}
			if(photoInfoTable != null)
			{
				if(photoInfoTable.Rows.Count > 0)
				{
					DataRow row = photoInfoTable.Rows[0];
					return CreatePhoto(row);
				}
			}
			return null;
		}
		#endregion

		#region 主键相关
		/// <summary>
		/// 获取表主键信息
		/// </summary>
		/// <param name="name">表民</param>
		/// <returns>主键</returns>
		public PrimaryKey GetPrimaryKeyByName(string name, SqliteHelper sqliteHelper)
		{
			// Returns null when no Z_PRIMARYKEY row has this name; callers that build table names
			// then fall back to defaults through GetPrimaryKeyValue.
			DataTable primaryKeyTable = sqliteHelper.ExecuteDataTable(SPkByNameSQL,
				new SqliteParameter("name", name));
			if(primaryKeyTable.Rows.Count > 0)
			{
				DataRow row = primaryKeyTable.Rows[0];
				PrimaryKey primaryKey = CreatePrimaryKey(row);
				return primaryKey;
			}
			return null;
		}
		private bool UpdatePkByName(PrimaryKey primaryKey, SqliteHelper sqliteHelper)
		{
			// True only if the update matched at least one row by Z_ENT.
			int count = sqliteHelper.ExecuteNonQuery(SUpdatePkByNameSQL,
				new SqliteParameter("id", primaryKey.id),
				new SqliteParameter("name", primaryKey.name),
				new SqliteParameter("max", primaryKey.max),
				new SqliteParameter("super", primaryKey.super));
			return count>0;
		}
		/// <summary>
		/// 生成最大的未存储的UID(与数据库用户相册和图片同级的上一个uid)
		/// </summary>
		/// <param name="sqliteHelper"></param>
		/// <param name="uid"></param>
		private void CreateNewMaxUid(SqliteHelper sqliteHelper, out Guid uid)
		{
			//photos:最大uid与最大默认相册的uid和上一个uid有关
			byte[] uidphotos = null;
			// Finds the highest uid among user albums (kind 1550). An aggregate over no rows still
			// returns one row with NULL columns; if CreateAlbum then sees the id as int.MinValue
			// it returns null and no album uid is taken.
			DataTable table = sqliteHelper.ExecuteDataTable(SAlbumMaxUidSQL,
				new SqliteParameter("kind", 1550));
			if(table != null)
			{
				if(table.Rows.Count > 0)
				{
					AlbumInfo5 album = null;
					DataRow row = table.Rows[0];
					album = CreateAlbum(row);
					if(album != null)
					{
						uidphotos = album.UidData;
					}
				}
			}
			try
			{
				// Finds the highest uid among saved type 256 assets. If this query throws
				// FormatException, table still holds the album result from above.
				table = sqliteHelper.ExecuteDataTable(SMaxPhotoUidSQL);
			}
			catch(System.FormatException e)
			{
				Loger.WriteLine(string.Format("convert error{0}", e), LogerLevel.Warn);
			}
			if(table != null)
			{
				if(table.Rows.Count > 0)
				{
					DataRow row = table.Rows[0];
					PhotoInfo5 photo = CreatePhoto(row);
					if(photo != null)
					{
						// The photo uid replaces the album uid when there is no album uid, or when
						// IOSUtils.CompareGuid returns true for the photo uid against it.
						if(uidphotos == null
							|| (uidphotos != null && IOSUtils.CompareGuid(photo.UidData, uidphotos)))
						{
							uidphotos = photo.UidData;
						}
					}
				}
			}
			// With no uid from either source the fixed defaultHeadUid is used; otherwise the
			// winner is passed through IOSUtils.IncreaseGuid.
			if(uidphotos == null)//没有照片时
			{
				uid = defaultHeadUid;
			}
			else
			{
				uid = IOSUtils.IncreaseGuid(uidphotos);
			}
		}
		/// <summary>
		/// 通过DataRow创建相册对象
		/// </summary>
		/// <param name="row"></param>
		/// <returns></returns>
		private AlbumInfo5 CreateAlbum(DataRow row)
		{
			// Returns null when the id column reads as int.MinValue, which is also how aggregate
			// rows over empty tables are skipped.
			int id = IOSUtils.SafeGetInt(row, SqlField.Id);
			if(id == int.MinValue)
			{
				return null;
			}
			string title = IOSUtils.SafeGetStr(row, SqlField.Title);
			int kind = IOSUtils.SafeGetInt(row, SqlField.Kind);
			int count = IOSUtils.SafeGetInt(row, SqlField.Photocount);
			int pid = IOSUtils.SafeGetInt(row, SqlField.Keyphoto);
			byte[] uid = null;
			// Below major 8 the uid is a blob; from 8 on it is a dashed hex string turned back
			// into bytes by HexUidToByte.
			if(osVersion.Major < 8)
			{
				uid = IOSUtils.SafeGetBuffer(row, SqlField.Uid);
			}
			else
			{
				uid = HexUidToByte(IOSUtils.SafeGetStr(row, SqlField.Uid));
			}
			AlbumKind albumKind = AlbumKind.Virtual;
			AlbumCategory categoty = AlbumCategory.Library;
			// Kinds 1550, 1551 and 15 map to Library/Virtual, 2 to Camera/Virtual, 1500 to
			// Stream/Real and 1000 to Camera/Real. Any other kind becomes category None, which
			// GetAlbums drops.
			switch(kind)
			{
				case 1550:
				case 1551:
				case 15:
					categoty = AlbumCategory.Library;
					albumKind = AlbumKind.Virtual;
					break;
				case 2:
					categoty = AlbumCategory.Camera;
					albumKind = AlbumKind.Virtual;
					break;
				case 1500:
					categoty = AlbumCategory.Stream;
					albumKind = AlbumKind.Real;
					break;
				case 1000:
					categoty = AlbumCategory.Camera;
					albumKind = AlbumKind.Real;
					break;
				default:
					categoty = AlbumCategory.None;
					break;
			}
			// A missing key photo id (int.MinValue) is stored as -1.
			AlbumInfo5 album = new AlbumInfo5(id, categoty, albumKind,
				title, count, pid != int.MinValue ? pid : -1/*kc pid 不可能为 int.MinValue*/, 
				uid);
			return album;
		}

		/// <summary>
		/// 通过DataRow创建照片对象
		/// </summary>
		/// <param name="row"></param>
		/// <returns></returns>
		private PhotoInfo5 CreatePhoto(DataRow row)
		{
			// Returns null when the id column reads as int.MinValue.
			int id = IOSUtils.SafeGetInt(row, SqlField.Id);
			if(id == int.MinValue)
			{
				return null;
			}
			int kind = IOSUtils.SafeGetInt(row, SqlField.Kind);
			string dir = IOSUtils.SafeGetStr(row, SqlField.Dir);
			string filename = IOSUtils.SafeGetStr(row, SqlField.Filename);
			// The display name is the file name without its extension, for example IMG_0001.JPG
			// gives IMG_0001, or the id as text when there is no file name.
			string filenameEvent = id.ToString();
			if (!string.IsNullOrEmpty(filename))
			{
				filenameEvent = Path.GetFileNameWithoutExtension(filename);
			}
			int savedAssetType = IOSUtils.SafeGetInt(row, SqlField.Savedassetype);
			int thumbnailindex = IOSUtils.SafeGetInt(row, SqlField.ThumbnailIndex);
			long size = IOSUtils.SafeGetLong(row, "size");
			size = size != long.MinValue ? size : 0;//有的相册没有照片，所以 size == null

			object objdatecreated = row[SqlField.Datecreated];
			// The query's ROUND returns a double, so the value is unboxed as double and then
			// truncated to long before conversion; a NULL date becomes DateTime.Now.
			DateTime datecreated = (objdatecreated != null && objdatecreated != DBNull.Value) ? IOSUtils.DateTimeFrom2001((long)(double)objdatecreated) : DateTime.Now;

			object objmodifyDate = row[SqlField.Datemodifyed];
			DateTime modifydate = (objmodifyDate != null && objmodifyDate != DBNull.Value) ? IOSUtils.DateTimeFrom2001((long)(double)objmodifyDate) : DateTime.Now;


			byte[] uidbuf = null;
			if(osVersion.Major < 8)
			{
				uidbuf = IOSUtils.SafeGetBuffer(row, SqlField.Uid);
			}
			else
			{
				uidbuf = HexUidToByte(IOSUtils.SafeGetStr(row, SqlField.Uid));
			}

			AlbumCategory category = AlbumCategory.None;
			// Saved type 3 is Camera, 2 and 4 are Stream, 256 is Library, and anything else stays
			// None.
			switch(savedAssetType)
			{
				case 3:
					category = AlbumCategory.Camera;
					break;
				case 2:
				case 4:
					category = AlbumCategory.Stream;
					break;
				case 256:
					category = AlbumCategory.Library;
					break;
			}
			// Kind 1 is read as video and every other kind as photo; the full path joins the
			// directory and file name through IOSUtils.PathCombile.
			PhotoInfo5 photo = new PhotoInfo5(id, filenameEvent,
				IOSUtils.PathCombile(dir, filename), uidbuf, category, datecreated,
				kind == 1 ? PhotoType.Video : PhotoType.Photo, size);
			photo.thumbnailindex = thumbnailindex;
			photo.modifydate = modifydate;
			return photo;
		}
		/// <summary>
		/// 通过DataRow创建表主键对象
		/// </summary>
		/// <param name="row"></param>
		/// <returns></returns>
		private PrimaryKey CreatePrimaryKey(DataRow row)
		{
			// Copies the four Z_PRIMARYKEY columns as read, without validating them.
			int id = IOSUtils.SafeGetInt(row, SqlField.Id);
			string name = IOSUtils.SafeGetStr(row, SqlField.Name);
			int super = IOSUtils.SafeGetInt(row, SqlField.Super);
			int max = IOSUtils.SafeGetInt(row, SqlField.Max);
			PrimaryKey pk = new PrimaryKey();
			pk.id = id;
			pk.max = max;
			pk.name = name;
			pk.super = super;
			return pk;
		}
		/// <summary>
		/// Returns Z_SUPER, not Z_MAX, because that column gives the number in the join table
		/// names. The default covers a missing row.
		/// </summary>
		private static int GetPrimaryKeyValue(PrimaryKey pk, int defaultValue)
		{
			if(pk == null)
				return defaultValue;
			return pk.super;
		}
		#endregion

		/// <summary>
		/// Turns 16 bytes into 32 uppercase hex digits in byte order, then adds dashes for an
		/// 8-4-4-4-12 layout. For bytes produced by Guid.ToByteArray, the first three groups
		/// therefore differ in order from Guid.ToString.
		/// </summary>
		public static string ConvertUid(byte[] uid)
		{
			if(uid == null)
			{
				throw new ArgumentNullException("uid");
			}
			if(uid.Length != 16)
			{
				throw new ArgumentException("invalid uid length");
			}
			// Each byte gives two characters, the high nibble first; for example 0xAF gives "AF".
			char[] chars = new char[uid.Length * 2];
			int i = 0;
			for(int c = 0; c < uid.Length * 2; c+=2 )
			{
				byte tempByte = uid[i++];
				chars[c] = ConvertDigit(tempByte / 16);
				chars[c + 1] = ConvertDigit(tempByte % 16);
			}
			StringBuilder sb = new StringBuilder(new string(chars));
			// The dashes go in from the rightmost position leftward, so each earlier index still
			// refers to the undashed string: 20, 16, 12, then 8.
			sb.Insert(20, '-').Insert(16, '-').Insert(12, '-').Insert(8, '-');
			return sb.ToString();
		}
		/// <summary>
		/// Reverses ConvertUid: the dashes are removed and each pair of hex digits is parsed. An
		/// odd trailing digit is ignored, non-hex text throws FormatException, and null or empty
		/// input returns null.
		/// </summary>
		public static byte[] HexUidToByte(string hexUid)
		{
			if(string.IsNullOrEmpty(hexUid))
			{
				return null;
			}
			string tempHex = hexUid.Replace(@"-", string.Empty);
			int numChars = tempHex.Length / 2;
			byte[] byteArry = new byte[numChars];
			for(int i = 0; i < numChars; ++i)
			{
				byteArry[i] = Convert.ToByte(tempHex.Substring(i * 2, 2), 16);
			}
			return byteArry;
		}
		/// <summary>
		/// Maps 0 to 9 onto '0' to '9' and 10 to 15 onto 'A' to 'F'; for example 11 gives 'B'.
		/// Callers pass only nibble values.
		/// </summary>
		private static char ConvertDigit(int i)
		{
			if(i < 10)
			{
				return (char)(i + '0');
			}
			return (char)(i - 10 + 'A');
		}
	}
}
