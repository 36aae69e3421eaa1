/*
 * Video resize styles; Undefine is -1, so 0 already means FullScreen.
 */
namespace ZALRELIN.Device
{
    public enum EPVideoResizeStyle
    {
        Undefine = -1,
        FullScreen = 0,
        KeepScale = 1,
        ResizeTo16_9 = 2,
        ResizeTo4_3 = 3,
        LetterBox = 4,
        PanScan = 5
    }
}
