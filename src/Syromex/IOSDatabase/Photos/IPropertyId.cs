namespace Syromex.IOSDatabase.Photos
{
	/// <summary>
	/// A property is identified by all three together: contact, kind and database id.
	/// </summary>
	public interface IPropertyId
	{
		/// <summary>
		/// 属性所在联系人的ID
		/// </summary>
		int ContactId { get; }
		/// <summary>
		/// 属性类型
		/// </summary>
		PropertyKind Kind { get; }
		/// <summary>
		/// 属性的数据库ID
		/// </summary>
		int Identifier { get; }
	}
}
