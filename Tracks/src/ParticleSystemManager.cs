/*
 * Instantiates particle effect prefabs, either looked up by name in the ParticleSystemMap asset or
 * passed in directly, and parents each copy under a given transform. Initialize must run before
 * any by-name call because it fills the lookup; it also keeps the manager alive across scene loads
 * and drops it from UpdateManager, as its per-frame hooks are empty.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Core;
using Core.ConstantTypes;
using Core.Utility;

public class ParticleSystemManager : MonoBehaviour, IUpdatable
{
	[SerializeField]
	private ParticleSystemMap _entryMap;

	private Dictionary<string, Transform> map;

	public int UpdateOrder
	{
		get{ return StartOrder; }
	}

	public int StartOrder
	{
		get{ return Constants.StartupOrder.ParticleSystemManager; }
	}

	private void Awake()
	{
		UpdateManager.Add(this);
		Core.Utility.Components.ShowErrorOnMultipleInstances(this);
	}

	public Transform CreateParticleSystem(string name)
	{
		return CreateParticleSystem(name, null);
	}

	public Transform CreateParticleSystem(string name, Transform parent)
	{
		if (!map.ContainsKey(name))
		{
			throw new ArgumentException(string.Format("No registered particle system prefab with name {0}.", name), "name");
		}

		var prefab = map[name];
		Transform instance = Instantiate(prefab) as Transform;
		instance.parent = parent;
		instance.localPosition = prefab.position;
		return instance;
	}

	public Transform CreateParticleSystem(Transform prefab, Transform parent = null)
	{
		Transform instance = Instantiate(prefab) as Transform;
		instance.parent = parent;
		// Unlike the by-name overload, this one copies the prefab's localPosition rather than its
		// position.
		instance.localPosition = prefab.localPosition;
		return instance;
	}

	public void PlayParticleSystem(Transform particleSystem)
	{
	}

	public void Initialize()
	{
		map = _entryMap.GetMap();
		DontDestroyOnLoad(gameObject);
		UpdateManager.Remove(this);
	}

	public void Cleanup()
	{
	}

	public void Tick()
	{
	}

	public void LateTick()
	{
	}
}
