/*
 * Declares contact types: an interface that replaces one property id with another, the label kinds
 * for contact values, and the contact record kinds.
 */
namespace ZALRELIN.Device.iCloudBackup
{
    interface IContactPropertyCollection
    {
        void UpdateId(int oldid, int newid);
    }

	/// <summary>
	/// Property value type
	/// </summary>
	internal enum ContactLabelType
	{
		Unknown = -1,
		/// <summary>
		/// None equals Unknown (-1), so Other, the next implicit member, takes -1 + 1 = 0, and Home
		/// takes 1.
		/// </summary>
		None = Unknown,
		Other, Home, Work, Mobile, Main, Homefax, Workfax, Otherfax, Pager, HomePage, Anniversary, Birthday,
		iPhone, AssistantPhone, Radio, AIM, MSN, Yahoo, ICQ, Jabber, QQ, Skype, GoogleTalk, Facebook, Gadu, IM
	}

}

namespace ZALRELIN.Device.iCloudBackup.Common
{
    /// <summary>
    /// Represents contact record type
    /// </summary>
    internal enum ContactRecordType
    {
        Contact = 0,
        Group = 1,
        EmailAddress = 2,
        PhoneNumber = 3,
        StreetAddress = 4,
        Url = 5,
        RelatedName = 6,
        IM = 7,
        Date = 8,
        Unknown = 9
    }
}
