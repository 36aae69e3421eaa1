/*
 * Event handler signature: a sender plus CallInEventArgs for an incoming call.
 */
namespace ZALRELIN.Device
{
    public delegate void CallInEventHandler(object sender, CallInEventArgs e);
}
