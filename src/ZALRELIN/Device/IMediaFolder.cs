/*
 * Declares a syncable media folder keyed by object id, with a path.
 */
namespace ZALRELIN.Device
{
	public interface IMediaFolder: IBaseFolder, IObjectIdKeyDataItem, IMobileItemSync
	{
		string Path { get;}
	}
}
