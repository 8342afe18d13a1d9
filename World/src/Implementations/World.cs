using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;

using UnityEngine;

using Coroutines;

using Core;

using World.Interfaces;
using World.Construction;
using World.Implementations.RoomObjects;
using World.Settings;

using Debug = UnityEngine.Debug;

namespace World.Implementations {
	/// <summary>
	/// Owns the zones and the active room, and drives every room, floor and zone change as a
	/// coroutine ticked by Tick. TransitionActive guards against overlapping changes: it is set
	/// before a coroutine starts and cleared only at that coroutine's end, so a second ChangeRoom
	/// or RestartRoom during a transition is rejected with an error.
	/// </summary>
	public class World : IWorld {

		#region Variables

		/// <summary >
		/// The zones of the world.
		/// </summary>
		Zone[ ] zones;

		/// <summary >
		/// All the objects that are bound to the world somehow.
		/// </summary>
		List < IWorldObject > worldObjects;

		/// <summary >
		/// Internally used to access the last used entry object.
		/// </summary>
		ITransportationObject lastEntryObject;

		/// <summary >
		/// The associated coroutine object that allows the usage of coroutines.
		/// </summary>
		Manager coroutines;

		/// <summary >
		/// The player spawn created from the save file.
		/// </summary>
		PlayerSpawn saveFilePlayerSpawn;

		/// <summary >
		/// The amount of time that the room can use per frame to load something.
		/// </summary>
		float timeForLoadingPerFrame;

		#endregion

		#region Properties

		/// <summary >
		/// The last used entry object.
		/// </summary>
		ITransportationObject lastUsedEntryObject {
			get {
				return lastEntryObject;
			}

			set {
				lastEntryObject = value;
			}
		}

		/// <summary >
		/// The amount of time that the room can use per frame to load something.
		/// </summary>
		public float TimeForLoadingPerFrame {
			get {
				return timeForLoadingPerFrame;
			}
		}

		/// <summary >
		/// The array containing the zones.
		/// </summary>
		public Zone[ ] Zones {
			get {
				return zones;
			}
		}

		/// <summary >
		/// The last used entry object.
		/// </summary>
		public ITransportationObject LastUsedEntryObject {
			get {
				return lastUsedEntryObject;
			}
		}

		/// <summary >
		/// The zone the player is currently inside.
		/// </summary>
		public IZone ActiveZone {
			get {
				if( ActiveInternalRoom == null ) {
					return null;
				}

				return ActiveFloor.Zone;
			}
		}

		/// <summary >
		/// The floor the player is currently inside.
		/// </summary>
		public IFloor ActiveFloor {
			get {
				if( ActiveInternalRoom == null ) {
					return null;
				}

				return ActiveInternalRoom.Floor;
			}
		}

		/// <summary >
		/// The room the player is currently inside.
		/// </summary>
		public IRoom ActiveRoom {
			get {
				if( ActiveInternalRoom == null ) {
					return null;
				}

				return ActiveInternalRoom.RoomComponent;
			}
		}

		/// <summary >
		/// The room id of the room the player is currently inside.
		/// </summary>
		public IRoomID ActiveRoomID {
			get {
				if( ActiveInternalRoom == null ) {
					return null;
				}

				return ActiveInternalRoom.RoomID;
			}
		}

		/// <summary >
		/// The itan's shoppe room handler.
		/// </summary>
		public IItansShoppe ItansShoppe { get; set; }

		/// <summary >
		/// The current room. The wrapper IRoom object.
		/// </summary>
		public Room ActiveInternalRoom { get; private set; }

		/// <summary >
		/// The room which will be active next after the current room transition is over.
		/// </summary>
		public Room NextInternalRoom { get; private set; }

		/// <summary >
		/// The index of the active tileset in the world.
		/// </summary>
		public int ActiveTilesetIndex { get; private set; }

		/// <summary >
		/// Whether the background is being changed.
		/// </summary>
		public bool WaitingForRender { get; private set; }

		/// <summary >
		/// Determines whether the room is currently transitioning.
		/// </summary>
		public bool TransitionActive { get; private set; }

		/// <summary >
		/// A reference for the itan's door in the backyard.
		/// </summary>
		public ITransportationObject ItanDoor { get; private set; }

		/// <summary >
		/// A reference for the destination port for the itan's teleporting.
		/// </summary>
		public ITransportationObject ItanTeleportDoor { get; private set; }

		/// <summary >
		/// The backyard the player can occupy.
		/// </summary>
		public ITransportationObject ItanBackyard { get; private set; }

		/// <summary >
		/// The starting port of the temple of the facing.
		/// </summary>
		public ITransportationObject TempleStart { get; private set; }

		/// <summary >
		/// The starting port of the volcanic eruption.
		/// </summary>
		public ITransportationObject VolcanoStart { get; private set; }

		/// <summary >
		/// The starting port of the mundane forest.
		/// </summary>
		public ITransportationObject ForestStart { get; private set; }

		/// <summary >
		/// The atlas texture of the tiles for use by the rooms.
		/// </summary>
		public Texture2D RoomMeshTileset { get; private set; }

		#endregion

		#region Constructors

		/// <summary >
		/// Constructs a new world containing the zones.
		/// </summary>
		/// <param name="zones" >The zones of the world.</param>
		public World( Zone[ ] zones, ITransportationObject itanDoor, ITransportationObject itanTeleportDoor, ITransportationObject itanBackyard, ITransportationObject templeStart, ITransportationObject volcanoStart, ITransportationObject forestStart ) {
			this.zones = zones;
			// Every zone gets a back reference to this world before any room is used, so rooms can
			// reach the world through their zone.
			foreach( Zone zone in zones ) {
				zone.World = this;
			}
			worldObjects = new List < IWorldObject >( );
			coroutines = new Manager( "WorldCoroutines" );
			WaitingForRender = false;

			ItanDoor = itanDoor;
			ItanTeleportDoor = itanTeleportDoor;
			ItanBackyard = itanBackyard;
			TempleStart = templeStart;
			VolcanoStart = volcanoStart;
			ForestStart = forestStart;

			// Per-frame loading budget, in seconds, handed out through TimeForLoadingPerFrame.
			// 0.013 seconds is about 13 ms, which leaves roughly 3.7 ms of a 60 fps frame (16.7
			// ms) for everything else.
			timeForLoadingPerFrame = 0.013f;
		}

		#endregion

		#region Functions

		/// <summary >
		/// Adds an object into the world.
		/// </summary>
		/// <param name="obj" >The object to be added.</param>
		public void AddObject( IWorldObject obj ) {
			worldObjects.Add( obj );
		}

		/// <summary >
		/// Removes an object from the world.
		/// </summary>
		/// <param name="obj" >The object to be removed.</param>
		public void RemoveObject( IWorldObject obj ) {
			worldObjects.Remove( obj );
		}

		/// <summary >
		/// Changes the active room to the target room that is inside the object.
		/// </summary>
		/// <param name="triggeredObject" >The object triggering the change.</param>
		public void ChangeRoom( ITransportationObject triggeredObject ) {
			// Abort the current room change if one is already in effect.
			if( TransitionActive ) {
				Debug.LogError( "A room transition is already in effect. Can't abort." );
				return;
			}

			// Retrieve the belonging room of the triggered object.
			RoomID triggeredObjectRoomID = ( RoomID ) triggeredObject.RoomID;

			// Check if the triggered object actually belongs to the current room. This is a security measure.
			if( triggeredObjectRoomID.Room != ActiveInternalRoom ) {
				Debug.LogError( "Trying to use a object that is not in the active room to change room. This is not allowed." );
				return;
			}

			// See if the object is a door or bound to another room. If it is not bound, it simply means that either 
			// the object is in use by some other method or is used as an object that allows the player to move to 
			// the next floor.
			RoomID targetRoomID;
			Room targetRoom = null;
			if( triggeredObject.Target != null ) {
				// See if the target is the same as the currently activated room to avoid a meaningless loading.
				targetRoomID = ( RoomID ) triggeredObject.Target.RoomID;
				targetRoom = targetRoomID.Room;
				if( targetRoom == ActiveInternalRoom ) {
					Debug.LogError( "Can't change the room to itself." );
					return;
				}
			}

			// No further checks are required; we're now inside another room.
			lastUsedEntryObject = triggeredObject.Target;

			// Begin the real room change.
			TransitionActive = true;

			// See if the room has a target. If it does not it means that the program moves to the next floor.
			if( targetRoom == null ) {
				// A null targetRoom routes into the shop branch of ChangeFloorOrZone. There the
				// destination is picked by the shop, not by the triggered object.
				coroutines.StartCoroutine( ChangeFloorOrZone( triggeredObject, targetRoom, true ) );
				return;
			}

			// See if the player is leaving the zone, in that case. We don't want to contaminate variables of zones.
			if( ActiveZone != targetRoom.Floor.Zone ) {
				coroutines.StartCoroutine( ChangeFloorOrZone( triggeredObject, targetRoom, false ) );
				return;
			}

			// If the player is currently leaving a floor, don't handle it as a ordinary floor change.
			if( ActiveFloor != targetRoom.Floor ) {
				coroutines.StartCoroutine( ChangeFloorOrZone( triggeredObject, targetRoom, false ) );
				return;
			}

			// Else, we have an ordinary room change.
			if( ActiveInternalRoom != targetRoom ) {
				coroutines.StartCoroutine( ChangeRoom( triggeredObject, targetRoom ) );
			} else {
				Debug.LogError( "Can't change the room to itself." );
				// Unreachable in practice, because the same-room case already returned above.
				// TransitionActive is reset here because it was set before this branch.
				TransitionActive = false;
			}
		}

		/// <summary>
		/// Restarts the current room. Resets all the enemies, reverts all the changes and resets the player back
		/// to its spawn position.
		/// </summary>
		/// <param name="ignoreEffects">Whether the fade effects are skipped.</param>
		public void RestartRoom ( bool ignoreEffects = false ) {
			// Abort the current room change if one is already in effect.
			if( TransitionActive ) {
				Debug.LogError( "A room transition is already in effect. Can't abort." );
				return;
			}

			// Retrieve the belonging room of the triggered object.
			RoomID triggeredObjectRoomID = ( RoomID ) lastUsedEntryObject.RoomID;

			// Check if the triggered object actually belongs to the current room. This is a security measure.
			if( triggeredObjectRoomID.Room != ActiveInternalRoom ) {
				Debug.LogError( "The last used transportation object does not belong to the current room. It belongs to " + triggeredObjectRoomID.Room.Data.Floor.Zone.Name + ". Can't restart the room." );
				return;
			}

			// Begin the real room change.
			TransitionActive = true;

			// Restart reuses the floor path with restartingRoom and reallyReload set. The old room
			// is destroyed and the same Room is created again, which resets its contents, and the
			// player re-enters through the last entry object.
			coroutines.StartCoroutine( ChangeFloorOrZone( lastUsedEntryObject, ActiveInternalRoom, true, ignoreEffects, true ) );
		}

		/// <summary >
		/// Ticks the coroutines of the world.
		/// </summary>
		public void Tick( ) {
			coroutines.Tick( );
		}

		/// <summary >
		/// Gets the tile type at the given position in the room that is being transitioned to.
		/// </summary>
		/// <param name="tilePosition" >The tile position.</param>
		/// <returns >The tile type, or none if no room is being transitioned to.</returns>
		public TileType GetTileTypeAtNextRoom( Point tilePosition ) {
			// Between transitions NextInternalRoom is null, so this returns None rather than
			// reading the active room.
			if( NextInternalRoom != null ) {
				return NextInternalRoom.GetTileTypeAt( tilePosition );
			}

			return TileType.None;
		}

		/// <summary >
		/// Sets the tile type at the given position in the active room.
		/// </summary>
		/// <param name="tilePosition" >The tile position.</param>
		/// <param name="type" >The new tile type.</param>
		public void SetTileTypeAt( Point tilePosition, TileType type ) {
			// The active-room queries below assume a room has been spawned; before SpawnPlayer,
			// ActiveInternalRoom is null and each one throws.
			ActiveInternalRoom.SetTileTypeAt( tilePosition, type );
		}

		/// <summary >
		/// Gets the tile type at the given position in the active room.
		/// </summary>
		/// <param name="tilePosition" >The tile position.</param>
		/// <returns >The tile type.</returns>
		public TileType GetTileTypeAt( Point tilePosition ) {
			return ActiveInternalRoom.GetTileTypeAt( tilePosition );
		}

		/// <summary >
		/// Gets the tile type at the given position in the active room.
		/// </summary>
		/// <param name="tileX" >The tile x position.</param>
		/// <param name="tileY" >The tile y position.</param>
		/// <returns >The tile type.</returns>
		public TileType GetTileTypeAt( int tileX, int tileY ) {
			return ActiveInternalRoom.GetTileTypeAt( new Point( tileX, tileY ) );
		}

		/// <summary >
		/// Gets the decoration type at the given position in the active room.
		/// </summary>
		/// <param name="x" >The tile x position.</param>
		/// <param name="y" >The tile y position.</param>
		/// <returns >The decoration type.</returns>
		public int GetDecorationTypeAt( int x, int y ) {
			return GetDecorationTypeAt( new Point( x, y ) );
		}

		/// <summary >
		/// Gets the decoration type at the given position in the active room.
		/// </summary>
		/// <param name="tilePosition" >The tile position.</param>
		/// <returns >The decoration type.</returns>
		public int GetDecorationTypeAt( Point tilePosition ) {
			return ActiveInternalRoom.GetDecorationTypeAt( tilePosition );
		}

		/// <summary >
		/// Checks whether the world position is inside the active room.
		/// </summary>
		/// <param name="worldPosition" >The world position.</param>
		/// <returns >True if inside the active room.</returns>
		public bool InsideCurrentRoom( Vector2 worldPosition ) {
			return ActiveInternalRoom.InsideCurrentRoom( worldPosition );
		}

		/// <summary >
		/// Checks whether the tile position is inside the active room.
		/// </summary>
		/// <param name="tilePosition" >The tile position.</param>
		/// <returns >True if inside the active room.</returns>
		public bool InsideCurrentRoom( Point tilePosition ) {
			return ActiveInternalRoom.InsideCurrentRoom( tilePosition );
		}

		/// <summary >
		/// Changes the room to the next instead and spans a couroutine.
		/// </summary>
		/// <param name="triggeredObject" >The object triggering the change.</param>
		/// <param name="targetRoom" >The target room.</param>
		/// <returns >A useless enumerator to satisfy the coroutines requirements.</returns>
		IEnumerator ChangeRoom( ITransportationObject triggeredObject, Room targetRoom ) {
			// Same-floor change. The target loads in batches while the old room plays its pre-exit
			// effect, and then both rooms run a fixed-length slide. ActiveInternalRoom switches
			// only after the old room's exit ends.
			Room oldRoom = ActiveInternalRoom;
			NextInternalRoom = targetRoom;

			// Load the target room.
			targetRoom.Create( );
			foreach( IWorldObject obj in worldObjects ) {
				obj.PreRoomTransitionBegin( triggeredObject, false );
			}
			oldRoom.RoomComponent.PreExitBegin( triggeredObject );

			// Pre-exit progress here is the loading progress returned by LoadNextBatch, not
			// elapsed time. A room that loads quickly shortens the pre-exit effect.
			while( !targetRoom.RoomComponent.HaveFinishedLoading ) {
				float progress = targetRoom.RoomComponent.LoadNextBatch( );

				foreach( IWorldObject obj in worldObjects ) {
					obj.PreRoomTransitionTick( progress );
				}
				oldRoom.RoomComponent.PreExitTick( progress );

				yield return null;
			}

			oldRoom.RoomComponent.PreExitEnd( );
			foreach( IWorldObject obj in worldObjects ) {
				obj.PreRoomTransitionEnd( );
			}

			// Safety loop: it finishes loading if the first loop ended without loading everything.
			// With the shown code it does nothing, since the first loop only exits once loading is
			// done.
			while( !targetRoom.RoomComponent.HaveFinishedLoading ) {
				targetRoom.RoomComponent.LoadNextBatch( );

				yield return null;
			}

			// Call the beginning callbacks.
			foreach( IWorldObject obj in worldObjects ) {
				obj.RoomTransitionBegin( triggeredObject );
			}
			oldRoom.RoomComponent.ExitTransitionBegin( triggeredObject );
			targetRoom.RoomComponent.EnterTransitionBegin( triggeredObject.Target );

			// Call the tick callbacks until it's time to end the room change.
			float t = 0;
			// Time advances a fixed 1/60 per frame rather than by real frame time, so the
			// transition lasts a set number of frames. At lower frame rates it takes longer in
			// wall-clock time. For example, a RoomTransitionTime of 0.5 gives 30 ticks with
			// percentages 0, 1/30 and so on up to 29/30; the value 1.0 is never passed to the tick
			// callbacks.
			while( t < Constants.World.RoomTransitionTime ) {
				// Tick all the world objects.
				float percentage = t / Constants.World.RoomTransitionTime;
				foreach( IWorldObject obj in worldObjects ) {
					obj.RoomTransitionTick( percentage );
				}
				oldRoom.RoomComponent.ExitTransitionTick( percentage );
				targetRoom.RoomComponent.EnterTransitionTick( percentage );

				t += Constants.Elapsed;
				yield return null;
			}

			// Call the ending callbacks and cleanup.
			oldRoom.RoomComponent.ExitTransitionEnd( );
			// The switch happens after the old room's ExitTransitionEnd and before the target's
			// EnterTransitionEnd, so callbacks in EnterTransitionEnd and RoomTransitionEnd already
			// see the new room as active.
			ActiveInternalRoom = targetRoom;
			targetRoom.RoomComponent.EnterTransitionEnd( );
			foreach( IWorldObject obj in worldObjects ) {
				obj.RoomTransitionEnd( );
			}
			// The old room is destroyed only after all end callbacks, so none of them can touch a
			// destroyed room.
			oldRoom.Destroy( );
			TransitionActive = false;
			NextInternalRoom = null;
		}

		/// <summary >
		/// Changes the floor or zone to the target room which is given and spans a coroutine.
		/// </summary>
		/// <param name="triggeredObject" >The object triggering the change.</param>
		/// <param name="targetRoom" >The target room.</param>
		/// <returns >A useless enumerator to satisfy the coroutines requirements.</returns>
		IEnumerator ChangeFloorOrZone( ITransportationObject triggeredObject, Room targetRoom, bool restartingRoom, bool ignoreEffects = false, bool reallyReload = false ) {
			Room oldRoom = ActiveInternalRoom;
			NextInternalRoom = targetRoom;

			// Get the real target. Null is handled in case we're not transitioning to any specific target but 
			// instead are just reloading the same room.
			TransportationObjectHolder realTarget = new TransportationObjectHolder( triggeredObject );
			// The holder wraps the triggering object so the shop branch can swap in a different
			// Actual destination. Listeners receive the holder, never the raw trigger.
			realTarget.IsReallyReload = reallyReload;

			// Load the target room.
			foreach( IWorldObject obj in worldObjects ) {
				obj.PreRoomTransitionBegin( realTarget, restartingRoom );
			}
			oldRoom.RoomComponent.PreExitBegin( realTarget );

			// With ignoreEffects the fade loops are skipped, but every Begin and End callback
			// still fires, so listeners always see a complete sequence.
			if( !ignoreEffects ) {
				float progress = 0;
				while( progress < Constants.World.IttleFadeTime ) {
					float percentage = progress / Constants.World.IttleFadeTime;

					foreach( IWorldObject obj in worldObjects ) {
						obj.PreRoomTransitionTick( percentage );
					}
					oldRoom.RoomComponent.PreExitTick( percentage );

					progress += Constants.Elapsed;
					yield return null;
				}
			}

			oldRoom.RoomComponent.PreExitEnd( );
			foreach( IWorldObject obj in worldObjects ) {
				obj.PreRoomTransitionEnd( );
			}

			// Call the beginning callbacks.
			foreach( IWorldObject obj in worldObjects ) {
				obj.ZoneTransitionBegin( realTarget, restartingRoom );
			}
			oldRoom.RoomComponent.ExitTransitionBegin( realTarget );

			if( !ignoreEffects ) {
				// Call the tick callbacks until it's time to end the room change.
				float t = 0;
				while( t < Constants.World.FloorTransitionTimeFadeOut ) {
					// Tick all the world objects.
					float percentage = t / Constants.World.FloorTransitionTimeFadeOut;
					foreach( IWorldObject obj in worldObjects ) {
						obj.ZoneTransitionFadeOutTick( percentage );
					}
					oldRoom.RoomComponent.ExitTransitionTick( percentage );

					t += Constants.Elapsed;
					yield return null;
				}
			}

			// Call the ending callbacks and cleanup.
			foreach( IWorldObject obj in worldObjects ) {
				obj.ZoneTransitionFadeOutEnd( );
			}
			oldRoom.RoomComponent.ExitTransitionEnd( );
			// WaitingForRender stays true for exactly one yielded frame before the old room is
			// destroyed, giving renderers one frame to react to the fade-out.
			WaitingForRender = true;
			yield return null;
			WaitingForRender = false;
			oldRoom.Destroy( );

			// If we've changed the room to an itan teleport room, we should run the shoppe for that.
			if( targetRoom == null ) {
				// Must be set before TickItan starts, because the shop reads it in its own
				// Initialize and Intro.
				ItansShoppe.CameFromTeleportRoom = realTarget.Actual == ItanTeleportDoor;
				// Yielding an IEnumerator here assumes the Manager runs nested enumerators to
				// completion before resuming. The shop therefore fully ends before a destination
				// is read below.
				yield return TickItan( );
			}

			// Teleportation (itan's backyard) handler.
			if( targetRoom == null ) {
				// Get the teleport destination and spawn at the appropriate location.
				switch( ItansShoppe.TeleportDestination ) {
					case ETeleportDestinations.Forest:
						targetRoom = ( ( RoomID ) ForestStart.RoomID ).Room;
						realTarget.Actual = ForestStart;
						lastUsedEntryObject = ForestStart;
						break;
					case ETeleportDestinations.Temple:
						targetRoom = ( ( RoomID ) TempleStart.RoomID ).Room;
						realTarget.Actual = TempleStart;
						lastUsedEntryObject = TempleStart;
						break;
					case ETeleportDestinations.Volcano:
						targetRoom = ( ( RoomID ) VolcanoStart.RoomID ).Room;
						realTarget.Actual = VolcanoStart;
						lastUsedEntryObject = VolcanoStart;
						break;
					case ETeleportDestinations.TeleportRoom:
						targetRoom = ( ( RoomID ) ItanTeleportDoor.RoomID ).Room;
						realTarget.Actual = ItanTeleportDoor;
						lastUsedEntryObject = ItanTeleportDoor;
						break;
					case ETeleportDestinations.Out:
					default:
						targetRoom = ( ( RoomID ) ItanDoor.RoomID ).Room;
						realTarget.Actual = ItanDoor;
						lastUsedEntryObject = ItanDoor;
						break;
				}
				// The world objects (the music) are told of the destination as of a room reloaded:
				// its own zone and room.
				realTarget.IsReallyReload = true;
				foreach( IWorldObject obj in worldObjects ) {
					obj.ZoneTransitionBegin( realTarget, restartingRoom );
				}
			}

			// Load the target texture for the target floor and reference it for all the rooms to share to save
			// memory. We're assuming that all zones use the same kind of resolutions and sizes for their rooms.
			ActiveTilesetIndex = targetRoom.Floor.TilesetIndex;
			if( RoomMeshTileset != null ) {
				// The previous atlas is unloaded before the next one loads, so only one floor
				// atlas is held at a time. Rooms keep the shared reference, not a copy.
				Resources.UnloadAsset( RoomMeshTileset );
			}
			// Floor.Index is 0-based, while the resource path is 1-based. For example, a zone
			// named "Cave" on floor index 0 gives "cave1" and the path "Rooms/cave1/cave1_atlas".
			// If no resource matches, Load returns null and RoomMeshTileset becomes null without
			// an error.
			string zoneBackgroundName = targetRoom.Floor.Zone.Name.ToLower( ) + ( targetRoom.Floor.Index + 1 );
			RoomMeshTileset = Resources.Load( string.Format( @"Rooms/{0}/{0}_atlas", zoneBackgroundName ), typeof( Texture2D ) ) as Texture2D;

			// Create and fade in.
			targetRoom.Create( );
			// The room is loaded in one go because the screen is faded out, so a stall here is
			// hidden, unlike the batched loading in ChangeRoom.
			targetRoom.RoomComponent.LoadAll( );
			// Unlike ChangeRoom, the room becomes active before the fade-in callbacks, so fade-in
			// listeners already see the new room.
			ActiveInternalRoom = targetRoom;
			foreach( IWorldObject obj in worldObjects ) {
				obj.ZoneTransitionFadeInBegin( );
			}
			targetRoom.RoomComponent.EnterTransitionBegin( realTarget );

			if( !ignoreEffects ) {
				float t = 0;
				while( t < Constants.World.FloorTransitionTimeFadeIn ) {
					// Tick all the world objects.
					float percentage = t / Constants.World.FloorTransitionTimeFadeIn;
					foreach( IWorldObject obj in worldObjects ) {
						obj.ZoneTransitionFadeInTick( percentage );
					}
					targetRoom.RoomComponent.EnterTransitionTick( percentage );

					t += Constants.Elapsed;
					yield return null;
				}
			}

			// Call the ending callbacks and cleanup.
			targetRoom.RoomComponent.EnterTransitionEnd( );
			foreach( IWorldObject obj in worldObjects ) {
				obj.ZoneTransitionEnd( );
			}
			TransitionActive = false;
			NextInternalRoom = null;
		}

		/// <summary>
		/// Main loop for the itan's shoppe.
		/// </summary>
		/// <returns>Useless enumerator.</returns>
		IEnumerator TickItan( ) {
			// The shop loop runs in three stages. It first waits through the intro animation, then
			// ticks until Tick returns true, and finally waits through the outro before Cleanup.
			ItansShoppe.Initialize( );
			ItansShoppe.Intro( );
			while( ItansShoppe.IsAnimating ) {
				yield return null;
			}
			while( true ) {
				bool shouldRestoreNextFrame = ItansShoppe.Tick( );
				if( shouldRestoreNextFrame ) {
					break;
				}
				yield return null;
			}
			ItansShoppe.Outro( );
			while( ItansShoppe.IsAnimating ) {
				yield return null;
			}
			ItansShoppe.Cleanup( );
		}

		/// <summary>
		/// Spawns the player at the designated player spawn position. This will override any prior used entry points.
		/// </summary>
		/// <param name="playerSpawn">The player spawn to use.</param>
		internal void SpawnPlayer( PlayerSpawn playerSpawn ) {
			RoomID targetRoomID = ( RoomID ) playerSpawn.RoomID;
			Room targetRoom = targetRoomID.Room;

			// Begin the real room change.
			TransitionActive = true;

			// Load the target texture for the target floor and reference it for all the rooms to share to save
			// memory. We're assuming that all zones use the same kind of resolutions and sizes for their rooms.
			ActiveTilesetIndex = targetRoom.Floor.TilesetIndex;
			// Same atlas path rule as in ChangeFloorOrZone. Unlike that path, the previous
			// RoomMeshTileset is not unloaded here.
			string zoneBackgroundName = targetRoom.Floor.Zone.Name.ToLower( ) + ( targetRoom.Floor.Index + 1 );
			RoomMeshTileset = Resources.Load( string.Format( @"Rooms/{0}/{0}_atlas", zoneBackgroundName ), typeof( Texture2D ) ) as Texture2D;

			// Create and load the room.
			targetRoom.Create( );
			targetRoom.RoomComponent.LoadAll( );

			// Spawn the player.
			lastUsedEntryObject = playerSpawn;
			// The spawn becomes the last entry object before spawning, so a later RestartRoom
			// respawns the player here.
			lastUsedEntryObject.PlayerSpawn.SpawnPlayer( playerSpawn.TilePosition, targetRoom.RoomComponent );
			targetRoom.RoomComponent.EnterTransitionBegin( playerSpawn );
			// Made active between the enter Begin and End calls, matching the order used in
			// ChangeFloorOrZone.
			ActiveInternalRoom = targetRoom;
			targetRoom.RoomComponent.EnterTransitionEnd( );

			// End the transition.
			TransitionActive = false;
		}

		/// <summary>
		/// Spawns the player in a room based on the string id of the zone and the floor index where the room is
		/// located.
		/// </summary>
		/// <param name="zoneID">The id of the zone.</param>
		/// <param name="floorIndex">The index of the floor.</param>
		/// <param name="roomX">The width index of the room.</param>
		/// <param name="roomY">The height index of the room.</param>
		/// <param name="tile">The tile on the room which the player is spawned.</param>
		/// <param name="prefabList">The room prefab list.</param>
		internal void SpawnPlayer( string zoneID, int floorIndex, int roomX, int roomY, Point tile, PrefabList prefabList ) {
			// Get the zone.
			int zoneIndex = -1;
			// Zone names are compared case-sensitively, and the first match wins. If no zone
			// matches, zoneIndex stays -1 and the indexing below throws IndexOutOfRangeException.
			for( int i = 0; i < zones.Length; i++ ) {
				if( zones[ i ].Name == zoneID ) {
					zoneIndex = i;
					break;
				}
			}
			Room targetRoom = zones[ zoneIndex ].Floors[ floorIndex ].Rooms[ roomX, roomY ];

			// Create a player spawn and add it to the room.
			saveFilePlayerSpawn = ( PlayerSpawn ) ObjectFactory.CreateObject( prefabList, new FileTile( tile, ObjectType.PlayerSpawn, new Dictionary < string, Variable >( ) ) );
			saveFilePlayerSpawn.RoomID = targetRoom.RoomID;
			targetRoom.Data.StaticObjects.Add( saveFilePlayerSpawn );

			SpawnPlayer( saveFilePlayerSpawn );
		}

		/// <summary >
		/// Checks whether the floors of the rooms the room id objects refer to match.
		/// </summary>
		/// <param name="x" >The first room id object.</param>
		/// <param name="y" >The second room id object.</param>
		/// <returns >True if the floors match. False if not.</returns>
		public static bool IsSameFloor( IRoomID x, IRoomID y ) {
			RoomID xRoomID = ( RoomID ) x;
			RoomID yRoomID = ( RoomID ) y;

			// Both ids must be concrete RoomID instances with a resolved Room; otherwise the cast
			// or the member access throws. The same applies to IsSameZone.
			return xRoomID.Room.Floor == yRoomID.Room.Floor;
		}

		/// <summary >
		/// Checks whether the floors of the rooms the room id objects refer to match.
		/// </summary>
		/// <param name="x" >The first room id object.</param>
		/// <param name="y" >The second room id object.</param>
		/// <returns >True if the floors match. False if not.</returns>
		public bool SameFloor( IRoomID x, IRoomID y ) {
			return IsSameFloor( x, y );
		}

		/// <summary >
		/// Checks whether the zones of the rooms the room id objects refer to match.
		/// </summary>
		/// <param name="x" >The first room id object.</param>
		/// <param name="y" >The second room id object.</param>
		/// <returns >True if the zones match. False if not.</returns>
		public static bool IsSameZone( IRoomID x, IRoomID y ) {
			RoomID xRoomID = ( RoomID ) x;
			RoomID yRoomID = ( RoomID ) y;

			return xRoomID.Room.Floor.Zone == yRoomID.Room.Floor.Zone;
		}

		/// <summary >
		/// Checks whether the zones of the rooms the room id objects refer to match.
		/// </summary>
		/// <param name="x" >The first room id object.</param>
		/// <param name="y" >The second room id object.</param>
		/// <returns >True if the zones match. False if not.</returns>
		public bool SameZone( IRoomID x, IRoomID y ) {
			return IsSameZone( x, y );
		}

		/// <summary>
		/// Forcefully unloads the resources.
		/// </summary>
		void ForceUnloadMaterials ( ) {
			// Unload all the materials to avoid copies of the same tileset floating around.
			UnityEngine.Object[] allObjects = Resources.FindObjectsOfTypeAll( typeof( Material ) );
			for( int i = 0; i < allObjects.Length; i++ ) {
				switch( allObjects[ i ].name ) {
					case "Fishbun":
					case "DeerJenny":
					case "Ghost":
					case "IceMonster":
					case "JennyRichBlue":
					case "JennyRichGreen":
					case "JennyRichYellow":
					case "Pancake":
					case "PetalSlug":
					case "TheLichousTurnip":
					case "TheRuby":
					case "Titan":
					case "Turnip":
					case "Volcano":
					case "Cactus":
					case "MagmaBall":
					case "Axe":
					case "Thorn": 
					case "Laser":
					case "Warp":
					case "Bomb":
					case "Gate":
					case "TileMaterial":
					case "DoorMaterial":
					case "Track":
					case "OldManMaterial":
					case "Chest":
					case "Mirror":
					case "Layer1":
					case "Layer2":
					case "Layer3":
					case "Layer4":
					case "Layer5":
					case "Layer6":
					case "Layer7":
					case "AcceptDecline":
					case "ItanPlayer":
					case "Itan":
					case "CastleFloor1":
					case "CastleFloor2":
					case "Cave":
					case "Ice":
					case "Overworld":
					case "Overworld2":
					case "Portal2":
					case "0":
					case "1":
					case "2":
					case "3":
					case "4":
					case "5":
					case "6":
					case "7":
					case "8":
					case "9":
						Material mat = allObjects[ i ] as Material;
						if( mat.mainTexture != null )
							Resources.UnloadAsset( mat.mainTexture );
						Resources.UnloadAsset( mat );
						break;
					// Skip unimportant or pointless resources.
					default:
						continue;
				}
			}
		}

		#endregion
	}
}
