using Core;
using Core.Collision;
using UnityEngine;
using World;
using World.Interfaces;
using World.Settings;

/// <summary>
/// A sign: solid, and read by the player who stands within its activation range and faces it,
/// which shows its message from the text table in a speech bubble until the player turns away.
/// </summary>
public class Sign : PrefabListItem, IUpdatable, ISign
{
	[SerializeField] private RectCollider _collider;
	[SerializeField] private SpeechBubble _speechBubblePrefab;

	private SpriteAnimation sprite;
	private SpeechBubble speechBubble;
	private bool isRead;

	public override ObjectType Type { get { return ObjectType.Sign; } }
	public Transform Transform { get { return transform; } }
	public string MessageID { get; set; }
	public int UpdateOrder { get { return Constants.UpdateOrder.Sign; } }
	public int StartOrder { get { return Constants.StartupOrder.Sign; } }

	public void CreateVisuals(Point tilePosition, IRoom owningRoom)
	{
		Position2D.Set2DPositionAutoDepth(transform, tilePosition);
		sprite = Services.AnimationManager.CreateAnimation("Sign", transform);
		sprite.Play("Idle");
		speechBubble = (SpeechBubble)Instantiate(_speechBubblePrefab);
		speechBubble.transform.parent = transform;
		_collider.Tag = this;
	}

	public void DestroyVisuals(IRoom owningRoom)
	{
		sprite.Destroy();
		Destroy(speechBubble.gameObject);
	}

	public void Initialize() { }
	public void Cleanup() { }

	public void Tick()
	{
		if (IsRead() == isRead)
		{
			return;
		}
		isRead = !isRead;
		if (isRead)
		{
			speechBubble.Activate(Services.TextFetcher.Fetch(MessageID));
			speechBubble.transform.position = transform.position + new Vector3(0.5f, -0.5f, 0f) + Constants.Sign.SpeechBubbleOffset;
			Position2D.SetDepth(speechBubble.transform, Constants.DepthOrder.SpeechBubble);
			speechBubble.SetTail(transform);
		}
		else
		{
			speechBubble.Deactivate(false, false);
		}
	}

	public void LateTick() { }

	/// <summary>
	/// The player is close enough and looks at the sign: the way from the player to the sign lies
	/// within the activation spread of the facing.
	/// </summary>
	private bool IsRead()
	{
		Vector2 delta = Position2D.FromVector3(transform.position) + new Vector2(0.5f, 0.5f) - Services.Player.Character.Center;
		Vector2 facing = Core.Utility.Position.GetVectorFromDirection(Services.Player.Facing);
		return delta.magnitude < Constants.Sign.ActivationRange
			&& delta.normalized.x * facing.x + delta.normalized.y * facing.y > Constants.Sign.ActivationSpread;
	}

	public void EnterTransitionBegin() { }
	public void EnterTransitionTick(float f) { }

	public void EnterTransitionEnd()
	{
		_collider.Register();
		UpdateManager.Add(this);
	}

	public void PreExitBegin()
	{
		_collider.Unregister();
		UpdateManager.Remove(this);
		isRead = false;
		speechBubble.Deactivate(true, false);
	}

	public void PreExitTick(float f) { }
	public void PreExitEnd() { }
	public void ExitTransitionBegin() { }
	public void ExitTransitionTick(float f) { }
	public void ExitTransitionEnd() { }
}
