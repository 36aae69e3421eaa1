/*
 * Declares daemon package identity, existence and root flags, plus start, stop, install,
 * uninstall, adb device listing, command execution and a root power request event.
 */
using System;

namespace ZALRELIN.Device
{
	public interface IDaemonManager
	{
		string PackageName { get; }

		string Version { get; }

		bool Exists { get; }

		bool HasRootPower { get; }

		bool Start();

		bool Stop();

		IAsyncTask Install(string daemonPath, SyncCompletedHandler completed);

		bool UnInstall();

		bool StopAllAdb();

		string[] GetAdbDevices();

		string Execute(string cmd, string param);

		bool CheckUpdateDaemon();

		event EventHandler DaemonRequestRootPowerHandler;
	}
}
