using System.Collections.Generic;
using Core;
using Core.Collision;
using Core.Utility;
using UnityEngine;
using World;
using World.Factories;
using World.Interfaces;
using World.Settings;

/// <summary>
/// The room prefab's component: the live scene object of one room. It builds the room's static
/// objects (all at once, or in batches that fit the world's loading time for a frame), hands every
/// transition on to them, to its light map and to the objects added while it is active, and keeps
/// the room's monster doors and bombable doors.
/// </summary>
public class Room : PrefabListItem, IRoom
{
	[SerializeField] private LightMap _lightMap;
	[SerializeField] private WallShadowMap _wallShadowMap;

	private RoomSetupData data;
	/// <summary>
	/// The components made so far; they are made in the order of data.StaticObjects.
	/// </summary>
	private List<IRoomObject> created;
	/// <summary>
	/// Everything that takes the room's transitions: the light map, the components made and the
	/// objects added while the room is active.
	/// </summary>
	private List<IRoomObjectTransitions> objects;

	public override ObjectType Type { get { return ObjectType.Room; } }
	public Transform Transform { get { return transform; } }
	public IRoomID RoomID { get { return data.ID; } }
	public LightMap LightMap { get { return _lightMap; } }
	public ITriggerGroup MonsterTriggerGroup { get { return data.MonsterTriggerGroup; } }

	public bool HaveFinishedLoading
	{
		get { return created.Count == data.StaticObjects.Count; }
	}

	/// <summary>
	/// Places the room at its top-left tile and sets up its light map, which the lights of the
	/// objects register with as they are made.
	/// </summary>
	public void Initialize(RoomSetupData data)
	{
		this.data = data;
		created = new List<IRoomObject>(data.StaticObjects.Count);
		objects = new List<IRoomObjectTransitions>();
		Position2D.Set2DPosition(transform, data.Index.ToTilePositionFromRoom(), 0f);
		_lightMap.Setup(data.Width, data.Height, data.LightIndex);
		objects.Add(_lightMap);
		ShadowFactory.CreateShadows(data.ID, _wallShadowMap);
		CreateWalls();
	}

	/// <summary>
	/// A "Walls" child with a collider for each wall tile of the room, corners included, which its
	/// WallContainer registers on Start.
	/// </summary>
	private void CreateWalls()
	{
		Transform walls = new GameObject("Walls").transform;
		walls.parent = transform;
		Point topLeft = data.Index.ToTilePositionFromRoom();
		for (int x = topLeft.X; x < topLeft.X + data.Width; x++)
		{
			for (int y = topLeft.Y; y < topLeft.Y + data.Height; y++)
			{
				TileType tile = ((World.Implementations.RoomID)data.ID).Room.GetTileTypeAt(new Point(x, y));
				if (tile >= TileType.Wall && tile <= TileType.WallCornerDownRight)
				{
					GameObject wall = new GameObject("Wall");
					Position2D.Set2DPosition(wall.AddComponent<Position2D>().transform, new Point(x, y), 0f);
					wall.AddComponent<RectCollider>().ChangeTags(new[] { CollisionGroups.Wall }, new CollisionGroups[0]);
					wall.transform.parent = walls;
				}
			}
		}
		walls.gameObject.AddComponent<WallContainer>();
	}

	public void Destroy()
	{
		for (int i = 0; i < created.Count; i++)
		{
			data.StaticObjects[i].Destroy(this);
		}
		created.Clear();
		objects.Clear();
		_lightMap.Destroy();
	}

	/// <summary>
	/// Makes objects until the world's loading time for a frame is used up, at least one a call.
	/// </summary>
	/// <returns>The part of the objects made, from 0 to 1.</returns>
	public float LoadNextBatch()
	{
		float start = Time.realtimeSinceStartup;
		while (!HaveFinishedLoading && Time.realtimeSinceStartup - start < Services.World.TimeForLoadingPerFrame)
		{
			LoadNext();
		}
		return data.StaticObjects.Count == 0 ? 1f : (float)created.Count / data.StaticObjects.Count;
	}

	public void LoadAll()
	{
		while (!HaveFinishedLoading)
		{
			LoadNext();
		}
	}

	private void LoadNext()
	{
		IRoomObject component = data.StaticObjects[created.Count].CreateObject(this);
		created.Add(component);
		objects.Add(component);
	}

	public void AddObject(IRoomObjectTransitions obj)
	{
		objects.Add(obj);
	}

	public void RemoveObject(IRoomObjectTransitions obj)
	{
		objects.Remove(obj);
	}

	/// <summary>
	/// Stops every enemy of the room but the one given.
	/// </summary>
	public void DeactivateAllEnemies(MonoBehaviour except)
	{
		foreach (IRoomObject obj in created)
		{
			Enemy enemy = obj as Enemy;
			if (enemy != null && enemy != except)
			{
				enemy.Stop();
			}
		}
	}

	/// <summary>
	/// Opens the monster doors once no enemy of the room is alive.
	/// </summary>
	public void CheckMonsterDoors()
	{
		if (MonsterTriggerGroup.IsAllTriggersOn)
		{
			return;
		}
		foreach (IRoomObject obj in created)
		{
			Enemy enemy = obj as Enemy;
			if (enemy != null && enemy.IsAlive)
			{
				return;
			}
		}
		((World.Implementations.TriggerGroup)MonsterTriggerGroup).ActivateByJennycide();
	}

	/// <summary>
	/// Blows open the locked bombable doors that an explosion centred on the given position reaches.
	/// </summary>
	public void CheckBombables(Vector2 position)
	{
		foreach (IRoomObject obj in created)
		{
			Door door = obj as Door;
			if (door != null && door.DoorType == DoorType.Bombable && door.IsLocked && door.IsInExplosion(position))
			{
				((World.Implementations.TriggerGroup)door.TriggerGroup).ActivateByBomb();
			}
		}
	}

	/// <summary>
	/// A solved group of the room is kept in the profile, and its triggers send their sparkles to
	/// what it opens.
	/// </summary>
	private void Unlocked(ITriggerGroup group)
	{
		Profile.ActiveProfile.UnlockTriggerInCurrentRoom(group.GroupID);
		if (group.TriggerObjects.Count > 0)
		{
			Services.SparkleManager.TriggerUnlocked(group);
		}
	}

	/// <summary>
	/// Objects may add or remove themselves while a transition is handed on, so it goes to a copy
	/// of the list.
	/// </summary>
	private void ForEach(System.Action<IRoomObjectTransitions> action)
	{
		foreach (IRoomObjectTransitions obj in objects.ToArray())
		{
			action(obj);
		}
	}

	public void PreExitBegin(ITransportationObject triggeredObject)
	{
		foreach (ITriggerGroup group in data.TriggerGroups)
		{
			group.AllTriggersActivated -= Unlocked;
		}
		ForEach(o => o.PreExitBegin());
	}

	public void PreExitTick(float f) { ForEach(o => o.PreExitTick(f)); }
	public void PreExitEnd() { ForEach(o => o.PreExitEnd()); }
	public void ExitTransitionBegin(ITransportationObject triggeredObject) { ForEach(o => o.ExitTransitionBegin()); }
	public void ExitTransitionTick(float f) { ForEach(o => o.ExitTransitionTick(f)); }
	public void ExitTransitionEnd() { ForEach(o => o.ExitTransitionEnd()); }

	public void EnterTransitionBegin(ITransportationObject triggeredObject)
	{
		foreach (ITriggerGroup group in data.TriggerGroups)
		{
			group.AllTriggersActivated += Unlocked;
		}
		ForEach(o => o.EnterTransitionBegin());
	}

	public void EnterTransitionTick(float f) { ForEach(o => o.EnterTransitionTick(f)); }
	/// <summary>
	/// The room entered is kept in the profile with the player's tile, where a continued game
	/// starts: a tile in from the room's edges, since an edge scroll ends on the edge tile, inside
	/// the strip that would scroll a player spawned there back at once.
	/// </summary>
	public void EnterTransitionEnd()
	{
		ForEach(o => o.EnterTransitionEnd());
		Point at = Services.Player.Position.ToTilePosition(), from = data.Index.ToTilePositionFromRoom();
		at = new Point(Mathf.Clamp(at.X, from.X + 1, from.X + data.Width - 2), Mathf.Clamp(at.Y, from.Y + 1, from.Y + data.Height - 2));
		Profile.ActiveProfile.CurrentRoom = new RoomVariable<Point>(data.Floor.Zone.Name, data.Floor.Index, data.Index.X, data.Index.Y, at);
	}
}
