/*
 * Gives access to an Android device's settings. Sound settings are backed by a
 * SoundSettingManager, and the brightness, wallpaper and datetime getters always throw
 * NotSupportedException.
 */
using System;
using ZALRELIN.Device;
using ZALRELIN.Device.Android.Protocols;

namespace ZALRELIN.Device.Android
{
    class DeviceSettingManager : IDeviceSettings
    {
        private SoundSettingManager soundSettings;
        private AndroidDevice device;

        public DeviceSettingManager(AndroidDevice device)
        {
            this.device = device;
            soundSettings = new SoundSettingManager(device);
        }

        #region IDeviceSettings Members

        public IBrightnessSetting BrightnessSetting
        {
            get { throw new NotSupportedException(); }
        }

        public IWallpaperSetting WallpapaperSetting
        {
            get { throw new NotSupportedException(); }
        }

        public ISoundSetting SoundSetting
        {
            get
            {
                // The constructor already creates the manager; this check only rebuilds it if the
                // field is null.
                if (soundSettings == null)
                {
                    soundSettings = new SoundSettingManager(device);
                }
                return soundSettings;
            }
        }

        public IDatetimeSetting DatetimeSetting
        {
            get { throw new NotSupportedException(); }
        }

        #endregion
    }
}
