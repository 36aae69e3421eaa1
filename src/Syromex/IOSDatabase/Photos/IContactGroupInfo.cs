/*
 * Describes a contact group: fixed Id and StoreId, editable Name and Note.
 */
namespace Syromex.IOSDatabase.Photos
{
    public interface IContactGroupInfo
    {
        #region Propertys

        int Id { get; }

        int StoreId { get; }

        string Name { get; set; }

        string Note { get; set; }

        #endregion
    }
}
