/*
 * Places a Unity camera over the 2D world so that each late tick it follows the player, with the
 * view clamped inside the active room unless the camera is detached. Scripted moves (move-to,
 * return, boss intro and boss death) detach it and animate it through coroutines started on the
 * shared coroutine manager, and room transitions interpolate between two stored positions at the
 * rate an outside caller drives. Every placement after Initialize goes through the one-argument
 * SetPosition, which adds the shake offset that Tick updates and snaps to a fixed grid. The camera
 * also swaps a top-layer material for each zone and floor, and moves a few named water meshes
 * once. Initialize has to run before any room clamping, because it applies the aspect ratio that
 * the half-width uses.
 */
using UnityEngine;
using System.Collections;
using Core;
using Core.Utility;
using Coroutines;
using World.Interfaces;


/* This class is responsible for no less than adjusting which parts of the world are visible in game.
 * It acts as a handler for showing and making camera actions for regions of the map.
 * The main purpose is to segregate one room into atleast one camera view at a time.
 */
[RequireComponent( typeof( Camera ) )]
public class WorldCamera : MonoBehaviour, IUpdatable, IWorldObject
{
	/* Private members */
	[SerializeField] private HUDCamera _hudCamera = null;
	[SerializeField] private Curtains _curtains = null;
	[SerializeField] private InfoScreen _infoScreen = null;
	[SerializeField] private MeshRenderer _topLayerPlane = null;

	/// <summary>
	/// Written by RoomTransitionBegin and read by RoomTransitionTick and RoomTransitionEnd, so
	/// Begin must come first in each transition.
	/// </summary>
	private Vector2 transitionBeginPosition;
	private Vector2 transitionEndPosition;

	/// <summary>
	/// Each handle is non-null while its coroutine runs, and each coroutine clears its own handle
	/// at the end; IsInCutscene reads both.
	/// </summary>
	private Coroutines.ICoroutineID bossCutscene;
	private Coroutines.ICoroutineID moveCutscene;

	/// <summary>
	/// Only x and y are used, because SetPosition casts the offset to Vector2.
	/// </summary>
	private Vector3 shake = Vector3.zero;

	private Player player;

	private bool preparingCutscene;

	/// <summary>
	/// Counts ticks so the shake changes only every ShakeFrequency ticks.
	/// </summary>
	private int shakeFrequencyCounter;
	private float shakeStrength;
	private float shakeNegation;

	/// <summary>
	/// Lets the first LateTick run the zone setup once, after startup has finished.
	/// </summary>
	private bool init = false;


	/* Public Properties */

	public Player Player					{ set { player = value; IsDetached = false; } }

	public bool IsDetached					{ get; set; }
	/// <summary>
	/// The getter also counts running coroutines, but the setter sets only the preparing flag.
	/// </summary>
	public bool IsInCutscene				{ get { return preparingCutscene || bossCutscene != null || moveCutscene != null; } set { preparingCutscene = value; } }
	public Curtains Curtains				{ get { return _curtains; } }
	public InfoScreen InfoScreen			{ get { return _infoScreen; } }
	public MeshRenderer TopLayer			{ get { return _topLayerPlane; } }

	// Part of IWorldObject interface
	public float WidthInTiles				{ get; private set; }
	/// <summary>
	/// Height is fixed; WidthInTiles is derived from it whenever the aspect ratio changes.
	/// </summary>
	public float HeightInTiles				{ get { return 7.5f; } }
	/// <summary>
	/// The depth used for every camera placement: MaxDepth plus twice the near clip plane distance.
	/// </summary>
	public float Depth						{ get { return Position2D.MaxDepth + camera.nearClipPlane * 2.0f; } }
	public int UpdateOrder					{ get { return Constants.UpdateOrder.WorldCamera; } }
	public int StartOrder					{ get { return Constants.StartupOrder.WorldCamera; } }

	public Vector2 Position					{ get {	return Position2D.FromVector3( transform.position ); } }

	#region MonoBehaviour
	void Awake()
	{
		// Registering here makes the UpdateManager drive Tick and LateTick on the World layer.
		Core.UpdateManager.Add( this, Core.UpdateLayer.World );
	}
	void Start()
	{
		_curtains.SetPosition( camera );
	}
	#endregion

	#region IWorldObject
	public void Initialize()
	{
		transform.position = Position2D.ToVector3( Vector2.zero, Depth );
		// Subscribes first, then calls the handler once by hand so the current aspect is applied
		// right away.
		_hudCamera.AspectRatioChanged += AspectRatioChanged;
		AspectRatioChanged( _hudCamera );
		// Stays detached until the Player setter clears this flag.
		IsDetached = true;
		Services.World.AddObject( this );
	}
	public void SetPosition( Vector2 targetPosition, IRoomID targetRoom )
	{
		SetPosition( CalculateCameraPosition( targetPosition, targetRoom ) );
	}
	private void AspectRatioChanged( HUDCamera obj )
	{
		camera.aspect = _hudCamera.CameraAspectRatio;
		// For example, with an aspect of 16/9 the width is 7.5 * 16/9 = 13.33 tiles.
		WidthInTiles = HeightInTiles * _hudCamera.CameraAspectRatio;
		camera.targetTexture = _hudCamera.RenderTexture;
	}
	public void Cleanup()
	{
		// Do nothing.
	}
	#endregion

	#region IUpdate
	public void Tick()
	{
		// The counter is reset at each multiple so it never grows large; with a frequency of 3,
		// the shake updates on every third tick.
		if( ( ++shakeFrequencyCounter % Constants.CameraEffects.ShakeFrequency ) == 0 )
		{
			if( shake != Vector3.zero && shakeStrength > 0.0f )
			{
				// Decays linearly; for example, strength 1, negation 2 and Elapsed 0.1 give 0.8.
				// Once the strength reaches zero, the lerp below also stays at zero.
				shakeStrength -= shakeNegation * Constants.Elapsed;
				if( shakeStrength <= 0.0f )
				{
					shakeStrength = 0.0f;
					shake = Vector3.zero;
				}
				// Moving halfway toward a new random point, within a radius of the current
				// strength, smooths the jitter.
				shake = Vector3.Lerp( shake, UnityEngine.Random.insideUnitSphere * shakeStrength, 0.5f );
			}
			shakeFrequencyCounter = 0;
		}
	}
	public void Impact( float strength, float negation )
	{
		// Replaces any running shake rather than adding to it.
		shakeStrength = strength;
		shakeNegation = negation;
		shake = UnityEngine.Random.insideUnitSphere * shakeStrength;
	}

	private bool IsPointWithin( int px, int py, Core.Point topLeft, Core.Point bottomRight )
	{
		// Top-left is inclusive and bottom-right is exclusive.
		return px >= topLeft.X && px < bottomRight.X && py >= topLeft.Y && py < bottomRight.Y;
	}

	public void LateTick()
	{
		if( init == false )
		{
			ChangeTopLayer();
			SpecialCaseForWaterEffect();
			init = true;
		}
		if( IsDetached == false )
		{
			// Clamping to the active room happens inside SetPosition(position, room).
			SetPosition( player.Position + Constants.Camera.PlayerFollowOffset, Services.World.ActiveRoomID );
		}
	}
	#endregion


	/* 
     * Camera Actions.
     * Methods and delegates below are utility for scripting. The methods performs a camera effect specified by the method name.
     */
	
	//Camera move to cutscene
	public void MoveCameraTo( Vector3 position, float time )
	{
		// The camera stays detached after the move; ReturnFromCutscene is what reattaches it.
		IsDetached = true;
		moveCutscene = Services.CoroutineManager.StartCoroutine( CameraMovementTo( position, time ) );
		player.Animator.State = PlayerAnimation.Standing;
	}
	public IEnumerator CameraMovementTo( Vector3? position = null, float time = 1.0f )
	{
		if( position != null )
		{
			// Starts from the clamped follow position, not from the current transform, so any
			// shake already applied is ignored.
			Vector2 startPosition = CalculateCameraPosition( player.Position + Constants.Camera.PlayerFollowOffset, Services.World.ActiveRoomID );
			Vector2 targetPosition = ( Vector2 )position.Value + Constants.Camera.PlayerFollowOffset;
			// Skips the animation when the start is within 0.05 of the target.
			if( ( startPosition - targetPosition ).magnitude > 0.05f )
			{
				// t goes up by Elapsed each frame. With time 1 and Elapsed 0.25, frames run at 0,
				// 0.25, 0.5 and 0.75, and no final snap to the target follows.
				for( float t = 0.0f; t < time; t += Constants.Elapsed )
				{
					SetPosition( Misc.SmoothStep( startPosition, targetPosition, t / time ), Services.World.ActiveRoomID );
					yield return null;
				}
			}
		}
		moveCutscene = null;
		yield return null;
	}

	/* Boss Camera */
	public void BossIntroCutscene( IBoss boss )
	{
		CancelAllBossCutscenes();
		IsDetached = true;
		bossCutscene = Services.CoroutineManager.StartCoroutine( BossIntroCameraMovement( boss ) );
		player.Animator.State = PlayerAnimation.Standing;
	}
	public void CancelAllBossCutscenes()
	{
		// The field is cleared before Stop, so it never refers to a stopped coroutine.
		Coroutines.ICoroutineID bossBattleCoroutine = bossCutscene;
		bossCutscene = null;
		if( bossBattleCoroutine != null )
		{
			bossBattleCoroutine.Stop();
		}
	}
	IEnumerator BossIntroCameraMovement( IBoss boss )
	{
		Vector2 startPosition = CalculateCameraPosition( player.Position + Constants.Camera.PlayerFollowOffset, Services.World.ActiveRoomID );
		Vector2 targetPosition = boss.CameraPosition + Constants.Camera.PlayerFollowOffset;

		// Two seconds in, then a hold until the boss finishes its intro, then one second back. The
		// hold sets the position every frame so that shake still applies.
		for( float t = 0.0f; t < 2.0f; t += Constants.Elapsed )
		{
			SetPosition( Misc.SmoothStep( startPosition, targetPosition, t / 2.0f ), Services.World.ActiveRoomID );
			yield return null;
		}
		SetPosition( targetPosition, Services.World.ActiveRoomID );

		while( boss.IntroCutsceneDone == false )
		{
			SetPosition( targetPosition, Services.World.ActiveRoomID );
			yield return null;
		}
		for( float t = 0.0f; t < 1.0f; t += Constants.Elapsed )
		{
			SetPosition( Misc.SmoothStep( targetPosition, startPosition, t / 1.0f ), Services.World.ActiveRoomID );
			yield return null;
		}
		SetPosition( startPosition, Services.World.ActiveRoomID );
		yield return null;
		// Reattaches only one frame after the snap back to the start.
		IsDetached = false;
		bossCutscene = null;
	}

	public void BossDeathCutscene( IBoss boss )
	{
		CancelAllBossCutscenes();
		IsDetached = true;
		bossCutscene = Services.CoroutineManager.StartCoroutine( BossDeathCameraMovement( boss ) );
		player.Animator.State = PlayerAnimation.Standing;
	}
	/// <summary>
	/// Calls the boss in order: arrived, then a one-second wait, then movement done, then a wait
	/// until the death animation stops, a 0.33 s pause, and a 0.5 s move back.
	/// </summary>
	IEnumerator BossDeathCameraMovement( IBoss boss )
	{
		float time = 1.0f;

		Vector2 startPosition = CalculateCameraPosition( player.Position + Constants.Camera.PlayerFollowOffset, Services.World.ActiveRoomID );
		Vector2 targetPosition = boss.CameraPosition + Constants.Camera.PlayerFollowOffset;

		for( float t = 0.0f; t < time; t += Constants.Elapsed )
		{
			SetPosition( Misc.SmoothStep( startPosition, targetPosition, t / time ), Services.World.ActiveRoomID );
			yield return null;
		}
		SetPosition( targetPosition, Services.World.ActiveRoomID );

		boss.OnDeathCameraArrived();

		yield return Core.Utility.Coroutines.WaitForTime( 1.0f );

		boss.OnDeathCameraMovementDone();

		while( boss.DeathAnimationIsRunning == true )
		{
			yield return null;
		}

		yield return Core.Utility.Coroutines.WaitForTime( 0.33f );

		time = 0.5f;

		for( float t = 0.0f; t < time; t += Constants.Elapsed )
		{
			SetPosition( Misc.SmoothStep( targetPosition, startPosition, t / time ), Services.World.ActiveRoomID );
			yield return null;
		}
		SetPosition( startPosition, Services.World.ActiveRoomID );
		yield return null;
		IsDetached = false;
		bossCutscene = null;
	}

	public void ReturnFromCutscene( float time = 2.0f, returnFunc func = null )
	{
		IsDetached = true;
		// Unlike the other cutscenes, this one is started explicitly on the World coroutine layer.
		moveCutscene = Services.CoroutineManager.StartCoroutine( ReturnCameraMovement( time, func ), null, Coroutines.CoroutineLayer.World );
	}

	IEnumerator ReturnCameraMovement( float time, returnFunc func )
	{
		// Starts from the real transform, which already includes shake and grid snapping.
		Vector2 startPosition = Position2D.FromVector3( transform.position );
		for( float t = 0.0f; t < 1.0f; t += Constants.Elapsed )
		{
			// The target is recomputed each frame so it follows a moving player. The early break
			// compares it with the fixed start, not with the current position.
			Vector2 playerPosition = CalculateCameraPosition( player.Position + Constants.Camera.PlayerFollowOffset, Services.World.ActiveRoomID );
			SetPosition( Misc.SmoothStep( startPosition, playerPosition, t / 1.0f ), Services.World.ActiveRoomID );
			if( ( startPosition - playerPosition ).magnitude < 0.05f )
			{
				break;
			}
			yield return null;
		}
		if( func != null )
		{
			// The callback runs after the move, before follow resumes.
			func();
		}
		IsDetached = false;
		moveCutscene = null;
	}

	Vector2 CalculateCameraPosition( Vector2 position, IRoomID room )
	{
		Vector2 roomOrigin = Core.Utility.Position.ToWorldPositionFromRoom( room.Data.Index );
		Vector2 roomEnd = roomOrigin + new Vector2( room.Data.Width, room.Data.Height );
		float halfHeight = HeightInTiles / 2.0f;
		// Equal to WidthInTiles / 2; with halfHeight 3.75 and aspect 16/9 it gives 6.67, so in a
		// room starting at x 0 that is 20 wide, x is clamped to the range 6.67 to 13.33.
		float halfWidth = halfHeight * _hudCamera.CameraAspectRatio;
		float x = Mathf.Clamp( position.x, roomOrigin.x + halfWidth, roomEnd.x - halfWidth );
		float y = Mathf.Clamp( position.y, roomOrigin.y + halfHeight, roomEnd.y - halfHeight );
		return new Vector2( x, y );
	}

	// Set the actual position of the camera
	void SetPosition( Vector2 newPosition )
	{
		newPosition += ( Vector2 )shake;
		// Snaps to the centre of a 1/96 step; for example, x = 1.0 gives floor(96) + 0.5 = 96.5,
		// and 96.5 / 96 = 1.005208.
		float roundedX = ( float )( ( System.Math.Floor( ( newPosition.x / 0.010416666666666666 ) ) + 0.5 ) * 0.010416666666666666 );
		float roundedY = ( float )( ( System.Math.Floor( ( newPosition.y / 0.010416666666666666 ) ) + 0.5 ) * 0.010416666666666666 );
		transform.position = Position2D.ToVector3( new Vector2( roundedX, roundedY ), Depth );
	}

	#region Room transitions
	// Room Transitions
	public void RoomTransitionBegin( ITransportationObject triggeredObject )
	{
		IsDetached = true;
		transitionBeginPosition = Position;
		// The end position is computed for the player's arrival point in the target room, so it is
		// already clamped to that room.
		Vector2 playerToPosition = player.Character.CalculatePosition( triggeredObject.Target.PlayerPosition );
		transitionEndPosition = CalculateCameraPosition( playerToPosition + Constants.Camera.PlayerFollowOffset, triggeredObject.Target.RoomID );
	}
	public void RoomTransitionTick( float f )
	{
		// Mathf.SmoothStep clamps f to 0..1 and eases it; the lerp uses the unclamped SetPosition
		// because both ends were clamped beforehand.
		float smoothStep = Mathf.SmoothStep( 0.0f, 1.0f, f );
		SetPosition( Vector2.Lerp( transitionBeginPosition, transitionEndPosition, smoothStep ) );
	}
	public void RoomTransitionEnd()
	{
		SetPosition( transitionEndPosition );
		// The new room may be one of the water special cases.
		SpecialCaseForWaterEffect();
		IsDetached = false;
	}
	#endregion

	#region Zone Transitions
	private void ChangeTopLayer()
	{
		// Builds the resource key from the lowercased zone name plus the floor index + 1, so floor
		// index 0 of zone "Eastern" loads "Rooms/FX/top_eastern1".
		string activeRoomMesh = Services.World.ActiveZone.Name.ToLower() + ( Services.World.ActiveFloor.Index + 1 ).ToString();
		// Destroys the current material before it is replaced.
		UnityEngine.Object.Destroy( Services.WorldCamera.TopLayer.material );
		Material topMaterial = Resources.Load( "Rooms/FX/top_" + activeRoomMesh, typeof( Material ) ) as Material;
		// Hides the plane when the zone has no such material.
		TopLayer.renderer.enabled = ( topMaterial != null );
		TopLayer.material = topMaterial;
	}
	public void ZoneTransitionBegin( ITransportationObject triggeredObject, bool restartingRoom )
	{
		// Do nothing
	}
	public void ZoneTransitionFadeOutTick( float f )
	{
		// Do nothing
	}
	public void ZoneTransitionFadeOutEnd()
	{
		// Do Nothing
	}
	public void ZoneTransitionFadeInBegin()
	{
		ChangeTopLayer();
		SpecialCaseForWaterEffect();
	}
	/// <summary>
	/// The water meshes already moved by SpecialCaseForWaterEffect.
	/// </summary>
	private System.Collections.Generic.HashSet<string> offsetWaterMeshes = new System.Collections.Generic.HashSet<string>();
	/// <summary>
	/// Runs only when IsOuya.WellIsIt is false. Add is called only after the room index matches,
	/// and it returns false for a name already in the set, which blocks a second offset.
	/// </summary>
	void SpecialCaseForWaterEffect()
	{
		// Offsets are added to the current localPosition, once for each mesh: entering the same
		// room again leaves it where it is.
		if( IsOuya.WellIsIt == false )
		{
			string activeRoomMesh = Services.World.ActiveZone.Name.ToLower() + ( Services.World.ActiveFloor.Index + 1 ).ToString();
			if( activeRoomMesh == "mainpath1" )
			{
				if( Services.World.ActiveRoomID.Data.Index.X == 3 )
				{
					if( Services.World.ActiveRoomID.Data.Index.Y == 4 && offsetWaterMeshes.Add( "FxMesh4-6" ) )
					{
						GameObject.Find( "FxMesh4-6" ).transform.localPosition += new Vector3( 0.0f, -0.4f, 0.0f );
					}
				}
			}
			else if( activeRoomMesh == "demob1" )
			{
				if( Services.World.ActiveRoomID.Data.Index.X == 2 )
				{
					if( Services.World.ActiveRoomID.Data.Index.Y == 3 && offsetWaterMeshes.Add( "FxMesh3-5" ) )
					{
						GameObject.Find( "FxMesh3-5" ).transform.localPosition += new Vector3( 0.0f, -0.4f, 0.0f );
					}
				}
			}
			else if( activeRoomMesh == "eastern1" )
			{
				if( Services.World.ActiveRoomID.Data.Index.X == 6 )
				{
					if( Services.World.ActiveRoomID.Data.Index.Y == 3 && offsetWaterMeshes.Add( "FxMesh7-4" ) )
					{
						GameObject.Find( "FxMesh7-4" ).transform.localPosition += new Vector3( 0.6f, 0.0f, 0.0f );
					}
				}
			}
		}
	}
	public void ZoneTransitionFadeInTick( float f )
	{
		//Do Nothing
	}
	public void ZoneTransitionEnd()
	{
		//Do Nothing
	}
	#endregion

	#region Pre-Room Transition Event
	/// <summary>
	/// Pre-room transition events cause no camera change; the camera starts moving in
	/// RoomTransitionBegin.
	/// </summary>
	public void PreRoomTransitionBegin( ITransportationObject triggeredObject, bool restartingRoom )
	{
		//Do Nothing
	}
	public void PreRoomTransitionTick( float f )
	{
		//Do Nothing
	}
	public void PreRoomTransitionEnd()
	{
		//Do Nothing
	}
	#endregion


	#region Delegates
	/// <summary>
	/// The callback type for ReturnFromCutscene; it runs once the camera reaches the player.
	/// </summary>
	public delegate void returnFunc();
	#endregion
}
