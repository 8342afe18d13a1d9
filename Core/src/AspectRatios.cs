/*
 * Screen aspect ratios, one for each per-ratio offset field in HUD.
 */
namespace Core
{
    public enum AspectRatios
    {
        Aspect5By4,
        Aspect4By3,
        Aspect3By2,
        Aspect16By10,
        Aspect16By9,
    }
}
