/*
 * Publishes each property list of the contact through its interface type. Every read returns the
 * same list instance, so items added through a getter stay with the contact.
 */
namespace ZALRELIN.Device.BlackBerry10
{
    partial class Contact
    {
        public IContactGroupPropertyList Groups
        {
            get { return groups; }
        }

        public IContactNormalPropertyList Emails
        {
            get { return emails; }
        }

        /// <summary>
        /// Backed by the numbers field.
        /// </summary>
        public IContactNormalPropertyList PhoneNumbers
        {
            get { return numbers; }
        }

        public IContactIMPropertyList IMAddresses
        {
            get { return ims; }
        }

        public IContactAddressPropertyList Addresses
        {
            get { return addresses; }
        }

        public IContactOrganizationPropertyList Organizations
        {
            get { return organizations; }
        }

        /// <summary>
        /// Backed by the same list type as Emails and Sips.
        /// </summary>
        public IContactNormalPropertyList Websites
        {
            get { return websites; }
        }

        /// <summary>
        /// Nicknames and Notes are unnamed text lists, so items are added by value alone.
        /// </summary>
        public IContactStringPropertyList NickNames
        {
            get { return nicknames; }
        }

        public IContactStringPropertyList Notes
        {
            get { return notes; }
        }

        public IContactDatePropertyList Dates
        {
            get { return dates; }
        }

        /// <summary>
        /// Backed by the sip field.
        /// </summary>
        public IContactNormalPropertyList Sips
        {
            get { return sip; }
        }
    }
}
