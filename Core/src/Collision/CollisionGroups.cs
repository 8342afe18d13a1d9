/*
 * Names collision categories in two ways: CollisionGroups gives each one a sequential index, and
 * CollisionTags gives each one a bit, so a set of categories fits in one int mask. For groups 0
 * through 31 the two enums line up, so a tag equals 1 shifted left by the group's value. For
 * example, Bomb is group 19 and its tag is 1 << 19 = 524288.
 */
using System;

namespace Core.Collision
{
    public enum CollisionGroups
    {
        Player=0,
        Enemy,
        Wall,
        Door,
        HurtBox,
        PushBlock,
        IceBlock,
        PressurePad,
        Stair,
        FireBasin,
        LockedDoor,
        Crystal,
        Torch,
        Sand,
        IceBullet,
        IceMirror,
        Mirror,
        Solid,
        TeleportTarget,
        Bomb,
        SpikeFloor,
        TeleportBullet,
        BombWall,
        PushblockReserver,
        Pushable,
        EnemyOnlyReserver,
        FireBasinTriggerer,
        EnemyAttacks,
        PlayerAttacks,
        PressurePadTriggerer,
        Reserver,
        TransitionTriggerer,
        /// <summary>
        /// The three z groups, at 32 to 34, have no matching tag bit, because an int mask holds
        /// only 32 bits.
        /// </summary>
        zCharacters,
        zSolidObjects,
        zSolidForEnemyAndBlocks
    }

    [Flags]
    public enum CollisionTags
    {
        NoCollision = 0,
        /// <summary>
        /// All sets every bit, including the sign bit used by TransitionTriggerer, so a test
        /// against All matches any tag.
        /// </summary>
        All = ~0,

        Player = 1 << 0,
        Enemy = 1 << 1,
        Wall = 1 << 2,
        Door = 1 << 3,
        HurtBox = 1 << 4,
        PushBlock = 1 << 5,
        IceBlock = 1 << 6,
        PressurePad = 1 << 7,
        Stair = 1 << 8,
        FireBasin = 1 << 9,
        LockedDoor = 1 << 10,
        Crystal = 1 << 11,
        Torch = 1 << 12,
        Sand = 1 << 13,
        IceBullet = 1 << 14,
        IceMirror = 1 << 15,
        Mirror = 1 << 16,
        Solid = 1 << 17,
        TeleportTarget =1 << 18,
        Bomb = 1 << 19,
        SpikeFloor = 1 << 20,
        TeleportBullet = 1<<21,
        BombWall = 1<<22,
        PushblockReserver = 1 << 23,
        Pushable = 1 << 24,
        EnemyOnlyReserver = 1 << 25,
        FireBasinTriggerer = 1<<26,
        EnemyAttacks = 1<<27,
        PlayerAttacks = 1<<28,
        PressurePadTriggerer = 1 << 29,
        Reserver = 1 << 30,
        /// <summary>
        /// 1 &lt;&lt; 31 is the int sign bit, so this tag's value is negative; test it with bitwise
        /// operators, not ordering comparisons.
        /// </summary>
        TransitionTriggerer = 1 << 31,

        // The tags that hurt: the player's attacks and bombs.
        Damaging = PlayerAttacks | Bomb,
    }
}
