/*
 * Sets up the block's light when its room builds its visuals and removes it when they are
 * destroyed. The transition hooks are empty, so the light does not change while the room enters or
 * exits.
 */
using Core;
using UnityEngine;
using World;
using World.Interfaces;
using World.Settings;

/// <summary>
/// A light of the room: its light source shines with the block's color, intensity and radius in
/// the room's light map.
/// </summary>
public class LightBlock : PrefabListItem, ILightBlock
{
	[SerializeField] private LightSource _lightSource;

	public override ObjectType Type { get { return ObjectType.LightBlock; } }
	public Transform Transform { get { return transform; } }
	public Color Color { get; set; }
	public int Intensity { get; set; }
	public int Radius { get; set; }

	public void CreateVisuals(Point tilePosition, IRoom owningRoom)
	{
		Position2D.Set2DPositionAutoDepth(transform, tilePosition);
		// The three values are copied to the light source before Create, so they must be set
		// first. Changing these properties later does not reach the source until CreateVisuals
		// runs again.
		_lightSource.Color = Color;
		_lightSource.Intensity = Intensity;
		_lightSource.Radius = Radius;
		_lightSource.Create(tilePosition, owningRoom);
	}

	public void DestroyVisuals(IRoom owningRoom)
	{
		_lightSource.Destroy();
	}

	public void EnterTransitionBegin() { }
	public void EnterTransitionTick(float f) { }
	public void EnterTransitionEnd() { }
	public void PreExitBegin() { }
	public void PreExitTick(float f) { }
	public void PreExitEnd() { }
	public void ExitTransitionBegin() { }
	public void ExitTransitionTick(float f) { }
	public void ExitTransitionEnd() { }
}
