using Core;
using UnityEngine;

/// <summary>
/// The ice temple boss's magic ball, fired the way the boss faces.
/// </summary>
public class TheLichousMagicBall : Projectile
{
	protected override Core.ConstantTypes.Projectile Data { get { return Constants.TheLichousMagicBall; } }

	public void Fire(Direction direction, Vector2 position)
	{
		Fire(Core.Utility.Position.GetVectorFromDirection(direction), position);
	}
}
