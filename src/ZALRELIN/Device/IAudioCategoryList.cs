/*
 * Audio category list; Find matches by title, and Remove returns nothing, unlike the other lists
 * here.
 */
namespace ZALRELIN.Device
{
    public interface IAudioCategoryList : System.Collections.ICollection, System.Collections.IEnumerable
    {
        bool Contains(IAudioCategory value);
        void Clear();
        void Remove(IAudioCategory value);
        void RemoveAt(int index);
        IAudioCategory Find(string title);
        IAudioCategory this[int index] { get; }
    }
}
