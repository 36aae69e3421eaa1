/*
 * A settable string part, typed by Kind, of the property identified by PropertyId.
 */
namespace Syromex.IOSDatabase.Photos
{
	/// <summary>
	/// 子属性信息
	/// </summary>
	public interface ISubProperty
	{
		IPropertyId PropertyId { get; }
		SubPropertyKind Kind { get; }
		string Value { get; set; }
	}
}
