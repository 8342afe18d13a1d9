/*
 * Draws one track tile. CreateVisuals places the object at its tile at track depth, creates a
 * Track animation and plays the series chosen by Version, and DestroyVisuals removes that
 * animation. The neighbour properties report whether each adjacent tile is track, and the
 * transition hooks do nothing.
 */
using Core.Collision;
using UnityEngine;

using Core;
using World;
using World.Settings;

public class Track : PrefabListItem, World.Interfaces.IRoomObjectTransitions, World.Interfaces.ITrack
	{
	/// <summary>
	/// These names double as animation series names, since CreateVisuals plays series.ToString().
	/// </summary>
	private enum EType
	{
		Horizontal,
		Vertical,
		DownTurn,
		LeftTurn,
		UpTurn,
		RightTurn,
	}

	#region Editor
	public override World.ObjectType Type
	{
		get { return global::World.ObjectType.Track; }
	}
	#endregion

	#region Implementation

	#region Data
	Point tilePosition;

	SpriteAnimation sprite;
	#endregion

	
	/// <summary>
	/// Gets or sets the version of the plugin for tracks.
	/// 
	/// </summary>
	/// <value>The version of the plugin.</value>
	public int Version { get; set; }

	#region Utility

	/// <summary>
	/// Asks the world for the tile one step from the stored tile, so results are meaningful only
	/// after CreateVisuals has set tilePosition.
	/// </summary>
	TileType DirectionAt(Direction dir)
		{
		return Services.World.GetTileTypeAt( Core.Utility.Position.GetPointFromDirection( dir, tilePosition) );
		}

	bool Left
	{
		get { return DirectionAt(Direction.Left) == TileType.Track; }
	}

	bool Right
	{
		get { return DirectionAt(Direction.Right) == TileType.Track; }
	}

	bool Up
	{
		get { return DirectionAt(Direction.Up) == TileType.Track; }
	}

	bool Down
	{
		get { return DirectionAt(Direction.Down) == TileType.Track; }
	}
	#endregion
	#endregion

	#region IRoomObject Members
	public Transform Transform { get { return transform; } }

	public void CreateVisuals(Point tilePosition, World.Interfaces.IRoom owningRoom)
		{
		this.tilePosition = tilePosition;

		Position2D.Set2DPosition(transform, tilePosition, Core.Constants.DepthOrder.Track);

		sprite = Services.AnimationManager.CreateAnimation("Track",transform);

		
		
		var series = EType.Horizontal;
		// Versions 0 to 5 each pick a series, so 3 plays LeftTurn. Version 6 and any other value
		// fall back to Horizontal, and only the unlisted values log a warning.
		switch (Version)
			{
			case 0:
				series = EType.Horizontal;
				break;
			case 1:
				series = EType.Vertical;
				break;
			case 2:
				series = EType.RightTurn;
				break;
			case 3:
				series = EType.LeftTurn;
				break;
			case 4:
				series = EType.DownTurn;
				break;
			case 5:
				series = EType.UpTurn;
				break;
			case 6:
				series = EType.Horizontal;
				break;
			default:
				series = EType.Horizontal;
				Debug.LogWarning("Invalid Track positioning:" + Version);
				break;
			}
	
		sprite.Play(series.ToString());
		}

	public void DestroyVisuals(World.Interfaces.IRoom owningRoom)
		{
		// Releases the animation created in CreateVisuals.
		sprite.Destroy();
		}

	#region Room Object Methods

		public void EnterTransitionBegin()
			{
			}

		public void EnterTransitionTick(float f)
			{
			}

		public void EnterTransitionEnd()
			{
			}

		public void PreExitBegin()
			{
			}

		public void PreExitTick(float f)
			{
			}

		public void PreExitEnd()
			{
			}

		public void ExitTransitionBegin()
			{
			}

		public void ExitTransitionTick(float f)
			{
			}

		public void ExitTransitionEnd()
			{
			}
	#endregion

	#endregion
}
