namespace ZALRELIN.Device
{
	/// <summary>
	/// A contact's name parts. Full is the stored full name, or the parts joined when none is stored.
	/// </summary>
	public struct ContactName
	{
		public string First;
		public string Middle;
		public string Last;
		public string FullInternal;

		public string Full
		{
			get
			{
				if (!string.IsNullOrEmpty(FullInternal))
				{
					return FullInternal;
				}
				return string.Join(" ", new[] { First, Middle, Last }).Replace("  ", " ").Trim();
			}
			set { FullInternal = value; }
		}
	}
}
