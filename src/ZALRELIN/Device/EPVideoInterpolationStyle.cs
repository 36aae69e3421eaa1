/*
 * Video interpolation styles, from None 0 through Auto 5.
 */
namespace ZALRELIN.Device
{
    public enum EPVideoInterpolationStyle
    {
        None = 0,
        Odd = 1,
        Even = 2,
        OddInterpolate = 3,
        EvenInterpolate = 4,
        Auto = 5
    }
}
