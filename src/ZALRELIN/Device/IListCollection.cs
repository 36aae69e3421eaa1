/*
 * Declares a non-generic list subset over ICollection with size and read-only flags, clearing,
 * search, removal and a read-only indexer, without Add or Insert.
 */
using System.Collections;

namespace ZALRELIN.Device
{
	/// <summary>
	/// Description of IListCollection.
	/// </summary>
	public interface IListCollection: ICollection
	{
		bool IsFixedSize { get; }

		bool IsReadOnly { get; }

		void Clear();

		bool Contains(object value);

		int IndexOf(object value);
		
		void Remove(object value);

		void RemoveAt(int index);

		object this[int index] {get; }
	}
}
