/*
 * Declares an internal attribute whose string constructor argument is accepted and discarded.
 */
using System;
using System.Drawing.Imaging;

using System.Runtime.CompilerServices;
using System.Security.Permissions;

namespace A
{
	internal class AssemblyInfoAttribute : Attribute
	{
		public AssemblyInfoAttribute (string str)
		{
		
		}
	}
}
