namespace ZALRELIN.Device.iCloudBackup
{
    /// <summary>
    /// A downloaded file of the backup's FileList: its name on the phone, whether it is in the
    /// camera roll, and where it lies on this computer.
    /// </summary>
    public class PBFileRecord
    {
        public string name;
        public bool isPhoto;
        public string localfilepath;
    }
}
