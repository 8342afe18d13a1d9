/*
 * Controls the player in Itan's shop: the walk-in intro, left and right movement from input,
 * footstep sounds timed to animation frames, and the tossing of lost tools. ItansShoppe calls
 * Initialize first, then Intro, then Tick every frame. Movement is ignored until PlayerControl is
 * true. PlayerControl becomes true when the intro ends and again whenever SelectItem is given
 * None. Walking past either end of the floor calls shoppe.Exit instead of moving.
 */
using System.Collections;

using Core;
using Core.Utility;
using Coroutines;
using UnityEngine;
using World.Interfaces;
 
public class ItanPlayer : MonoBehaviour 
{
    /// <summary>
    /// The four constants bound the walkable floor. The most positions trigger exits, and the start
    /// positions are where the intro stops.
    /// </summary>
    private const float leftMostPosition = -3.5f;
    private const float leftStartPosition = -2f;
    private const float rightMostPosition = 6f;
    private const float rightStartPosition = 4.5f;

    [SerializeField]
    private PackedSprite _packedSprite;
    [SerializeField]
    private AudioSource[] _woodStepSounds;

    [SerializeField]
    private PackedSprite _fireSword;
    [SerializeField]
    private PackedSprite _portalWand;
    [SerializeField]
    private PackedSprite _iceWand;

    [SerializeField]
    private AudioSource _launchSound;
    
    private SpriteAnimation sprite;
    private string currentAnimation;
    private string previousAnimation;
    private ItansShoppe shoppe;
    private int previousFrame;
    private System.Random random = new System.Random();


    public float PositionFraction
    {
        // Maps x from the floor's -3.5 to 6 span onto 0 to 1. For example, x = 1.25 gives 4.75 /
        // 9.5 = 0.5.
        get { return (transform.position.x - leftMostPosition) / (rightMostPosition - leftMostPosition); }
    }

    public bool PlayerControl { get; set; }

    public bool IsAnimating
    {
        get { return introCoroutine != null; }
    }

    public void Initialize(ItansShoppe shoppe)
    {
        this.shoppe = shoppe;

        this.sprite = new SpriteAnimation(_packedSprite);

        PlayerControl   = false;
    }

    public void Cleanup()
    {
        _packedSprite.Delete();
    }
    
    public void SelectItem(ItansShoppe.EItemSelected item)
    {
        // Player control is given only while no item is selected.
        PlayerControl   = item == ItansShoppe.EItemSelected.None;
    }

    // INTRO ///////////////////////////////////////////////////////////

    private Coroutines.ICoroutineID introCoroutine;

    public void Intro()
    {
        introCoroutine = Services.CoroutineManager.StartCoroutine(Introing());
    }

    /// <summary>
    /// The player walks in from the exit they used. Coming from the teleport room goes from 6
    /// toward 4.5 facing left, otherwise from -3.5 toward -2 facing right. Position is mostPos plus
    /// the span times f. The loop takes half of IntroOutroTime, then switches to the matching idle
    /// animation and hands control to the player.
    /// </summary>
    private IEnumerator Introing()
    {
        float startPos;
        float mostPos;
        if (shoppe.CameFromTeleportRoom) 
        {
            startPos = rightStartPosition;
            mostPos = rightMostPosition;

            sprite.Play (currentAnimation = "Left");
        }
        else 
        {
            startPos = leftStartPosition;
            mostPos = leftMostPosition;

            sprite.Play (currentAnimation = "Right");
        }

        float counter   = 0f;
        float time      = Constants.ItansShoppe.IntroOutroTime / 2f;

        while (counter < time)
        {
            float startToMost = startPos - mostPos;

            float f     = counter / time;
            Vector3 p   = transform.position;
            p.x         = mostPos + startToMost * f;
            transform.position = p;

            // The counter is advanced after the position is set, so the first frame places the
            // player exactly at mostPos.
            counter += Constants.Elapsed;

            yield return null;
        }

        sprite.Play (currentAnimation = (shoppe.CameFromTeleportRoom ? "IdleLeft" : "IdleRight"));

        PlayerControl   = true;
        introCoroutine  = null;
    }
    
    /// <summary>
    /// Returns an enumerator for the caller to run. It optionally plays the launch sound, plays
    /// PickUp, and then waits one second.
    /// </summary>
    public IEnumerator GotItem(bool withLaunchSound = true)
    {
        if (withLaunchSound) 
            Services.AudioManager.PlayOneShot(_launchSound, AudioManager.AudioLayer.World);

        sprite.Play ("PickUp");
        
        yield return Core.Utility.Coroutines.WaitForTime(1);
    }

    // Update
    public void Tick () 
    {
        if (!PlayerControl)
            return;

        #region Movement
        float x = UnityEngine.Input.GetAxisRaw("Horizontal");
        // The two joystick buttons override the axis value for left and right.
        if (UnityEngine.Input.GetKey(KeyCode.Joystick1Button10))
            x = -1;
        else if (UnityEngine.Input.GetKey(KeyCode.Joystick1Button11))
            x = 1;

        Vector3 p       = transform.position;
        const float t   = Constants.Elapsed;
        // Normalizing turns any nonzero axis value into a full-length step. An axis of 0.3 moves
        // as fast as 1, so speed is always MoveSpeed per elapsed unit.
        p               += new Vector3(x, 0, 0).normalized * t * Constants.ItansShoppe.MoveSpeed;

        // Teleport to menus
        if (p.x < leftMostPosition)
        {
            shoppe.Exit(ETeleportDestinations.Out);
            return;
        }
        else if (p.x > rightMostPosition) 
        {
            shoppe.Exit(ETeleportDestinations.TeleportRoom);
            return;
        }

        transform.position = p;
        #endregion

        #region Animation
        if (x < 0)
            sprite.Play (currentAnimation = "Left");
        else if (x > 0)
            sprite.Play (currentAnimation = "Right");
        else if (currentAnimation != "IdleRight" && currentAnimation != "IdleLeft")
            sprite.Play ("Idle");
        #endregion
    }
    #region More Interface things
    public void ForceIdle() 
    {
        sprite.Play ("Idle");
    }

    public void LateUpdate() 
    {
        if (currentAnimation == "Left" || currentAnimation == "Right") 
        {
            int f = sprite.GetAnimation(currentAnimation).CurrentFrame;
            
            // A footstep plays only on the frame the walk cycle first reaches frame 6 or 13.
            // Staying on that frame does not repeat it.
            if ( (previousFrame != 6 && f == 6) || (previousFrame != 13 && f == 13) ) 
                Services.AudioManager.PlayOneShot(_woodStepSounds, AudioManager.AudioLayer.World);

            previousFrame   = f;
        }
        else if (currentAnimation == "IdleLeft" || currentAnimation == "IdleRight") 
        {
            // Stopping from a walk into a facing idle plays one closing step.
            if (previousAnimation == "Left" || previousAnimation == "Right")
                Services.AudioManager.PlayOneShot(_woodStepSounds, AudioManager.AudioLayer.World);
        }

        previousAnimation   = currentAnimation;
    }

    #endregion

    // Drop
    public void DropTools() 
    {
        // Each lost tool gets its own drop coroutine, so several tools fall at the same time.
        if (Profile.ActiveProfile.LostFireSword)
            Services.CoroutineManager.StartCoroutine(DoDrop(this._fireSword));
        if (Profile.ActiveProfile.LostPortalWand)
            Services.CoroutineManager.StartCoroutine(DoDrop(this._portalWand));
        if (Profile.ActiveProfile.LostIceWand)
            Services.CoroutineManager.StartCoroutine(DoDrop(this._iceWand));
    }

    private IEnumerator DoDrop(PackedSprite sprite) 
    {
        sprite.transform.position   = _packedSprite.transform.position;
        sprite.renderer.enabled     = true;

        Vector3 startP  = new Vector3(sprite.transform.position.x, sprite.transform.position.y, -8.9f);
        // All points share z -8.9. The landing x is drawn from a fixed floor range at y -3. The
        // arc's control point sits midway in x with a random height between about 1.49 and 3.49.
        Vector3 endP    = new Vector3(Misc.LinearStep(-2.285591f, 4.694094f, (float)random.NextDouble()), -3f, -8.9f);
        Vector3 midP    = new Vector3(Misc.LinearStep(startP.x, endP.x, 0.5f), Misc.LinearStep(1.4922147f, 3.4922147f, (float)random.NextDouble()), -8.9f);

        float counter   = 0f;
        const float time    = 2.2f;

        // The spin rate is pushed away from zero by 720 degrees per second. A draw of 100 becomes
        // 820, and -50 becomes -770, so every tool spins at least 720 degrees per second in either
        // direction.
        float rotation              = Misc.LinearStep(-360f, 360f, (float)random.NextDouble());
        if (rotation >= 0)
            rotation    += 720f;
        else
            rotation    -= 720f;

        while (counter < time)
        {
            counter += Constants.Elapsed;
            float f = counter / time;

            sprite.transform.position   = Misc.QuadraticBezierCurve(startP, midP, endP, f);
            sprite.transform.Rotate(Vector3.forward, rotation * Constants.Elapsed);

            yield return null;
        }
    }
}
