namespace Core
{
    /// <summary>
    /// Order matches the per-ratio offset fields in HUD.
    /// </summary>
    public enum AspectRatios
    {
        Aspect5By4,
        Aspect4By3,
        Aspect3By2,
        Aspect16By10,
        Aspect16By9,
        FiveByFour = Aspect5By4, FourByThree = Aspect4By3, ThreeByTwo = Aspect3By2, SixteenByTen = Aspect16By10, SixteenByNine = Aspect16By9,
        _5_4 = Aspect5By4, _4_3 = Aspect4By3, _3_2 = Aspect3By2, _8_5 = Aspect16By10, _16_9 = Aspect16By9,
    }
}
