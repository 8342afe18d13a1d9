/*
 * Shared enums, delegate signatures and interfaces for controller input, tools, chest prizes,
 * damage, bosses, achievements and profile save/load, so other code can depend on these contracts
 * instead of concrete classes.
 */
using Core;
using UnityEngine;

/// <summary>
///     Different types of controller axis.
/// </summary>
public enum AxisTypes
{
    Horizontal,
    Vertical,
    DPadH,
    DPadV,
    none,
}

/// <summary>
///     Different types of analog sticks.
/// </summary>
public enum AnalogTypes
{
    Left,
    Right,
    DPad,
    LTRT,
    none,
}

/// <summary>
///     Different types of controller.
/// </summary>
public enum JoystickType
{
    ps3,
    ps2,
    xbox,
    ouya,
    usb,
    none,
}

/// <summary>
/// Jenny's primary tools for puzzle solving
/// </summary>
public enum ETool
{
    Stick,
    FireSword,
    TeleportWand,
    IceWand,
    /// <summary>
    /// Count sentinel: the four real tools occupy 0 to 3, so `Num` is 4 and can size arrays or
    /// bound loops over tools.
    /// </summary>
    Num
}

/// <summary>
/// Jenny's sword animation keys
/// </summary>
public enum JennyAnimation
{
    Walk,
    Attack,
    Frozen,
    Die,
    Fly,
    Special,
}

public enum ChestPrize
{
    Nothing,
    OneHundred,
    TwoHundred,
    HeartPiece,
    Artifact,
    Map,
    Fire,
    Portal,
    Ice,
    /// <summary>
    /// Card prizes are a range rather than single values: `CardStart` is 9 and `CardEnd` is 40, so
    /// any prize value from 9 to 40 falls in the card range.
    /// </summary>
    CardStart,
    CardEnd = 40,
    /// <summary>
    /// Set explicitly to the value right after `CardEnd`, so it stays outside the card range.
    /// </summary>
    MasterCaveReward = 41
}

public enum DamageType
{
    /// <summary>
    /// Each damage type has an explicit number, so the integer value of a member stays fixed if
    /// members are reordered.
    /// </summary>
    Stick = 0,
    Sword = 1,
    Axe = 2,
    Fire = 3,
    Spike = 4,
    Bump = 5,
    Explosion = 6,
    Electricity = 7,
    Misc = 8,
}

/// <summary>
/// Callback signatures for movement, burning, knockback, melting, invincibility, death and arrival;
/// `BurnedCallback` returns a bool, and `ArrivedCallback` receives the tile reached.
/// </summary>
public delegate void MovedCallback(Vector2 movement);
public delegate bool BurnedCallback();

public delegate void KnockbackStartCallback();
public delegate void KnockbackEndCallback();
public delegate void MeltedCallback();
public delegate void InvincibleStartCallback();
public delegate void InvincibleEndCallback();
public delegate void DeathCallback();
public delegate void ArrivedCallback(Point tile);

public interface IAchivementManager
{
    void UnlockAchivement(int id);
}

public interface IBlockableEnemy
{
    bool CanBlock { get; }

    void Block();
}

public interface IBoss
{
    UnityEngine.Vector2 CameraPosition { get; }
    bool IntroCutsceneDone { get; }

    void OnDeathCameraMovementDone();
    void OnDeathCameraArrived();
    bool DeathAnimationIsRunning { get; }

}

public interface IGotAchivement
{
    /// <summary>
    /// Both methods take an `achivementSystemDone` callback to report back; `ReuploadAchivements`
    /// passes a whole list at once.
    /// </summary>
    void UnlockNew(Achivement achivement, achivementSystemDone callback);
    void ReuploadAchivements(System.Collections.Generic.List<Achivement> achivements, achivementSystemDone callback);


}

public interface IProFileInterface
{
    void Start();
    /// <summary>
    /// `Save` and `Load` return `IEnumerator`, so they are meant to be stepped as coroutines rather
    /// than finishing in one call.
    /// </summary>
    System.Collections.IEnumerator Save(Profile profile, GlobalProfile globalProfile);
    System.Collections.IEnumerator Load(Profile profile);
    void LoadGlobal(GlobalProfile globalProfile);
    /// <summary>
    /// Reports its check of a profile's save file through the `out` parameter instead of a return
    /// value.
    /// </summary>
    void FastCheck(Profile profile, out SelectSaveLayer.SaveFileCheck result);
    /// <summary>
    /// Lets the caller ask whether the last load succeeded, since the `Load` enumerator itself
    /// returns no result.
    /// </summary>
    bool SuccessfulLoad { get; }
    bool Delete(Profile profile);
}
