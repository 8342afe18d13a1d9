namespace World.Interfaces
{
	/// <summary>
	/// One trigger of a trigger group.
	/// </summary>
	public interface ITrigger
	{
		ITriggerGroup Group { get; }
		bool IsActivated { get; }
		bool IsGroupActivated { get; }
		bool HaveLinkedGates { get; }

		void Activate();
		void Deactivate();
	}
}
