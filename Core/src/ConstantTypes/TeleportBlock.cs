/*
 * A Pushable subtype that declares no members of its own.
 */
using UnityEngine;
using Core.Collision;

namespace Core.ConstantTypes
{
    public class TeleportBlock : Pushable
    {


    }
}
