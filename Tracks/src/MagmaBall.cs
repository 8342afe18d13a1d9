using Core;
using UnityEngine;

/// <summary>
/// A magma ball the castle boss lets go at its own position: it flies off at the player by itself.
/// </summary>
public class MagmaBall : Projectile
{
	public bool SpawnedByBoss { get; set; }

	protected override Core.ConstantTypes.Projectile Data { get { return Constants.MagmaBall; } }

	void Start()
	{
		Vector2 position = Position2D.FromVector3(transform.position);
		Fire(Services.Player.Character.Center - position, position);
	}

	/// <summary>
	/// Gone when the room is left or the boss's phase ends.
	/// </summary>
	public void ExitTransitionBegin()
	{
		Remove();
	}
}
