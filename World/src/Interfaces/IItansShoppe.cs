namespace World.Interfaces
{
	/// <summary>
	/// The shoppe the world runs between leaving the teleport room and arriving at the chosen
	/// destination.
	/// </summary>
	public interface IItansShoppe
	{
		bool CameFromTeleportRoom { get; set; }
		ETeleportDestinations TeleportDestination { get; }
		bool IsAnimating { get; }
		bool IsInItan { get; }

		void Initialize();
		void Intro();
		/// <summary>
		/// Returns true when the shoppe is done.
		/// </summary>
		bool Tick();
		void Outro();
		void Cleanup();
	}
}
