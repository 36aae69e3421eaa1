/*
 * Reports a wipe moving from OldStep to Step; both are fixed at construction.
 */
using System;

namespace ZALRELIN.Device
{
	public class WipeStepChangedEventArgs : EventArgs
	{
		public WipeStepChangedEventArgs(WipeStep oldStep, WipeStep step)
		{
			OldStep = oldStep;
			Step = step;
		}

		public WipeStep OldStep { get; private set; }

		public WipeStep Step { get; private set; }
	}
}
