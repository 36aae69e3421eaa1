/*
 * Task lifecycle states; Ready aliases Waiting and Running aliases Working.
 */
namespace ZALRELIN.Device{public enum AsyncTaskState{None=0,Waiting=1,Starting=2,
Working=3,Completed=4,End=5,
		Ready = Waiting,
		Running = Working}}
