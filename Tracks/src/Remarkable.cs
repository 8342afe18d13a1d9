/*
 * Watches the player every frame and calls ShowRemark when the player comes close to this tile
 * while facing it, then HideRemark once that stops holding. isClose makes the calls fire only on a
 * change, not every frame.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Coroutines;
using Core;
using Utility = Core.Utility;
using UnityEngine;
using World;
using World.Settings;
using World.Interfaces;
using Core.Utility;

public class Remarkable : PrefabListItem, IRemarkable
{
	private ICoroutineID behaviorCoroutine;
	private bool isClose;

	public override ObjectType Type { get { return ObjectType.Remarkable; } }

	public string MessageID { get; set; }
	public Transform Transform { get { return transform; } }

	/// <summary>
	/// The behavior coroutine runs from here until DestroyVisuals stops it.
	/// </summary>
	public void CreateVisuals(Point tilePosition, IRoom owningRoom)
	{
		Vector2 worldPosition = Utility.Position.ToWorldPosition(tilePosition);
		Position2D.Set2DPositionAutoDepth(transform, worldPosition);

		// Create behavior.
		behaviorCoroutine = Services.CoroutineManager.StartCoroutine(Behavior());
	}

	public void DestroyVisuals(IRoom owningRoom)
	{
		// Remove behavior.
		behaviorCoroutine.Stop();
		behaviorCoroutine = null;
	}

	private IEnumerator Behavior()
	{
		while (true)
		{
			// Nothing happens while there is no player.
			if (Services.Player != null)
			{
				if (isClose)
				{
					if (!CheckIfClose())
					{
						Services.Player.HideRemark(this);
						isClose = false;
					}
				}
				else
				{
					if (CheckIfClose())
					{
						Services.Player.ShowRemark(this);
						isClose = true;
					}
				}
			}
			yield return null;
		}
	}

	private bool CheckIfClose()
	{
		// Player spot and our spot.
		var playerPosition = Services.Player.Character.Center;
		// The tile center in the same 2D space as the player's position.
		var mySpot = Position2D.FromVector3(transform.position) + new Vector2(0.5f, 0.5f);

		// The player should be close and facing this spot.
		var delta = (playerPosition - mySpot);
		// Close means nearer than √1.25 ≈ 1.12 tiles, with the flipped player facing equal to the
		// general direction of delta.
		if (delta.sqrMagnitude < 1.25f && Utility.Position.FlipDirection(Services.Player.Facing) == Utility.Position.GeneralDirectionFromVector(delta))
		{
			// Adding π maps the angle into (0, 2π]; the checks accept only bands within π/6 of an
			// axis and reject the diagonal bands. E.g. delta (−1, 0) gives 2π and passes; delta
			// (0.7, 0.7) gives 5π/4, between 7π/6 and 8π/6, and fails.
			var angle = Mathf.Atan2(delta.y, delta.x);
			angle += Mathf.PI;

			if (angle < (Mathf.PI / 6))
			{
				return true;
			}
			if (angle < (2 * Mathf.PI) / 6)
			{
				return false;
			}

			if (angle < (4 * Mathf.PI) / 6)
			{
				return true;
			}
			if (angle < (5 * Mathf.PI) / 6)
			{
				return false;
			}

			if (angle < (7 * Mathf.PI) / 6)
			{
				return true;
			}
			if (angle < (8 * Mathf.PI) / 6)
			{
				return false;
			}

			if (angle < (10 * Mathf.PI) / 6)
			{
				return true;
			}

			if (angle < (11 * Mathf.PI) / 6)
			{
				return false;
			}
			return true;
		}
		return false;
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
