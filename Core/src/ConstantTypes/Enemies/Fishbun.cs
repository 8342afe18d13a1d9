/*
 * Adds no members, so its Fishbun constants are only those inherited from Enemy.
 */
using UnityEngine;

namespace Core.ConstantTypes.Enemies
{
  public class Fishbun : Enemy
  {
    
  }
}
