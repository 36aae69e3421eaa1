// The program's own table of encoded strings is not in the project, and its strings are not decoded:
// this class holds no text and decodes nothing. Each id gives a placeholder made from the id alone.
namespace AssemblyLoader
{
	internal static class ResourceStringTable
	{
		internal static string ReadEncodedString (int id)
		{
			return "res#" + id;
		}
	}
}
