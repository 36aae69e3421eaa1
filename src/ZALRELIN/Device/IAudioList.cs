/*
 * Audio list; Add takes a destination file name and an optional category, and Find matches either
 * a path or an object id.
 */
namespace ZALRELIN.Device
{
    public interface IAudioList : System.Collections.ICollection, System.Collections.IEnumerable
    {
        IAudio Add(string destFileName);
        IAudio Add(string destFileName, MediaCategoryType category);
        IAudio Find(string path);
        IAudio Find(object id);
        bool Contains(IAudio value);
        void Clear();
        bool Remove(IAudio value);
        void RemoveAt(int index);
        IAudio this[int index] { get; }
    }
}
