using Core;
using Core.Collision;
using UnityEngine;

/// <summary>
/// The stick: a melee weapon with the stick's settings that burns for BurnTime once it touches a
/// burning torch or fire basin.
/// </summary>
public class Stick : MeleeWeapon
{
	private float burnCounter;

	public override bool IsBurning { get { return burnCounter > 0f; } }

	/// <summary>
	/// The realtimeSinceStartup at which the stick last stopped burning.
	/// </summary>
	public float ExtinguishTime { get; private set; }

	protected override int Damage { get { return Constants.Stick.Damage; } }
	protected override float ColliderBegin { get { return Constants.Stick.AttackColliderBegin; } }
	protected override float ColliderEnd { get { return Constants.Stick.AttackColliderEnd; } }
	protected override float Cooldown { get { return Constants.Stick.Cooldown; } }

	protected override void Hit(RectCollider self, RectCollider other)
	{
		base.Hit(self, other);
		Torch torch = other.Tag as Torch;
		FireBasin basin = other.Tag as FireBasin;
		if ((torch != null && torch.IsBurning) || (basin != null && basin.IsBurning))
		{
			burnCounter = Constants.Stick.BurnTime;
		}
	}

	void Update()
	{
		if (burnCounter > 0f && (burnCounter -= Time.deltaTime) <= 0f)
		{
			ExtinguishTime = Time.realtimeSinceStartup;
		}
	}
}
