/*
 * Groups the device's brightness, wallpaper, sound and date-time setting objects.
 */
namespace ZALRELIN.Device
{
	public interface IDeviceSettings
	{
		IBrightnessSetting BrightnessSetting {get;}

		IWallpaperSetting WallpapaperSetting {get;}

		ISoundSetting SoundSetting {get;}

		IDatetimeSetting DatetimeSetting {get;}
	}
}
