/*
 * Declares Assign from an untyped source, and a generic typed form.
 */
namespace ZALRELIN.Device
{
	public interface IMobileAssignable
	{
		void Assign(object source);
	}

	public interface IMobileAssignable<T>
	{
		void Assign(T source);
	}
}
