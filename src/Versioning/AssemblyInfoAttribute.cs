/*
 * Defines an internal attribute that takes one string, which its constructor does not store.
 */
using System;

namespace Versioning
{
	internal class AssemblyInfoAttribute : Attribute
	{
		public AssemblyInfoAttribute( string str )
		{
		}
	}
}
