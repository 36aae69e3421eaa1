/*
 * Lists app install locations; Unknown is -1, while File and Pc share Auto's value.
 */
namespace ZALRELIN.Device{public enum AppInstallMedia{File = Auto,
Unknown=-1,Auto=0,Memory=1,SD=
2,
		Phone = Memory,
		SDCard = SD,
		Pc = Auto}}
