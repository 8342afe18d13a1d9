using UnityEngine;

namespace Core.ConstantTypes
{
  /// <summary>
  /// A Collection of constants relating to the TeleportWandBullet Class
  /// </summary>
  public class TeleportWandBullet : Projectile
  {
    
  }
}
