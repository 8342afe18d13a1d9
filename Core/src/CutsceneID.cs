namespace Core
{
    /// <summary>
    /// Ids of the boss cutscenes, as CutsceneManager.Trigger takes them.
    /// </summary>
    public static class CutsceneID
    {
        public const int TheLichousTurnip_Appearance = 6;
    }
}
