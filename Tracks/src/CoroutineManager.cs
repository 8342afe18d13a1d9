using UnityEngine;

/// <summary>
/// Hosts the game's coroutine manager in the scene and steps it once a frame; Services publishes
/// it as Services.CoroutineManager.
/// </summary>
public class CoroutineManager : MonoBehaviour
{
	public Coroutines.Manager Manager { get; private set; }

	void Awake()
	{
		Manager = new Coroutines.Manager(name);
	}

	void Update()
	{
		Manager.Tick();
	}

	void OnDestroy()
	{
		Manager.Dispose();
	}
}
