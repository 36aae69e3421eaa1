/*
 * Declares access to a contact database covering stores, properties with their sub-properties,
 * contacts, pictures, groups and property labels, and inherits refresh, sync and read bracketing
 * from IBatchDB. Lookups return objects or arrays directly. Every change, and the count and size
 * queries, returns a bool for success and passes any result out through an out parameter.
 * Properties, contacts and groups are added in two calls: a Begin call that gives an id, then an
 * End call that takes an id and gives fixedId. Pictures have only a Begin call.
 */
using System;

namespace Syromex.IOSDatabase.Photos
{
    public interface IContactDB : IBatchDB
    {
        #region Stores

        IStoreInfo[] GetStores();

        IStoreInfo GetStore(int id);

        bool Clear(IProgress progress);

        /// <summary>
        /// The bool reports success and the count itself comes back through the out parameter;
        /// GetSize works the same way and also reports progress.
        /// </summary>
        bool GetCount(out int count);

        bool GetSize(out long size, IProgress progress);
        #endregion

        #region Propertys

        IProperty[] GetPropertys(int contactId);

        IProperty[] GetPropertys(int contactId, PropertyKind kind);

        IProperty GetProperty(IPropertyId id);

        ISubProperty[] GetSubPropertys(IPropertyId id);

        ISubProperty GetSubProperty(IPropertyId propertyId, SubPropertyKind kind);

        bool DeleteProperty(IPropertyId id, IProgress progress);

        bool EditProperty(IProperty property, IProgress progress);

        bool BeginAddProperty(int contactId, PropertyKind propertyKind, out IPropertyId id);

        bool EndAddProperty(IPropertyId id, out IPropertyId fixedId);

        bool AddSubProperty(IPropertyId propertyId, SubPropertyKind kind, out ISubProperty property);

        bool DeleteSubProperty(IPropertyId id, SubPropertyKind kind, IProgress progress);

        bool EditSubProperty(ISubProperty subProperty, IProgress progress);
        #endregion

        #region Contacts

        IContactInfo[] GetContacts();
        IContactInfo GetContact(int id);

        bool EditContact(IContactInfo contact, IProgress progress);

        bool DeleteContact(int contactId, IProgress progress);

        bool BeginAddContact(int storeId, out int id);

        bool EndAddContact(int id, out int fixedId);
        #endregion

        #region Pictures

        /// <summary>
        /// Looked up by contact id, while DeletePicture takes a picture id.
        /// </summary>
        IPictureInfo GetPicture(int conatctId);

        bool EditPicture(IPictureInfo pictureInfo, IProgress progress);

        bool DeletePicture(int pictureId, IProgress progress);

        bool BeginAddPicture(int contactId);
        #endregion

        #region Groups

        IContactGroupInfo[] GetGroups();

        IContactGroupInfo GetGroup(int id);

        /// <summary>
        /// Members come back as bare int ids rather than contact objects.
        /// </summary>
        int[] GetGroupMembers(int id);

        bool AddGroupMember(int groupId, int memberId, IProgress progress);

        bool RemoveGroupMember(int groupId, int memberId, IProgress progress);

        bool EditGroup(IContactGroupInfo group, IProgress progress);
        
        /// <summary>
        /// Unlike the other deletes here, this takes no IProgress.
        /// </summary>
        bool DeleteGroup(int id);

        bool BeginAddGroup(int storeId, out int id);

        bool EndAddGroup(int id, out int fixedId);
        #endregion

        #region Property Labels
        IPropertyLabel[] GetPropertyLabels();

        IPropertyLabel GetPropertyLabel(string name);

        bool AddPropertyLabel(string name, out IPropertyLabel label);

        bool EditPropertyLabel(IPropertyLabel label, IProgress progress);

        bool DeletePropertyLabel(string name, IProgress progress);
        #endregion
    }
}
