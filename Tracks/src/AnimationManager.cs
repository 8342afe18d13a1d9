/*
 * Instantiates named sprite animations and supplies the floor texture for whichever tileset the
 * world has active, using lookups built by the AnimationMap asset. Each public query first
 * compares the world's active tileset index with the cached one and reloads the lookup when it
 * changed. Initialize seeds that cache at startup and then removes the manager from UpdateManager,
 * since its per-frame hooks are empty.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Core;
using Core.Utility;

public class AnimationManager : MonoBehaviour, IUpdatable
{
	[SerializeField]
	private AnimationMap _animationMap;

	private int currentTileset;
	private Dictionary<string, PackedSprite> map;

	public int UpdateOrder
	{
		get{ return StartOrder; }
	}

	public int StartOrder
	{
		get{ return Constants.StartupOrder.AnimationManager; }
	}

	private void Awake()
	{
		Components.ShowErrorOnMultipleInstances(this);
		UpdateManager.Add(this);
	}

	/// <summary>
	/// Throws ArgumentException when the name is missing from the current tileset's lookup; the
	/// copy is parented to container and wrapped.
	/// </summary>
	public SpriteAnimation CreateAnimation(string name, Transform container)
	{
		ChangeTileset();
		if (!map.ContainsKey(name))
		{
			throw new ArgumentException(string.Format("No registered animation with name {0} in tileset {1}", name, currentTileset), "name");
		}

		var prefab = map[name];
		var instance = Instantiate(prefab) as PackedSprite;
		instance.transform.parent = container;
		instance.transform.localPosition = prefab.transform.position;
		return new SpriteAnimation(instance);
	}

	public Texture GetFloorTexture()
	{
		ChangeTileset();
		return _animationMap.GetFloorTexture(currentTileset);
	}

	/// <summary>
	/// currentTileset starts at 0, so while the active index is 0, map is filled only by
	/// Initialize.
	/// </summary>
	private void ChangeTileset()
	{
		int index = Services.World.ActiveTilesetIndex;
		if (currentTileset != index)
		{
			currentTileset = index;
			map = _animationMap.GetMap(index);
		}
	}

	public void Initialize()
	{
		currentTileset = Services.World.ActiveTilesetIndex;
		map = _animationMap.GetMap(currentTileset);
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
