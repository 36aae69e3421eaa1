/*
 * Lists the kinds of backup source the app can read, each tagged with a DescriptionAttribute
 * string that code can look up to label it.
 */
using System.ComponentModel;

namespace MobileTrans
{
	public enum BackupFileType
	{               
        [DescriptionAttribute("INF_TransBackup")]
	    SyroMex,
        [DescriptionAttribute("INF_BlackBerryBackup")]
	    BlackBerry,
        [DescriptionAttribute("INF_iTunesBackup")]
	    iTunesBackup,
        [DescriptionAttribute("iTunesMusic")]
        iTunesMusic,
        [DescriptionAttribute("MobileGo")]
	    MobileGo,
        [DescriptionAttribute("iCloud")]
	    iCloud        
	}
	
	
}
