using UnityEngine;
using Core;
using World.Interfaces;

/// <summary>
/// Hosts the built world in the scene and ticks it first of all updatables, which steps the
/// world's own coroutines and room transitions.
/// </summary>
public class IttleWorld : MonoBehaviour, IUpdatable
{
	IWorld world;

	public int UpdateOrder
	{
		get { return Constants.UpdateOrder.World; }
	}

	public int StartOrder
	{
		get { return UpdateOrder; }
	}

	void Awake()
	{
		UpdateManager.Add(this);
	}

	void OnDestroy()
	{
		UpdateManager.Remove(this);
	}

	public void SetWorld(IWorld world)
	{
		this.world = world;
	}

	public void Initialize()
	{
	}

	public void Cleanup()
	{
	}

	public void Tick()
	{
		world.Tick();
	}

	public void LateTick()
	{
	}
}
