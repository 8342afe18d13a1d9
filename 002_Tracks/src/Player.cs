using System.Collections;
using Core;
using Input;
using UnityEngine;

/// <summary>
/// The player on the player prefab, with its Character and Position2D. It walks by the movement
/// input through Character.Move, faces the way it walks, swings its weapon on Attack, and at zero
/// health dies and has the room restarted.
/// </summary>
[RequireComponent(typeof(Character))]
public class Player : MonoBehaviour, IUpdatable
{
	[SerializeField] private MeleeWeapon _stick;
	[SerializeField] private MeleeWeapon _fireSword;
	[SerializeField] private Tool _iceWand;
	[SerializeField] private Tool _teleportWand;
	[SerializeField] private Tool _teleportTarget;
	[SerializeField] private string _animationGroup = "Player";

	private Vector2 moveDirection;
	private Remarkable remark;
	private TeleportTarget activeTeleportTarget;

	public Character Character { get; private set; }
	public PlayerAnimator Animator { get; private set; }
	public Direction Facing { get; private set; }
	public bool BossDied { get; set; }
	public bool IsDying { get; private set; }
	public bool IgnoreRestartRoom { get; set; }
	public bool HasOpenedMoneyChestRecently { get; set; }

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
	/// Runs after PlayerSpawn has placed the player, so Set puts the feet on that tile.
	/// </summary>
	void Start()
	{
		Animator = new PlayerAnimator();
		Animator.Create(_animationGroup, transform);
		Character.Set(Constants.Player, Animator.GameObject, this);
		Character.IsVisible = true;
		Character.Collider.Register();
		Character.DeathCallback += Die;
		UpdateManager.Add(this, UpdateLayer.Player);
		Input.Manager.BindMovement(OnMove, Layer.Game);
		Input.Manager.Bind("Attack", OnAttack, Layer.Game);
		Input.Manager.Bind("Tippsie", OnTippsie, Layer.Game);
	}

	void OnDestroy()
	{
		UpdateManager.Remove(this, UpdateLayer.Player);
		Input.Manager.UnbindMovement(OnMove);
		Input.Manager.Unbind("Attack", OnAttack);
		Input.Manager.Unbind("Tippsie", OnTippsie);
	}

	public void Initialize() { }
	public void Cleanup() { }

	/// <summary>
	/// Walks one step by this frame's movement input; the input is used once and cleared.
	/// </summary>
	public void Tick()
	{
		Character.Tick();
		if (moveDirection != Vector2.zero && !Character.IsKnocked && !IsDying && !CurrentWeapon.IsAttacking)
		{
			Facing = Core.Utility.Position.GeneralDirectionFromVector(moveDirection);
			Animator.LookDirection = Facing;
			Animator.State = PlayerAnimation.Walk;
			Character.Move(moveDirection.normalized);
		}
		else if (Animator.State == PlayerAnimation.Walk || (Animator.State == PlayerAnimation.Attack && !CurrentWeapon.IsAttacking))
		{
			Animator.State = PlayerAnimation.Standing;
		}
		moveDirection = Vector2.zero;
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

	public void ShowRemark(Remarkable r)
	{
		remark = r;
	}

	public void HideRemark(Remarkable r)
	{
		if (remark == r)
		{
			remark = null;
		}
	}

	public void SetActiveTeleportTarget(TeleportTarget target)
	{
		activeTeleportTarget = target;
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
	/// Gives back the control and a full health after the room has been restarted.
	/// </summary>
	public IEnumerator AfterRestartRoomFadeBack()
	{
		yield return null;
		SetHealth(999);
		IsDying = false;
		Alpha = 1f;
		Animator.State = PlayerAnimation.Standing;
		Input.Manager.CurrentLayer = Layer.Game;
	}
}
