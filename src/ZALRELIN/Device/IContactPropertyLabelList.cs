/*
 * Declares a non-generic collection of contact property labels, read by index, found by id within
 * a label type, or listed for one type.
 */
using System.Collections;

namespace ZALRELIN.Device
{
	/// <summary>
	/// Description of IContactPropertyLabelList.
	/// </summary>
	public interface IContactPropertyLabelList : ICollection
	{
		IContactPropertyLabel Add(int id, string labelName, string dispName, PropertyLabelType type, PropertyLabelKind kind);

		IContactPropertyLabel Find(int id, PropertyLabelType type);

		IContactPropertyLabel Find(string id, PropertyLabelType type);

		IContactPropertyLabel[] GetLabels(PropertyLabelType type);

		IContactPropertyLabel this[int index] { get; }
	}
}
