using Core;
using UnityEngine;
using World;
using World.Interfaces;

/// <summary>
/// A sign: solid, and read by the player who stands within its activation range and faces it,
/// which shows its message from the text table in a speech bubble until the player turns away.
/// </summary>
public class Sign : TileObject, IUpdatable, ISign
{
	[SerializeField] private SpeechBubble _speechBubblePrefab;

	private SpeechBubble speechBubble;
	private bool isRead;

	public override ObjectType Type { get { return ObjectType.Sign; } }
	public string MessageID { get; set; }
	public int UpdateOrder { get { return Constants.UpdateOrder.Sign; } }
	public int StartOrder { get { return Constants.StartupOrder.Sign; } }

	public override void CreateVisuals(Point tilePosition, IRoom owningRoom)
	{
		base.CreateVisuals(tilePosition, owningRoom);
		speechBubble = (SpeechBubble)Instantiate(_speechBubblePrefab);
		speechBubble.transform.parent = transform;
	}

	public override void DestroyVisuals(IRoom owningRoom)
	{
		base.DestroyVisuals(owningRoom);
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

	public override void EnterTransitionEnd()
	{
		base.EnterTransitionEnd();
		UpdateManager.Add(this);
	}

	public override void PreExitBegin()
	{
		base.PreExitBegin();
		UpdateManager.Remove(this);
		isRead = false;
		speechBubble.Deactivate(true, false);
	}
}
