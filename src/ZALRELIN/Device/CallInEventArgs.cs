/*
 * Carries an incoming call's number and caller name to handlers; both are fixed at construction.
 */
using System;

namespace ZALRELIN.Device
{
	/// <summary>
	/// An incoming call.
	/// </summary>
	public class CallInEventArgs : EventArgs
	{
		public CallInEventArgs(string number, string name)
		{
			Number = number;
			Name = name;
		}

		public string Number { get; private set; }

		public string Name { get; private set; }
	}
}
