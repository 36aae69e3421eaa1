/*
 * Exposes the INode that backs an item through a read-only Data property.
 */
namespace Syromex.iTunes
{
    public interface IItem
    {
        INode Data { get;}
    }
}
