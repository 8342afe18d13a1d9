using System.Collections;
using Core;
using Core.Collision;
using Input;
using UnityEngine;

/// <summary>
/// The player on the player prefab, with its Character and Position2D. It walks by the movement
/// input through Character.Move, faces the way it walks, swings its weapon on Attack, uses the ice
/// wand on IceWand and the portal block and wand on PortalWand, pushes what it leans on, and at
/// zero health dies and has the room restarted. In a room change it slides with the rooms to
/// where it comes in; through a door or stairs to another floor or zone it fades out, and fades in
/// where it comes out.
/// </summary>
[RequireComponent(typeof(Character))]
public class Player : MonoBehaviour, IUpdatable, World.Interfaces.IWorldObject
{
	[SerializeField] private MeleeWeapon _stick;
	[SerializeField] private MeleeWeapon _fireSword;
	[SerializeField] private Tool _iceWand;
	[SerializeField] private Tool _teleportWand;
	[SerializeField] private Tool _teleportTarget;
	[SerializeField] private string _animationGroup = "Player";
	[SerializeField] private SpeechBubble _speechBubblePrefab;

	private Vector2 moveDirection;
	private Remarkable remark;
	private SpeechBubble speechBubble;
	private Pushable leanedOn, leaning;
	private float leanCounter;
	private World.Interfaces.ITransportationObject transition;
	private bool restarting;
	private Vector2 slideFrom, slideTo;

	public Character Character { get; private set; }
	public PlayerAnimator Animator { get; private set; }
	public Direction Facing { get; private set; }
	public bool BossDied { get; set; }
	public bool IsDying { get; private set; }
	public bool IgnoreRestartRoom { get; set; }
	public bool HasOpenedMoneyChestRecently { get; set; }
	public TeleportTarget ActiveTeleportTarget { get; private set; }

	public Vector2 Position { get { return Character.Position; } }
	public int Health { get { return Character.Health; } }
	public int Coins { get { return Profile.ActiveProfile.Gold; } }
	public float Alpha { set { Animator.Alpha = value; } }

	public MeleeWeapon Stick { get { return _stick; } }
	public MeleeWeapon FireSword { get { return _fireSword; } }
	public Tool IceWand { get { return _iceWand; } }
	public Tool TeleportWand { get { return _teleportWand; } }
	public Tool TeleportTarget { get { return _teleportTarget; } }
	/// <summary>
	/// The fire sword replaces the stick once it is unlocked.
	/// </summary>
	public MeleeWeapon CurrentWeapon { get { return FireSword.IsUnlocked ? FireSword : Stick; } }

	public int UpdateOrder { get { return Constants.UpdateOrder.Player; } }
	public int StartOrder { get { return Constants.StartupOrder.Player; } }

	void Awake()
	{
		Character = GetComponent<Character>();
		Facing = Direction.Down;
	}

	/// <summary>
	/// Runs after PlayerSpawn has placed the player, so Set puts the feet on that tile, and after
	/// the HUD's Initialize, so the HUD's paper can show the profile's paper pieces and its tool
	/// buttons the profile's tools.
	/// </summary>
	void Start()
	{
		Animator = new PlayerAnimator();
		Animator.Create(_animationGroup, transform);
		Character.Set(Constants.Player, Animator.GameObject, this);
		Character.IsVisible = true;
		Character.Collider.Register();
		Character.DeathCallback += Die;
		Character.Collider.CollisionCallback += OnBodyCollision;
		UpdateManager.Add(this, UpdateLayer.Player);
		Services.World.AddObject(this);
		speechBubble = (SpeechBubble)Instantiate(_speechBubblePrefab);
		speechBubble.transform.parent = transform;
		Input.Manager.BindMovement(OnMove, Layer.Game);
		Input.Manager.Bind("Attack", OnAttack, Layer.Game);
		Input.Manager.Bind("IceWand", OnIceWand, Layer.Game);
		Input.Manager.Bind("PortalWand", OnPortalWand, Layer.Game);
		Input.Manager.Bind("Tippsie", OnTippsie, Layer.Game);
		Services.HUD.Paper = Profile.ActiveProfile.PaperPieces;
		Services.HUD.ShowTools();
	}

	/// <summary>
	/// The input bindings go with the scene's input manager, which may be gone already when the
	/// scene ends.
	/// </summary>
	void OnDestroy()
	{
		UpdateManager.Remove(this, UpdateLayer.Player);
	}

	public void Initialize() { }
	public void Cleanup() { }

	/// <summary>
	/// Walks one step by this frame's movement input, unless the room is changing; the input is
	/// used once and cleared. Leaning on the same pushable for PushWaitTime pushes it one tile the
	/// way the player faces.
	/// </summary>
	public void Tick()
	{
		Character.Tick();
		leaning = null;
		if (moveDirection != Vector2.zero && !Character.IsKnocked && !IsDying && !CurrentWeapon.IsAttacking && !Services.World.TransitionActive)
		{
			Facing = Core.Utility.Position.GeneralDirectionFromVector(moveDirection);
			Animator.LookDirection = Facing;
			Animator.State = PlayerAnimation.Walk;
			Character.Move(moveDirection.normalized);
		}
		else if (Animator.State == PlayerAnimation.Walk || Animator.State == PlayerAnimation.Push || (Animator.State == PlayerAnimation.Attack && !CurrentWeapon.IsAttacking))
		{
			Animator.State = PlayerAnimation.Standing;
		}
		leanCounter = leaning != null && leaning == leanedOn ? leanCounter + Time.deltaTime : 0f;
		leanedOn = leaning;
		if (leaning != null)
		{
			Animator.State = PlayerAnimation.Push;
			if (leanCounter >= Constants.Player.PushWaitTime)
			{
				leaning.Push(Facing);
				leanCounter = 0f;
			}
		}
		moveDirection = Vector2.zero;
	}

	/// <summary>
	/// A walk blocked by a pushable leans on it when the pushable lies the way the player faces
	/// and is lined up with the player within the push thresholds of that axis.
	/// </summary>
	private void OnBodyCollision(RectCollider self, RectCollider other)
	{
		Pushable pushable = other.Tag as Pushable;
		if (pushable != null && !pushable.IsMoving)
		{
			Vector2 offset = other.Center - self.Center;
			Vector2 facing = Core.Utility.Position.GetVectorFromDirection(Facing);
			bool horizontal = facing.x != 0f;
			float across = Mathf.Abs(horizontal ? offset.y : offset.x);
			float min = horizontal ? Constants.Player.PushHorizontalMin : Constants.Player.PushVerticalMin;
			float max = horizontal ? Constants.Player.PushHorizontalMax : Constants.Player.PushVerticalMax;
			if (offset.x * facing.x + offset.y * facing.y > 0f && across >= min && across <= max)
			{
				leaning = pushable;
			}
		}
	}

	public void LateTick()
	{
		Character.LateTick();
	}

	private void OnMove(Vector2 direction, float strength)
	{
		moveDirection = direction;
	}

	private void OnAttack(InputAction action)
	{
		if (action == InputAction.Pressed && !IsDying && !CurrentWeapon.IsAttacking)
		{
			Animator.State = PlayerAnimation.Attack;
			CurrentWeapon.Attack(Facing, Character.Center);
		}
	}

	private void OnIceWand(InputAction action)
	{
		if (action == InputAction.Pressed && !IsDying)
		{
			IceWand.Use(Facing, Character.Center);
		}
	}

	/// <summary>
	/// Lays the portal block on the player's tile while none is placed, else shoots the portal wand.
	/// </summary>
	private void OnPortalWand(InputAction action)
	{
		if (action == InputAction.Pressed && !IsDying)
		{
			if (ActiveTeleportTarget == null)
			{
				TeleportTarget.Use(Facing, Character.FeetPosition);
			}
			else
			{
				TeleportWand.Use(Facing, Character.Center);
			}
		}
	}

	/// <summary>
	/// The Tippsie button opens Tippsie's tips, unless a room change has locked them.
	/// </summary>
	private void OnTippsie(InputAction action)
	{
		TippsiesTips tips = Services.WorldCamera.InfoScreen.TippsiesTips;
		if (action == InputAction.Pressed && !IsDying && !tips.IsLocked)
		{
			tips.Begin();
		}
	}

	/// <summary>
	/// Health is clamped to the starting health, so 999 is a full heal.
	/// </summary>
	public void SetHealth(int health)
	{
		Character.Health = System.Math.Min(health, Character.StartingHealth);
	}

	public void StopFingMoving()
	{
		moveDirection = Vector2.zero;
		Animator.State = PlayerAnimation.Standing;
	}

	public void EndGainItemAnimation()
	{
		Animator.State = PlayerAnimation.Standing;
	}

	/// <summary>
	/// Shows the remark's message in a speech bubble over the player until HideRemark.
	/// </summary>
	public void ShowRemark(Remarkable r)
	{
		remark = r;
		speechBubble.Activate(Services.TextFetcher.Fetch(r.MessageID));
		Vector3 centerPosition = new Vector3(Character.Center.x, -Character.Center.y, transform.position.z);
		speechBubble.transform.position = centerPosition + Constants.OldMan.SpeechBubbleOffset;
		Position2D.SetDepth(speechBubble.transform, Constants.DepthOrder.SpeechBubble);
		speechBubble.SetTail(transform);
	}

	public void HideRemark(Remarkable r)
	{
		if (remark == r)
		{
			remark = null;
			speechBubble.Deactivate(false, false);
		}
	}

	public void SetActiveTeleportTarget(TeleportTarget target)
	{
		ActiveTeleportTarget = target;
	}

	private void Die()
	{
		IsDying = true;
		Animator.State = PlayerAnimation.Die;
		Services.CoroutineManager.StartCoroutine(Dying());
	}

	/// <summary>
	/// The room restarts once the death animation is done.
	/// </summary>
	private IEnumerator Dying()
	{
		Input.Manager.CurrentLayer = Layer.DeathSequence;
		while (!Animator.IsDone)
		{
			yield return null;
		}
		Services.World.RestartRoom();
		yield return AfterRestartRoomFadeBack();
	}

	/// <summary>
	/// Gives back the control and a full health once the restarted room is in.
	/// </summary>
	public IEnumerator AfterRestartRoomFadeBack()
	{
		yield return null;
		while (Services.World.TransitionActive)
		{
			yield return null;
		}
		SetHealth(999);
		IsDying = false;
		Alpha = 1f;
		Animator.State = PlayerAnimation.Standing;
		Input.Manager.CurrentLayer = Layer.Game;
	}

	public void PreRoomTransitionBegin(World.Interfaces.ITransportationObject triggeredObject, bool restartingRoom)
	{
		transition = triggeredObject;
		restarting = restartingRoom;
		HasOpenedMoneyChestRecently = false;
		if (remark != null)
		{
			HideRemark(remark);
		}
	}

	public void PreRoomTransitionTick(float f) { }
	public void PreRoomTransitionEnd() { }

	/// <summary>
	/// The player slides from where it is to where it comes in, e.g. from the edge it walked into
	/// across the seam, over the room transition.
	/// </summary>
	public void RoomTransitionBegin(World.Interfaces.ITransportationObject triggeredObject)
	{
		slideFrom = Position;
		slideTo = Character.CalculatePosition(triggeredObject.Target.PlayerPosition);
	}

	public void RoomTransitionTick(float f)
	{
		Character.Position = Vector2.Lerp(slideFrom, slideTo, f);
	}

	public void RoomTransitionEnd()
	{
		Character.Position = slideTo;
	}

	public void ZoneTransitionBegin(World.Interfaces.ITransportationObject triggeredObject, bool restartingRoom) { }

	public void ZoneTransitionFadeOutTick(float f)
	{
		Alpha = 1f - Mathf.Clamp(f * Constants.World.FloorTransitionTimeFadeOut / Constants.Player.DoorFadeOutTime, 0f, 1f);
	}

	public void ZoneTransitionFadeOutEnd()
	{
		Alpha = 0f;
	}

	/// <summary>
	/// The player comes out where the target puts it; a restarted room (and the shop, which picks
	/// the way out itself) puts it where it last came in.
	/// </summary>
	public void ZoneTransitionFadeInBegin()
	{
		Character.Position = Character.CalculatePosition((restarting ? transition : transition.Target).PlayerPosition);
	}

	/// <summary>
	/// Off stairs the player fades in after StairFadeInDelay over StairFadeInTime, else over
	/// DoorFadeInTime.
	/// </summary>
	public void ZoneTransitionFadeInTick(float f)
	{
		float t = f * Constants.World.FloorTransitionTimeFadeIn;
		Alpha = transition.TransportationType == World.Interfaces.TransportationObjectType.Stair
			? Mathf.Clamp((t - Constants.Player.StairFadeInDelay) / Constants.Player.StairFadeInTime, 0f, 1f)
			: Mathf.Clamp(t / Constants.Player.DoorFadeInTime, 0f, 1f);
	}

	public void ZoneTransitionEnd()
	{
		Alpha = 1f;
	}
}
