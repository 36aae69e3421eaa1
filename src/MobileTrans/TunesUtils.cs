using System;
using System.IO;
using Claunia.PropertyList;

namespace MobileTrans
{
    /// <summary>
    /// iTunes' automatic syncing of a plugged-in iPhone, which would hold the phone while it is
    /// copied: the "dontAutomaticallySyncIPods" setting of iTunes' preferences
    /// (~/Library/Preferences/com.apple.iTunes.plist). Where iTunes has no preferences (it is not
    /// installed) there is no syncing to open or close.
    /// </summary>
    public static class TunesUtils
    {
        const string Key = "dontAutomaticallySyncIPods";

        static string PreferencesPath
        {
            get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "Library/Preferences/com.apple.iTunes.plist"); }
        }

        public static bool IsiTunesAutoSyncOpened()
        {
            NSObject value;
            return File.Exists(PreferencesPath) && (!Read().TryGetValue(Key, out value) || !((NSNumber)value).ToBool());
        }

        public static void CloseiTunesAutoSync()
        {
            Write(true);
        }

        public static void OpeniTunesAutoSync()
        {
            Write(false);
        }

        static NSDictionary Read()
        {
            try
            {
                return File.Exists(PreferencesPath) ? (NSDictionary)PropertyListParser.Parse(PreferencesPath) : new NSDictionary();
            }
            catch (Exception)
            {
                return new NSDictionary();
            }
        }

        static void Write(bool dontSync)
        {
            if (!File.Exists(PreferencesPath))
            {
                return;
            }
            try
            {
                NSDictionary prefs = Read();
                prefs[Key] = new NSNumber(dontSync);
                PropertyListParser.SaveAsBinary(prefs, new FileInfo(PreferencesPath));
            }
            catch (Exception ex)
            {
                PhoneTransferTrace.Log("iTunes preferences not written: " + ex.Message);
            }
        }
    }
}
