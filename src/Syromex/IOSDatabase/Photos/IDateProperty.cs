/*
 * Adds a settable DateTime value to the shared IProperty fields.
 */
using System;

namespace Syromex.IOSDatabase.Photos
{
	/// <summary>
	/// 时间类型属性的读取
	/// </summary>
	public interface IDateProperty : IProperty
	{
		DateTime Value { get; set; }
	}
}
