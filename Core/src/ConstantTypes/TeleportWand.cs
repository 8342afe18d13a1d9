/*
 * Extends Tool with one serialized bullet creation delay, 0.1 by default, exposed read-only.
 */
using UnityEngine;

namespace Core.ConstantTypes
{
  public class TeleportWand : Tool
  {
    [SerializeField]
    private float _bulletCreationDelay = 0.1f;

    public float BulletCreationDelay
    {
      get { return _bulletCreationDelay; }
    }
  }
}
