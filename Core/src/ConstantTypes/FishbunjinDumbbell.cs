/*
 * Extends Projectile with one serialized damage amount, defaulting to 1, exposed read-only.
 */
using UnityEngine;

namespace Core.ConstantTypes
{
  public class FishbunjinDumbbell : Projectile
  {
    [SerializeField]
    private int _damage = 1;

    public int Damage
    {
      get { return _damage; }
    }
  }
}
