/*
 * A read-only view of an account: its id, name, service and StoreType.
 */
using System;

namespace Syromex.IOSDatabase.Photos
{
	/// <summary>
	/// 账户(Store)信息
	/// </summary>
	public interface IStoreInfo
	{
		int Id { get; }
		string Name { get; }
		string Service { get; }
		StoreType Type { get; }
	}
}
