/*
 * Extends IProperty with a read-write string value for text-like properties.
 */
namespace Syromex.IOSDatabase.Photos
{
	/// <summary>
	/// 字符串及同载类型的属性信息
	/// </summary>
	public interface IStringProperty : IProperty
	{
		string Value { get; set; }
	}
}
