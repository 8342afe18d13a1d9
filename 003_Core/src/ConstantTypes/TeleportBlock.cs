using Core.Enemies;
using UnityEngine;
using Core.Collision;
using Core.Characters.Enemies;

namespace Core.ConstantTypes
{
    /// <summary>
    /// A Pushable with no settings of its own; it exists as a separate asset type.
    /// </summary>
    public class TeleportBlock : Pushable
    {


    }
}
