/*
 * Cloneable contact property keyed by an integer id, adding no members.
 */
using System;

namespace ZALRELIN.Device
{
	public interface IContactProperty : ICloneable, IIntIdKeyDataItem, IDataItem
	{
	}
}
