/*
 * Declares a generic IList of contact properties that adds creation, lookup by int id, and
 * accepting or rejecting changes.
 */
using System.Collections.Generic;

namespace ZALRELIN.Device
{
	/// <summary>
	/// Description of IContactPropertyList.
	/// </summary>
	public interface IContactPropertyList<T>: IList<T>
		where T:IContactProperty
	{
		T Add();

		T Find(int id);

		void AcceptChanges();

		void RejectChanges();
	}
}
