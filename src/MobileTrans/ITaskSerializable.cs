/*
 * Tasks save to and load from an XML element, reporting success.
 */
using System.Xml;

namespace MobileTrans
{
	public interface ITaskSerializable
	{
		bool Load(XmlElement node);
		bool Save(XmlElement node);
	}
}
