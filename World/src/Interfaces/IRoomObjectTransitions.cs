namespace World.Interfaces
{
	/// <summary>
	/// Told of every stage of its room's transitions; each Tick gets the stage's progress, 0 to 1.
	/// </summary>
	public interface IRoomObjectTransitions
	{
		void EnterTransitionBegin();
		void EnterTransitionTick(float f);
		void EnterTransitionEnd();
		void ExitTransitionBegin();
		void ExitTransitionTick(float f);
		void ExitTransitionEnd();
		void PreExitBegin();
		void PreExitTick(float f);
		void PreExitEnd();
	}
}
