/*
 * Declares a read-only contact property label with an int id, two name strings, a label type and a
 * kind.
 */
namespace ZALRELIN.Device
{
	/// <summary>
	/// Description of IContactPropertyLabel.
	/// </summary>
	public interface IContactPropertyLabel  
	{
		int Id {get;}
		
		string Name {get;}
		
		string LabelName {get;}

		PropertyLabelType LabelType {get;}
		
		PropertyLabelKind Kind {get;}
	}
}
