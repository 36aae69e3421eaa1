using ZALRELIN.Device;

namespace Syromex.IOSDatabase.Photos
{
	/// <summary>
	/// 属性名称信息
	/// </summary>
	public interface IPropertyLabel
	{
		/// <summary>
		/// Label.Label
		/// </summary>
		string LabelName { get; }
		/// <summary>
		/// Label.Value
		/// </summary>
		string Name { get; }
		/// <summary>
		/// The type and kind are read-only, set only when the label is built.
		/// </summary>
		PropertyLabelType LabelType { get; }
		PropertyLabelKind Kind { get; }
	}
}
