/// <summary>
/// Cutscene ids that enemies pass to CutsceneManager.Trigger; each indexes the manager's cutscene
/// list, next to the ids other callers pass as numbers (5, 17, 20, 21).
/// </summary>
public static class CutsceneTrigger
{
	public const int GhostCutscene = 3;
	public const int BlueKnightJennyCutscene = 4;
}
