/*
 * Declares device-side path joining and the directory separator character.
 */
namespace ZALRELIN.Device
{
	public interface IDevicePath
	{
		string Combine(string path1, string path2);
		
		char DirectorySeparatorChar { get; }
	}
}
