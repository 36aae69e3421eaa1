namespace ZALRELIN.Device.iTunesBackupDevice
{
    /// <summary>
    /// A store of the backup's address book (ABStore): the phone itself or a synced account.
    /// </summary>
    internal class ContactAccount : IContactAccount
    {
        /// <summary>
        /// The store's row id, which contacts and groups name as StoreID.
        /// </summary>
        public int ID { get; set; }

        public string Name { get; set; }

        public string Type { get; set; }

        public AccountKind Kind { get; set; }

        public bool CanAdd { get; set; }
    }
}
