using UnityEngine;
using Core;
using Core.Utility;
using World;
using World.Settings;
using World.Interfaces;


/// <summary>
/// Represents a Player Spawn object. This should be attached to a gameobject that will spawn a player with the specified prefab
/// </summary>
public class PlayerSpawn : PrefabListItem, IPlayerSpawn
{
	[SerializeField] private Player     _playerPrefab;


	/// <summary>
	/// A PrefabListItem should always return the type of PrefabFactory asset it is.
	/// </summary>
	public override ObjectType Type { get { return ObjectType.PlayerSpawn; } }


    /// <summary>
    /// Spawn a player on the given tile of the given room.
    /// </summary>
    /// <param name="tilePosition">The tile location of where the player should be spawned.</param>
    /// <param name="startingRoom">The room that the player will start in.</param>
    public void SpawnPlayer(Point tilePosition, IRoom startingRoom)
    {
        // Unlike the other room objects, this position has no half-tile offset; the Position2D on
        // the player takes it as given.
        Vector2 position = Position.ToWorldPosition(tilePosition);
        Player player = (Player)Instantiate(_playerPrefab);
		player.GetComponent<Position2D>().Position = position;
		// Registers the new player globally; other objects such as Remarkable read Services.Player
		// every frame.
		Services.Player = player;
	}


    public Transform Transform { get { return transform; } }
    public void CreateVisuals(Point tilePosition, IRoom owningRoom) { }
    public void DestroyVisuals(IRoom owningRoom) { }
    public void EnterTransitionBegin() { }
    public void EnterTransitionTick(float f) { }
    public void EnterTransitionEnd() { }
    public void ExitTransitionBegin() { }
    public void ExitTransitionTick(float f) { }
    public void ExitTransitionEnd() { }
    public void PreExitBegin() { }
    public void PreExitTick(float f) { }
    public void PreExitEnd() { }
}
