namespace Syromex.IOSDatabase.Photos
{
	/// <summary>
	/// 属性信息
	/// </summary>
	public interface IProperty
	{
		/// <summary>
		/// 属性的通用标识
		/// </summary>
		IPropertyId Id { get; }
		/// <summary>
		/// 自定义属性类型名称，当该属性的类型为Custom时有效
		/// </summary>
		string Label { get; set; }
		/// <summary>
		/// 是否属于在属性头部的第一个属性， 该参数只在属性不可设置为多个的情况下使用
		/// </summary>
		int Primary { get; set; }
	}
}
