/*
 * Combinable bit flags describing an app; System is an alias of IsSystem.
 */
namespace ZALRELIN.Device{using System;[Flags]public enum AppAttributes:int{None=
0x00000000,Default=None,IsSystem=0x00000002,IsDaemon=0x00000004,IsRunning=0x00000008,
CanntMove=0x00000010,IsBoot=0x00000020,
		System = IsSystem}}
