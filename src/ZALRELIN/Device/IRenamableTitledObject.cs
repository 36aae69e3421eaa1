/*
 * Declares a single settable Title string, for objects whose title can change.
 */
namespace ZALRELIN.Device
{
	public interface IRenamableTitledObject
	{
		string Title { get; set; }
	}
}
