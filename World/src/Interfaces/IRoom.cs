using UnityEngine;

namespace World.Interfaces
{
	/// <summary>
	/// The room prefab's component: the live scene object of a room, which builds its static
	/// objects and forwards the room transitions to them.
	/// </summary>
	public interface IRoom
	{
		Transform Transform { get; }
		IRoomID RoomID { get; }
		bool HaveFinishedLoading { get; }

		void Initialize(RoomSetupData data);
		void Destroy();
		/// <summary>
		/// Loads the next part of the room and returns the progress, 0 to 1.
		/// </summary>
		float LoadNextBatch();
		void LoadAll();

		void AddObject(IRoomObjectTransitions obj);
		void RemoveObject(IRoomObjectTransitions obj);
		void DeactivateAllEnemies(MonoBehaviour except);

		void PreExitBegin(ITransportationObject triggeredObject);
		void PreExitTick(float f);
		void PreExitEnd();
		void ExitTransitionBegin(ITransportationObject triggeredObject);
		void ExitTransitionTick(float f);
		void ExitTransitionEnd();
		void EnterTransitionBegin(ITransportationObject triggeredObject);
		void EnterTransitionTick(float f);
		void EnterTransitionEnd();
	}
}
