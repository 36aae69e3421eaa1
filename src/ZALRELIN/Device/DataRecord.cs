using System;

namespace ZALRELIN.Device
{
	/// <summary>
	/// The fields of a data item; a clone is the item's original or edit copy.
	/// </summary>
	public class DataRecord : ICloneable
	{
		public virtual object Clone()
		{
			return this.MemberwiseClone();
		}
	}
}
