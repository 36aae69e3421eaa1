/*
 * Stages of a transfer list item, from Normal through loading and syncing to Finish or Failed.
 */
using ZALRELIN.Common;
namespace MobileTrans
{
	public enum StepStates
	{
        Normal=0,
        Loading,    
        Loaded,
		Start,
		Synchron,
		///Successfule
		Finish,
		///Failed
		Failed,
	}
}
