using Core;
using UnityEngine;

/// <summary>
/// The axe thrown by the yellow knight, the way the knight faces.
/// </summary>
public class Axe : Projectile
{
	protected override Core.ConstantTypes.Projectile Data { get { return Constants.Axe; } }
	protected override int Damage { get { return Constants.Axe.Damage; } }

	public void Fire(Direction direction, Vector2 position)
	{
		Fire(Core.Utility.Position.GetVectorFromDirection(direction), position);
	}
}
