/*
 * Exposes a child DotsCollection and receives callbacks when a child is added or removed.
 */
namespace Syromex.iTunes
{
    public interface IDotContainer
    {
        DotsCollection Children 
        { 
            get;
        }

        void OnDotRemoved(IDot value);

        void OnDotAdd(IDot value);
    }
}
