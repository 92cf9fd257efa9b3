/*
 * Measurement units, with pixels as the zero and therefore default value.
 */
namespace DE.Model.Utils
{
    public enum NaturalUnit
    {
        NU_PIXEL = 0,
        NU_POINT
    }
}
