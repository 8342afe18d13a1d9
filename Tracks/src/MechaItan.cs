/*
 * Runs a seven-phase boss fight. CreateVisuals and Initialize set up the sprite and the phase
 * table, Spawn waits for the player and plays the intro, and then OnSpawn starts Behavior, which
 * calls the phase function indexed by the static phase value again and again. Each phase moves the
 * boss around tiles and starts Shoot coroutines. These throw enemies, bombs and blocks in an arc
 * from the boss to a landing tile and record them in per-type lists, which the phases prune to
 * enforce caps and which phase ends and OnDespawn tear down. A phase ends when OnDeath finds its
 * health used up, or when every old man it threw is dead. The shared phaseEnd and skipShoot flags
 * then make the running phase tidy up and cancel throws still in the air. Phases whose player
 * tools are locked skip ahead, and the final phase ends the fight through End, which makes the
 * next death real so NormalDieEffect can throw the chest and later the stairs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using Core.Collision;

/// <summary>
/// Fills IBlockableEnemy with CanBlock always true and an empty Block method. The IBoss side is
/// covered by the intro flag, the camera position and the death-camera callbacks near the end of
/// the class.
/// </summary>
public class MechaItan : Enemy, IBlockableEnemy, IBoss
{
    private delegate void ShootCallback(Component go);
    
    [SerializeField]
    private Pancake _pancakePrefab;
    [SerializeField]
    private Bomb _bombPrefab;
    /// <summary>
    /// Registered in OnSpawn with AttackCollision as its callback, and unregistered in OnDespawn.
    /// While registered, any contact with a collider tagged Player damages and knocks back the
    /// player, in every phase.
    /// </summary>
    [SerializeField]
    private RectCollider _damageBox;
    /// <summary>
    /// Instantiated as a temporary shadow for throws whose object brings no character shadow:
    /// bombs, fire basins, push blocks, blocks, stairs and the chest. The copy is parented to the
    /// thrown object. It is destroyed on a good landing, or goes along with its parent when the
    /// parent is destroyed.
    /// </summary>
    [SerializeField]
    private GameObject _shadowPrefab;
    [SerializeField]
    private OldMan _oldmanPrefab;
    [SerializeField]
    private Titan _titanPrefab;
    [SerializeField]
    private FireBasin _fireBasinPrefab;
    [SerializeField]
    private Fishbun _fishbunPrefab;
    [SerializeField]
    private PetalSlug _petalSlugPrefab;
    [SerializeField]
    private PushBlock _pushBlockPrefab;
    [SerializeField]
    private Block _blockPrefab;
    [SerializeField]
    private MagmaBall _magmaBallPrefab;
    [SerializeField]
    private AudioSource _introFlashSound;
    [SerializeField]
    private AudioSource _fadingInSound;
    [SerializeField]
    private SpeechBubble _speechBubblePrefab;
    [SerializeField]
    private AudioSource[] _enemiesLandSounds;
    [SerializeField]
    private AudioSource[] _fireLandsSounds;
    [SerializeField]
    private AudioSource[] _movingSounds;
    [SerializeField]
    private AudioSource[] _shootSounds;
    [SerializeField]
    private AudioSource[] _titanLandsSounds;

    /// <summary>
    /// Frame-counted timers and boss movement step by this constant rather than by measured time,
    /// so the cooldowns and the intro wait are counted in frames. The throw arcs and the death fade
    /// step by Time.fixedDeltaTime instead.
    /// </summary>
    private const float FrameStep = Core.Constants.Elapsed;

    private SpriteAnimation sprite;
    /// <summary>
    /// These keys are passed together to TextFetcher.Fetch for an ordinary taunt. ItanTaunt_12 is
    /// kept out of this list and is fetched alone when ShowSpeechbubble is asked for the last
    /// message.
    /// </summary>
    private static readonly string[] tauntTexts = new string[]
    {
        "ItanTaunt_00", "ItanTaunt_01", "ItanTaunt_02", "ItanTaunt_03", "ItanTaunt_04", "ItanTaunt_05",
        "ItanTaunt_06", "ItanTaunt_07", "ItanTaunt_08", "ItanTaunt_09", "ItanTaunt_10", "ItanTaunt_11"
    };

    /// <summary>
    /// Handles for the two coroutines that run for the whole fight. OnDespawn and Stop stop both,
    /// End stops only the behavior, and each handle is set to null once stopped.
    /// </summary>
    private Coroutines.ICoroutineID behaviorCoroutine;
    private Coroutines.ICoroutineID bobbingCoroutine;
    
    /// <summary>
    /// Each list holds the spawns of one kind thrown by this boss. A spawn is added as soon as it
    /// is instantiated, before its flight, and is removed again if its landing fails. This means a
    /// cap check also counts objects still in the air, once their wind-up is over.
    /// </summary>
    private List<Pancake> pancakes = new List<Pancake>();
    private List<Bomb> bombs = new List<Bomb>();
    private List<Titan> titans = new List<Titan>();
    private List<OldMan> oldmen = new List<OldMan>();
    private List<FireBasin> fireBasins = new List<FireBasin>();
    private List<Fishbun> fishbuns = new List<Fishbun>();
    private List<PetalSlug> petalSlugs = new List<PetalSlug>();
    private List<PushBlock> pushBlocks = new List<PushBlock>();
    private List<Block> blocks = new List<Block>();
    /// <summary>
    /// Permanent exclusions. It starts empty and is replaced by FirePortalIcePhase with the nine
    /// tiles it drops blocks on. ShouldBeIgnored checks it together with tempIgnoreTiles.
    /// </summary>
    private List<Core.Point> ignoreTiles = new List<Core.Point>();
    /// <summary>
    /// Reservations for the current wave. Throws that pick a random tile add their choice here, and
    /// a phase clears the list just before starting a new wave, so only throws started together
    /// avoid each other.
    /// </summary>
    private List<Core.Point> tempIgnoreTiles = new List<Core.Point>();
    private List<MagmaBall> magmaBalls = new List<MagmaBall>();

    public static bool IsSpawned { get; private set; }

    /// <summary>
    /// Instance flag set once Spawn has played the whole intro. Unlike the static IsSpawned,
    /// nothing in this class clears it.
    /// </summary>
    private bool isSpawned;
	/// <summary>
	/// Indexed by the Phases value, so its order must match the enum: entry i is the coroutine for
	/// phase i. It is filled in CreateVisuals only while the castle boss is not yet defeated.
	/// </summary>
	private phaseFunc[] phaseFuncs;

        #region STURCT STATS PROPERTIES AND RESETING
    /// <summary>
    /// Set by OnDeath, or by a phase's own end test, to ask the running phase to stop. The phase
    /// checks it every moving frame, runs its cleanup and sets it back to false before returning.
    /// </summary>
    private bool phaseEnd;
    /// <summary>
    /// Set only in End. It makes OnDeath run the real death handling instead of moving on to the
    /// next phase.
    /// </summary>
    private bool actuallyDead;
    /// <summary>
    /// Records whether EnterTransitionEnd found the boss already beaten, so that PreExitBegin can
    /// skip the base exit for a boss that never entered.
    /// </summary>
    private bool notSpawned;
    /// <summary>
    /// One bubble for the whole fight, created in CreateVisuals and reused by CreatingBubble for
    /// every message.
    /// </summary>
    private SpeechBubble speechBubble;

    /// <summary>
    /// Values 0 to 6 index both phaseFuncs and Core.Constants.MechaItan.PhaseHealths. Every advance
    /// is phase + 1, so the fight runs in numeric order: the three single-tool phases, then the
    /// three pairs, then the phase that needs all three tools.
    /// </summary>
    public enum Phases
    {
        Fire = 0,
        Portal = 1,
        Ice = 2,

        FirePortal = 3,
        FireIce = 4,
        PortalIce = 5,

        FirePortalIce = 6,

        /// <summary>
        /// Num is the count of real phases. CurrentPhase reports it while phase is null, that is,
        /// before the first OnSpawn and after a finished fight.
        /// </summary>
        Num = 7
    };
    public Phases CurrentPhase { get { return phase ?? Phases.Num; } }
    /// <summary>
    /// Static, so it outlives this instance. A null value means the next OnSpawn starts the fight
    /// at Fire and loads Fire's health.
    /// </summary>
    private static Phases? phase;
    public static void ResetPhase()
    {
        phase = null;
    }

        #endregion

    /// <summary>
    /// Counts list entries of the five creature kinds only. Bombs, fire basins, push blocks, blocks
    /// and magma balls are left out. Destroyed enemies still count until a RemoveAll prunes them,
    /// which FirePortalIcePhase does on every arrival before its win test.
    /// </summary>
    private int activeEnemies
    {
        get
        {
            return pancakes.Count + fishbuns.Count + oldmen.Count + titans.Count + petalSlugs.Count;
        }
    }

    public override World.ObjectType Type
    {
        get
        {
            return World.ObjectType.TheItanMech;
        }
    }

    /// <summary>
    /// Does nothing once the profile records the castle boss as defeated, so sprite, phaseFuncs and
    /// speechBubble stay unset in that case. Initialize makes the same check before it touches the
    /// sprite.
    /// </summary>
    public override void CreateVisuals(Core.Point tilePosition, World.Interfaces.IRoom owningRoom)
    {
        if (!Services.ProfileManager.ActiveProfile.DefeatedCastleBoss.Value)
        {
            base.CreateVisuals(tilePosition, owningRoom);
            sprite = Services.AnimationManager.CreateAnimation("MechaItan", transform);
            sprite.Transform.localPosition += new Vector3(0, 0, -1);
            // The sprite starts fully transparent. Introing fades it in, together with the shadow.
            sprite.Alpha = 0f;
            Set(Core.Constants.MechaItan, sprite.GameObject, false);
            phaseFuncs = new phaseFunc[]
            {
                FirePhase,
                PortalPhase,
                IcePhase,
                FireAndPortalPhase,
                FireAndIcePhase,
                PortalAndIcePhase,
                FirePortalIcePhase
            };

            // Parenting the bubble to the boss makes it follow the boss as it moves.
            // CreatingBubble sets the parent again each time it places the bubble.
            speechBubble = Instantiate(_speechBubblePrefab) as SpeechBubble;
            speechBubble.transform.parent = transform;
            // NormalDieEffect clears this static boss reference again at the start of the death
            // sequence.
            CurrentBoss = this;
        }
    }

    /// <summary>
    /// No bubble is shown when this instance has SpawnedByBoss set. Otherwise the message is shown
    /// on a separate coroutine, so the caller does not wait for the old bubble to finish.
    /// </summary>
    private void CreateBubble(string message)
    {
        if (SpawnedByBoss)
        {
            return;
        }
        Services.CoroutineManager.StartCoroutine(CreatingBubble(message));
    }

    /// <summary>
    /// speechBubble is null when CreateVisuals skipped its setup for a defeated boss, and removing
    /// the bubble then does nothing.
    /// </summary>
    private void RemoveBubble(bool quickRemove = false, bool autoDestroy = false)
    {
        if (speechBubble == null)
        {
            return;
        }
        speechBubble.Deactivate(quickRemove, autoDestroy);
    }

    private IEnumerator CreatingBubble(string message)
    {
        // The old bubble is removed, then the code waits at least two frames until it reports
        // Ended before reusing it.
        RemoveBubble();
        yield return null;
        yield return null;
        while (!speechBubble.Ended)
        {
            yield return null;
        }
        speechBubble.Activate(message);

        // Collider y is negated to give a Unity position, matching the flips used for landing
        // positions.
        Vector3 centerPosition = new Vector3(this.Character.Collider.Center.x, 
            -(this.Character.Collider.Center.y),
            transform.position.z);

        // The bubble is placed at the collider center plus the offset constant that the old man
        // enemy uses for its own bubble.
        speechBubble.transform.position = centerPosition + Core.Constants.OldMan.SpeechBubbleOffset;
        global::Position2D.SetDepth(speechBubble.transform, Core.Constants.DepthOrder.SpeechBubble);
        speechBubble.SetTail(transform);
        // The parent is set after the position, so the world position just computed is kept while
        // the bubble starts following the boss.
        speechBubble.transform.parent = transform;
    }

    /// <summary>
    /// Plays Idle only when the fight can happen; sprite is null for a defeated boss.
    /// </summary>
    public override void Initialize()
    {
        if (!Services.ProfileManager.ActiveProfile.DefeatedCastleBoss.Value)
        {
            base.Initialize();
            sprite.Play("Idle");
        }
    }

    /// <summary>
    /// Runs once when the boss spawns. It waits for a trigger condition, plays the intro and then
    /// starts the fight. The behavior, the bobbing and the damage box stay off for the whole intro,
    /// because the override OnSpawn that starts them runs only after Introing returns.
    /// </summary>
    protected override IEnumerator Spawn()
    {
        // IsSpawned is static so other objects can check whether the fight is running without
        // holding a reference to the boss.
        IsSpawned = true;
        IntroCutsceneDone = false;

        // Only the base class's spawn handling runs here. The override in this class is called
        // after the intro.
        base.OnSpawn();
        // The shadow is hidden until Introing fades it in together with the sprite.
        this.Character.ShadowSprite.Alpha = 0f;

        // All music is silenced during the wait. Introing starts the boss track later.
        Services.AudioManager.MusicPlayer.StopAllMusic(false);

        float timer = 2f;
        Player player = Services.Player;
        // Captured once, so the distance test below is measured from where the boss stood at
        // spawn, even if it is moved during the wait.
        Vector2 bossPosition = this.Character.Position;
        // The intro starts after 2 s, or sooner once the player comes within √10 units of the
        // boss. The timer counts fixed 1/60 s steps, so it measures frames, not real time.
        while (timer > 0f)
        {
            timer -= FrameStep;
            Vector2 offset = bossPosition - player.Position;

            if (offset.sqrMagnitude < 10f)
            {
                break;
            }
            yield return null;
        }

        yield return Introing();

        // The override sets the starting phase and its health, starts Behavior and Bobbing, and
        // registers the damage box.
        OnSpawn();
        spawnCoroutine = null;
        // From this point LateUpdate begins playing footstep sounds.
        isSpawned = true;
        yield break;
    }

    /// <summary>
    /// The animation made in CreateVisuals is destroyed after the base cleanup.
    /// </summary>
    public override void Cleanup()
    {
        base.Cleanup();
        sprite.Destroy();
    }

    protected override void OnSpawn()
    {
        // phase is static and survives a respawn of the room, so the fight carries on in the same
        // phase. Only ResetPhase or a finished fight puts it back to Fire.
        if (!phase.HasValue)
        {
            phase = Phases.Fire;

            // Health is loaded only when a fresh fight starts. When phase already holds a value,
            // this is skipped and Behavior goes straight back into that phase. Five of the seven
            // phase functions then reload their own health after a one-frame pause; FirePhase and
            // FirePortalIcePhase do not.
            this.Character.Health = Core.Constants.MechaItan.PhaseHealths[(int)(phase.Value)];
        }

        // Both coroutines run on the shared CoroutineManager, so they are stopped through the
        // saved handles in OnDespawn, Stop and End rather than with this object.
        behaviorCoroutine = Services.CoroutineManager.StartCoroutine(Behavior());
        bobbingCoroutine = Services.CoroutineManager.StartCoroutine(Bobbing());

        // Registration and the callback are undone in reverse order in OnDespawn.
        _damageBox.Register();
        _damageBox.CollisionCallback += AttackCollision;

        if (!Services.ProfileManager.ActiveProfile.DefeatedCastleBoss.Value)
        {
            // Set only while the fight can happen. ExitTransitionBegin sets it back to false.
            Services.Player.IgnoreRestartRoom = true;
        }
    }

    /// <summary>
    /// Tears down the fight when the boss leaves. It clears the static IsSpawned, stops both
    /// coroutines, marks a cutscene as watched, cancels throws still in flight and ends every
    /// tracked spawn.
    /// </summary>
    protected override void OnDespawn()
    {
        IsSpawned = false;
        base.OnDespawn();
        _damageBox.CollisionCallback -= AttackCollision;
        _damageBox.Unregister();

        Coroutines.Extensions.Stop(bobbingCoroutine);
        bobbingCoroutine = null;
        Coroutines.Extensions.Stop(behaviorCoroutine);
        behaviorCoroutine = null;

        Services.ProfileManager.ActiveProfile.SetCutsceneWatched(14, true);

        // skipShoot stays true afterwards. Any throw coroutine still running on the
        // CoroutineManager sees it, leaves its arc and discards its object instead of landing it.
        // NormalDieEffect clears it again before the chest throw.
        skipShoot = true;

        // Cleanup on leaving: each kind of spawn is told it is exiting, then destroyed. Any
        // exception is logged so that one bad entry does not stop the rest of despawn.
        int i;
        try
        {
            // Bombs
            foreach (Bomb b in bombs)
            {
                if (b != null && !b.IsDestroying)
                {
                    b.PreExitBegin();
                    b.BossDeactivate();

                    b.Sprite.GameObject.SetActiveRecursively(false);
                    // Bombs are destroyed at once. The creatures below get PreExitBegin and a
                    // Destroy delayed by 0.1 s.
                    Destroy(b.gameObject);
                }
            }
            bombs.Clear();

            // Pancakes
            for (i = 0; i < pancakes.Count; i++)
            {
                if (pancakes[i] != null)
                {
                    pancakes[i].PreExitBegin();
                    Destroy(pancakes[i].gameObject, 0.1f);
                }
            }
            pancakes.Clear();

            // Titans
            for (i = 0; i < titans.Count; i++)
            {
                if (titans[i] != null)
                {
                    titans[i].PreExitBegin();
                    Destroy(titans[i].gameObject, 0.1f);
                }
            }
            titans.Clear();

            // Fire Basins
            for (i = 0; i < fireBasins.Count; i++)
            {
                fireBasins[i].PreExitBegin();
                fireBasins[i].DestroyVisuals(Services.World.ActiveRoom);
            }
            fireBasins.Clear();

            // Fishbuns
            for (i = 0; i < fishbuns.Count; i++)
            {
                if (fishbuns[i] != null)
                {
                    fishbuns[i].PreExitBegin();
                    Destroy(fishbuns[i].gameObject, 0.1f);
                }
            }
            fishbuns.Clear();

            // Petalslugs
            for (i = 0; i < petalSlugs.Count; i++)
            {
                if (petalSlugs[i] != null)
                {
                    petalSlugs[i].PreExitBegin();
                    Destroy(petalSlugs[i].gameObject, 0.1f);
                }
            }
            petalSlugs.Clear();

            // Push Blocks
            foreach (PushBlock p in pushBlocks)
            {
                if (p != null)
                {
                    p.ExitTransitionBegin();
                    Destroy(p.gameObject, 0.1f);
                }
            }
            pushBlocks.Clear();

            // Fire Basins
            for (i = 0; i < fireBasins.Count; i++)
            {
                fireBasins[i].PreExitBegin();
                fireBasins[i].ExitTransitionEnd();
                fireBasins[i].DestroyVisuals(Services.World.ActiveRoom);
            }
            fireBasins.Clear();

            // Oldmen
            for (i = 0; i < oldmen.Count; i++)
            {
                if (oldmen[i] != null)
                {
                    oldmen[i].PreExitBegin();
                    oldmen[i].ExitTransitionEnd();

                    Destroy(oldmen[i].gameObject);
                }
            }
            oldmen.Clear();

            // Magma Balls
            foreach (MagmaBall a in magmaBalls)
            {
                // Magma balls are only asked to exit here. This loop does not destroy them.
                if (a != null)
                {
                    a.ExitTransitionBegin();
                }
            }
            magmaBalls.Clear();

            // Blocks
            foreach (Block a in blocks)
            {
                if (a != null)
                {
                    a.PreExitBegin();
                    a.DestroyVisuals(Services.World.ActiveRoom);
                    Destroy(a.gameObject);
                }
            }
            blocks.Clear();
        }
        catch (Exception e)
        {
            Debug.Log(e.Message);
        }
    }

    /// <summary>
    /// Halts the fight without touching spawns. Both coroutines stop and skipShoot cancels throws
    /// in the air, but every list keeps its entries.
    /// </summary>
    public override void Stop()
    {
        base.Stop();

        Coroutines.Extensions.Stop(bobbingCoroutine);
        bobbingCoroutine = null;
        Coroutines.Extensions.Stop(behaviorCoroutine);
        behaviorCoroutine = null;

        skipShoot = true;
    }

    #region Behavior

    /// <summary>
    /// Shared cancel flag for all throw coroutines. Each one checks it during its wind-up and its
    /// arc. When it is set, creatures, bombs, fire basins, push blocks and blocks are destroyed
    /// instead of landing, while magma balls, stairs and the chest carry on. Phases raise it at
    /// their end, wait two frames and then clear it.
    /// </summary>
    private bool skipShoot;
    /// <summary>
    /// Cleared when NormalDieEffect starts the death camera and set by OnDeathCameraMovementDone.
    /// DeathAnimationIsRunning reports it to outside callers.
    /// </summary>
    private bool deathAnimationRunning;

    /// <summary>
    /// Scripted intro in this order: a camera cutscene with a 3 s wait, a sound, four screen
    /// flashes spaced 0.2, 1.6, 0.2 and 0.75 s apart, a cutscene at the boss collider, the boss
    /// music, and a 4 s fade-in. IntroCutsceneDone turns true 0.25 s after the fade and 0.75 s
    /// before Introing returns.
    /// </summary>
    private IEnumerator Introing()
    {
        IntroCutsceneDone = false;

        Services.WorldCamera.BossIntroCutscene(this);
        yield return Core.Utility.Coroutines.WaitForTime(3f);

        Services.AudioManager.PlayOneShot(_introFlashSound, AudioManager.AudioLayer.World);
            
        yield return null;
        Services.PostProcessCamera.Overlay.Flash(2f, 0.1f);
        yield return Core.Utility.Coroutines.WaitForTime(0.2f);
        Services.PostProcessCamera.Overlay.Flash(2f, 0.2f);
        yield return Core.Utility.Coroutines.WaitForTime(1.6f);
        Services.PostProcessCamera.Overlay.Flash(2f, 0.1f);
        yield return Core.Utility.Coroutines.WaitForTime(0.2f);
        Services.PostProcessCamera.Overlay.Flash(2f, 0.3f);
        yield return Core.Utility.Coroutines.WaitForTime(0.75f);

        // Cutscene 20 is placed at the boss collider's center.
        Services.CutsceneManager.Trigger(20, (Vector3)this.Character.Collider.Center);
        yield return Core.Utility.Coroutines.WaitForTime(0.75f);
            
        Services.AudioManager.MusicPlayer.BossSpawn("FINALBOSS");
        Services.AudioManager.PlayOneShot(_fadingInSound, AudioManager.AudioLayer.World);
        sprite.Play("Idle");

        float counter = 0f;
        this.Character.ShadowSprite.Visible = true;
        float startingShadowAlpha = Core.Constants.MechaItan.ShadowAlpha;
        this.Character.ShadowSprite.Alpha = 0f;
        // The sprite fades in over 4 s at 1/60 per frame, which is 240 frames. The shadow's alpha
        // scales with the sprite's, up to ShadowAlpha.
        while (counter < 4f)
        {
            counter += FrameStep;
            this.sprite.Alpha = counter / 4f;
            this.Character.ShadowSprite.Alpha = this.sprite.Alpha * startingShadowAlpha;
            yield return null;
        }
        // Both values are set exactly after the loop. The last step can leave counter / 4 slightly
        // above 1, so this settles the sprite and shadow at their final alpha.
        this.Character.ShadowSprite.Alpha = startingShadowAlpha;
        this.sprite.Alpha = 1f;
        yield return Core.Utility.Coroutines.WaitForTime(0.25f);

        IntroCutsceneDone = true;

        yield return Core.Utility.Coroutines.WaitForTime(0.75f);

    }

    #region Phases
    private delegate IEnumerator phaseFunc();
    /// <summary>
    /// This loop never ends by itself; End, OnDespawn or Stop halt it through behaviorCoroutine.
    /// phase is read again on every pass, so a phase function that only advances phase and returns
    /// makes the next pass run the following phase after the 1 s wait.
    /// </summary>
    private IEnumerator Behavior()
    {
        for (; ; )
        {
            // Each phase function either runs its fight or skips ahead, and Behavior waits 1 s
            // between phases.
            yield return phaseFuncs[(int)phase.Value]();
            yield return Core.Utility.Coroutines.WaitForTime(1);
        }
    }

    #region Shoot
    
    /// <summary>
    /// A tile counts as ignored if it matches any entry of either list by both X and Y. With both
    /// lists empty, every tile passes.
    /// </summary>
    bool ShouldBeIgnored(Core.Point tile)
    {
        foreach (Core.Point p in ignoreTiles)
        {
            if (p.X == tile.X && p.Y == tile.Y)
            {
                return true;
            }
        }
        foreach (Core.Point p in tempIgnoreTiles)
        {
            if (p.X == tile.X && p.Y == tile.Y)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Shared scene objects with public setters, and this class never assigns them. ShootStairs and
    /// ShootChest move these existing objects instead of creating new ones.
    /// </summary>
    public static NewStair Stairs { get; set; }
    public static Chest Chest { get; set; }

    /// <summary>
    /// Pattern shared by the throw coroutines: play the shoot sound and animation, wait up to 12
    /// frames, choose a landing tile, create and register the spawn, fly it for a counter of 3,
    /// then keep it if its collider fits at the landing spot or destroy it if not. The other Shoot
    /// methods repeat these steps, each with its own tile rules and landing calls.
    /// </summary>
    private IEnumerator ShootPancake(Core.Point? tile = null)
    {
        Services.AudioManager.PlayOneShot(_shootSounds, AudioManager.AudioLayer.World, 0.0f, "itanshoot", 0.2f);
        sprite.Play("Shoot");
        // The 12-frame wind-up lets the shoot animation start before the object leaves the boss.
        // skipShoot cuts the wind-up short.
        for (int i = 0; i < 12; i++)
        {
            if (skipShoot)
            {
                break;
            }
            yield return null;
        }

        // Starts at Point.Zero. Every branch below writes both coordinates before the tile is
        // used.
        Core.Point landingTile = Core.Point.Zero;

        if (tile.HasValue == true)
        {
            landingTile = tile.Value;
        }
        else
        {
            // Up to 4 random tiles in the arena box X 70..82 and Y 44..49 are tried. If all 4
            // fail, the last candidate is used anyway, and the landing check below may then
            // despawn the spawn. The boss collider is tested with PressurePad tags only, and its
            // previous tags are put back on every path.
            for (int attempt = 0; attempt < 4; ++attempt)
            {
                landingTile.X = 70 + UnityEngine.Random.Range(0, 13);
                landingTile.Y = 44 + UnityEngine.Random.Range(0, 6);

                if (ShouldBeIgnored(landingTile))
                    continue;

                CollisionTags prevTags = this.Character.Collider.CollidesWithTags;
                this.Character.Collider.CollidesWithTags = CollisionTags.PressurePad;
                // The candidate tile is tested with the boss's own collider placed there, not with
                // the pancake's. The pancake's own collider is tested only on landing.
                if (CollisionManager.CanColliderBeHere(this.Character.Collider, landingTile))
                {
                    this.Character.Collider.CollidesWithTags = prevTags;
                    break;
                }
                this.Character.Collider.CollidesWithTags = prevTags;
            }
        }

        // The chosen tile is reserved so that other shots started in the same wave avoid it. The
        // phase clears tempIgnoreTiles at the start of each wave.
        tempIgnoreTiles.Add(landingTile);

        Pancake pancake = Instantiate(_pancakePrefab) as Pancake;
        pancake.SpawnedByBoss = true;
        pancake.CreateVisuals(landingTile, Services.World.ActiveRoom);
        // The pancake is listed before it flies, so cap checks in later waves already count it
        // while it is in the air.
        pancakes.Add(pancake);

        Vector3 finalPosition = Core.Utility.Position.ToWorldPosition(landingTile);
        // ToWorldPosition's y is negated to get the Unity position, and z then comes from the
        // depth helper for that spot. Every throw builds its target this way.
        finalPosition.y = -finalPosition.y;
        finalPosition.z = global::Position2D.GetDepth(finalPosition);

        Vector3 startPosition = base.transform.position;

        float counter = 0f;
        // The child sprite is animated in local space apart from the root. It starts 3 up and 3
        // toward -z, bends toward a control point 10 up, and ends at its prefab offset, so after
        // landing it rests exactly where the prefab placed it.
        GameObject spriteObject = pancake.GetComponentInChildren<PackedSprite>().gameObject;
        Vector3 spriteFinal = spriteObject.transform.localPosition;
        Vector3 spriteStart = spriteFinal + new Vector3(0, 3, -3);

        Vector3 spriteTop = spriteFinal + new Vector3(0, 10, -10);

        Vector3 shadowScaleFinal = pancake.Character.ShadowSprite.Transform.localScale;
        Vector3 shadowScaleTop = Vector3.zero;

        GameObject shadowObject = pancake.Character.ShadowSprite.GameObject;
        // The pancake's own shadow is switched on for the flight.
        shadowObject.SetActiveRecursively(true);
        // If fixedDeltaTime is 1/60, the first half of counter takes 90 steps and the faster
        // second half takes about 67, so a throw lasts about 157 steps rather than 180.
        while (counter < 3f)
        {
            // The boss goes back to Idle as soon as its shoot animation finishes, whichever frame
            // of the arc that falls on.
            if (sprite.IsDone)
            {
                sprite.Play("Idle");
            }

            counter += Time.fixedDeltaTime;
            if (counter > 1.5f)
            {
                // Once counter passes 1.5 it gains an extra fixedDeltaTime * 1.5 * (counter / 3 -
                // 0.5) each frame, so the fall speeds up. For example, at counter 2.4 the extra is
                // 1.5 * 0.3 = 0.45 of a step. The landing still ends when counter reaches 3.
                counter += Time.fixedDeltaTime * (1.5f) * (counter / 3f - 0.5f);
            }
            // The same agency drives three things. The body moves in a straight line to the
            // landing tile. The sprite arcs through spriteTop on a quadratic Bezier curve. The
            // shadow scale runs final -> zero -> final, so it shrinks at the peak of the arc and
            // is back to full size on landing.
            float agency = counter / 3f;
            pancake.gameObject.transform.position = Core.Utility.Misc.LinearStep(startPosition, finalPosition, agency);
            spriteObject.transform.localPosition = Core.Utility.Misc.QuadraticBezierCurve(spriteStart, spriteTop, spriteFinal, agency);
            shadowObject.transform.localScale = Core.Utility.Misc.QuadraticBezierCurve(shadowScaleFinal, shadowScaleTop, shadowScaleFinal, agency);
            // Depth is set again each frame because the shadow moves with the root object.
            global::Position2D.SetDepth(shadowObject.transform, Core.Constants.DepthOrder.Shadow);
            // The test comes after this frame's positions are written, so a cancelled throw stops
            // in mid-air and falls through to the landing code, which then destroys it.
            if (skipShoot)
            {
                break;
            }

            yield return null;
        }

        // Hit Floor
        Services.AudioManager.PlayOneShot(_enemiesLandSounds, AudioManager.AudioLayer.World, 0.0f, "enemyland", 0.2f);
        RectCollider rCol = pancake.GetComponentInChildren<RectCollider>();
        // The landing check uses the final world position with y flipped back, matching the
        // negation above. If the tile is blocked, or the shot was cancelled, the pancake is taken
        // out of the list before it is destroyed. This keeps the phase caps counting only live
        // spawns.
        if (skipShoot || !CollisionManager.CanColliderBeHere(rCol, new Vector2(finalPosition.x, -finalPosition.y), false))
        {
            pancakes.Remove(pancake);

            if (!skipShoot)
            {
                Transform particleSystem = Services.ParticleSystemManager.CreateParticleSystem("EnemyDespawn");
                particleSystem.transform.position = rCol.UnityCenter;
                Destroy(particleSystem.gameObject, 2.0f);
            }
            Destroy(pancake.gameObject);
            yield break;
        }
        else
        {
            // A landed pancake gets only EnterTransitionEnd, as petal slugs do. The other creature
            // and bomb throws call EnterTransitionBegin first.
            pancake.EnterTransitionEnd();
        }
    }

    /// <summary>
    /// Flies like ShootPancake, but the tile search has toprow and keepInCenter options. It does
    /// not call ShouldBeIgnored and does not reserve its tile in tempIgnoreTiles. A lit bomb is lit
    /// only after a good landing.
    /// </summary>
    private IEnumerator ShootBomb(bool lit = false, bool toprow = false, Core.Point? tile = null,
        bool keepInCenter = false)
    {
        Services.AudioManager.PlayOneShot(_shootSounds, AudioManager.AudioLayer.World, 0.0f, "itanshoot", 0.2f);
        sprite.Play("Shoot");
        for (int i = 0; i < 12; i++)
        {
            if (skipShoot)
            {
                break;
            }
            yield return null;
        }

        Core.Point landingTile = Core.Point.Zero;

        if (tile.HasValue == true)
        {
            landingTile = tile.Value;
        }
        else
        {
            for (int attempt = 0; attempt < 4; ++attempt)
            {
                if (keepInCenter)
                {
                    // Range(0, 9) gives X 72..80, a narrower band than the 70..82 used without
                    // keepInCenter.
                    landingTile.X = 72 + UnityEngine.Random.Range(0, 9);
                    // With toprow set, Y is fixed at 41. Otherwise Y is 44 + 0..4 when kept in the
                    // center, or 44 + 0..5.
                    landingTile.Y = (toprow ? 41 : 44 + UnityEngine.Random.Range(0, 5));
                }
                else
                {
                    landingTile.X = 70 + UnityEngine.Random.Range(0, 13);
                    landingTile.Y = (toprow ? 41 : 44 + UnityEngine.Random.Range(0, 6));
                }

                // As with pancakes, the boss's collider is tested at the candidate tile with only
                // the PressurePad tag, and its previous tags are put back.
                CollisionTags prevTags = this.Character.Collider.CollidesWithTags;
                this.Character.Collider.CollidesWithTags = CollisionTags.PressurePad;
                if (CollisionManager.CanColliderBeHere(this.Character.Collider,
                    landingTile))
                {
                    // attempt is decremented here, but the loop exits on the next line, so the
                    // decrement has no effect on how many tries are made.
                    --attempt;
                    this.Character.Collider.CollidesWithTags = prevTags;
                    break;
                }
                this.Character.Collider.CollidesWithTags = prevTags;
            }
        }

        Bomb bomb = Instantiate(_bombPrefab) as Bomb;
        bomb.SpawnedByBoss = true;
        bomb.CreateVisuals(landingTile, Services.World.ActiveRoom);
        bombs.Add(bomb);

        Vector3 finalPosition = Core.Utility.Position.ToWorldPosition(landingTile);
        finalPosition.y = -finalPosition.y;
        finalPosition.z = global::Position2D.GetDepth(finalPosition);

        Vector3 startPosition = base.transform.position;

        float counter = 0f;
        GameObject spriteObject = bomb.GetComponentInChildren<PackedSprite>().gameObject;
        Vector3 spriteFinal = spriteObject.transform.localPosition;
        Vector3 spriteStart = spriteFinal + new Vector3(0, 3, -3);

        Vector3 spriteTop = spriteFinal + new Vector3(0, 10, -10);

        Vector3 shadowScaleFinal = new Vector3(1, 1, 0);
        Vector3 shadowScaleTop = Vector3.zero;

        GameObject shadowObject = Instantiate(_shadowPrefab) as GameObject;
        shadowObject.SetActiveRecursively(true);
        shadowObject.transform.parent = bomb.gameObject.transform;
        shadowObject.transform.localPosition = new Vector3(0.5f, -0.5f, 0.5f);
        // The 0.6 scale lasts only until the first frame of the arc, which sets the scale from the
        // curve. At agency 0 that is (1,1,0), at 0.5 it is 0.25·1 + 0.5·0 + 0.25·1 = 0.5, and at 1
        // it is (1,1,0) again.
        shadowObject.transform.localScale = new Vector3(0.6f, 0.6f, 0f);

        while (counter < 3f)
        {
            if (sprite.IsDone)
            {
                sprite.Play("Idle");
            }

            counter += Time.fixedDeltaTime;
            if (counter > 1.5f)
            {
                counter += Time.fixedDeltaTime * (1.5f) * (counter / 3f - 0.5f);
            }
            float agency = counter / 3f;
            bomb.gameObject.transform.position = Core.Utility.Misc.LinearStep(startPosition, finalPosition, agency);
            spriteObject.transform.localPosition = Core.Utility.Misc.QuadraticBezierCurve(spriteStart, spriteTop, spriteFinal, agency);
            shadowObject.transform.localScale = Core.Utility.Misc.QuadraticBezierCurve(shadowScaleFinal, shadowScaleTop, shadowScaleFinal, agency);
            global::Position2D.SetDepth(shadowObject.transform, Core.Constants.DepthOrder.Shadow);
            if (skipShoot)
            {
                break;
            }

            yield return null;
        }

        // Hit Floor
        Services.AudioManager.PlayOneShot(_enemiesLandSounds, (Vector2)bomb.transform.position, AudioManager.AudioLayer.World, 0.0f, "enemyland", 0.2f);
        RectCollider rCol = bomb.GetComponentInChildren<RectCollider>();
        if (skipShoot || !CollisionManager.CanColliderBeHere(rCol, new Vector2(finalPosition.x, -finalPosition.y), false))
        {
            bombs.Remove(bomb);

            if (!skipShoot)
            {
                Transform particleSystem = Services.ParticleSystemManager.CreateParticleSystem("EnemyDespawn");
                particleSystem.transform.position = rCol.UnityCenter;
                Destroy(particleSystem.gameObject, 2.0f);
            }
            Destroy(bomb.gameObject);
            yield break;
        }
        else
        {
            // The temporary shadow is destroyed only on a good landing. On the failure path it
            // goes along with the bomb, its parent.
            Destroy(shadowObject);
            bomb.EnterTransitionBegin();
            bomb.EnterTransitionEnd();

            // Lighting comes after the enter transition, so IcePhase's bombs are lit on the tile
            // where they land.
            if (lit == true)
            {
                bomb.Light();
            }
        }
    }

    /// <summary>
    /// Throws an old man. Its target comes from ToWorldFeetPosition, and it uses the OldMan's own
    /// ShadowSprite rather than Character.ShadowSprite.
    /// </summary>
    private IEnumerator ShootOldman(Core.Point? tile = null)
    {
        Services.AudioManager.PlayOneShot(_shootSounds, AudioManager.AudioLayer.World, 0.0f, "itanshoot", 0.2f);
        sprite.Play("Shoot");
        for (int i = 0; i < 12; i++)
        {
            if (skipShoot)
            {
                break;
            }
            yield return null;
        }

        Core.Point landingTile = Core.Point.Zero;

        if (tile.HasValue == true)
        {
            landingTile = tile.Value;
        }
        else
        {
            // There is no collision test here. A candidate that hits an ignored tile undoes its
            // own try, so this loop only ends after 4 tiles that are not ignored have been drawn,
            // and the last of them is kept. If every tile in the box were ignored, the loop would
            // never end.
            for (int attempt = 0; attempt < 4; ++attempt)
            {
                landingTile.X = 70 + UnityEngine.Random.Range(0, 13);
                landingTile.Y = 44 + UnityEngine.Random.Range(0, 6);

                if (ShouldBeIgnored(landingTile))
                {
                    --attempt;
                }
            }
        }

        // Reserved so that other throws started in the same wave skip this tile.
        tempIgnoreTiles.Add(landingTile);

        OldMan oldman = Instantiate(_oldmanPrefab) as OldMan;
        oldman.SpawnedByBoss = true;
        oldman.CreateVisuals(landingTile, Services.World.ActiveRoom);
        oldmen.Add(oldman);

        Vector3 finalPosition = Core.Utility.Position.ToWorldFeetPosition(landingTile);
        finalPosition.y = -finalPosition.y;
        finalPosition.z = global::Position2D.GetDepth(finalPosition);

        Vector3 startPosition = base.transform.position;

        float counter = 0f;
        GameObject spriteObject = oldman.GetComponentInChildren<PackedSprite>().gameObject;
        Vector3 spriteFinal = spriteObject.transform.localPosition;
        Vector3 spriteStart = spriteFinal + new Vector3(0,3,-3);

        Vector3 spriteTop = spriteFinal + new Vector3(0, 10, -10);

        Vector3 shadowScaleFinal = oldman.ShadowSprite.Transform.localScale;
        Vector3 shadowScaleTop = Vector3.zero;

        GameObject shadowObject = oldman.ShadowSprite.GameObject;
        shadowObject.SetActiveRecursively(true);
        while (counter < 3f)
        {
            if (sprite.IsDone)
            {
                sprite.Play("Idle");
            }

            counter += Time.fixedDeltaTime;
            if (counter > 1.5f)
            {
                counter += Time.fixedDeltaTime * (1.5f) * (counter / 3f - 0.5f);
            }
            float agency = counter / 3f;
            oldman.gameObject.transform.position = Core.Utility.Misc.LinearStep(startPosition, finalPosition, agency);
            spriteObject.transform.localPosition = Core.Utility.Misc.QuadraticBezierCurve(spriteStart, spriteTop, spriteFinal, agency);
            shadowObject.transform.localScale = Core.Utility.Misc.QuadraticBezierCurve(shadowScaleFinal, shadowScaleTop, shadowScaleFinal, agency);
            global::Position2D.SetDepth(shadowObject.transform, Core.Constants.DepthOrder.Shadow);
            if (skipShoot)
            {
                break;
            }

            yield return null;
        }

        // Hit Floor
        Services.AudioManager.PlayOneShot(_enemiesLandSounds, (Vector2)oldman.transform.position, AudioManager.AudioLayer.World, 0.0f, "enemyland", 0.2f);
        RectCollider rCol = oldman.GetComponentInChildren<RectCollider>();
        // The Player tag is added only for the landing test, so an old man landing on the player
        // counts as blocked. It is removed again once the landing succeeds.
        rCol.CollidesWithTags |= CollisionTags.Player;

        // This test uses rCol.Position rather than finalPosition, because the old man's target was
        // computed with ToWorldFeetPosition.
        if (skipShoot || !CollisionManager.CanColliderBeHere(rCol, rCol.Position, false))
        {
            oldmen.Remove(oldman);

            if (!skipShoot)
            {
                Transform particleSystem = Services.ParticleSystemManager.CreateParticleSystem("EnemyDespawn");
                particleSystem.transform.position = rCol.UnityCenter;
                Destroy(particleSystem.gameObject, 2.0f);
            }

            Destroy(oldman.gameObject);
            yield break;
        }
        else
        {
            rCol.CollidesWithTags &= ~CollisionTags.Player;
            oldman.EnterTransitionBegin();
            oldman.EnterTransitionEnd();
        }
    }

    /// <summary>
    /// Fire basins draw one random tile, with no ignore or collision check and no reservation. They
    /// fly in the Extinguished animation, and after landing their depth is set to the Trigger
    /// order.
    /// </summary>
    private IEnumerator ShootFirebasin(Core.Point? tile = null)
    {
        Services.AudioManager.PlayOneShot(_shootSounds, AudioManager.AudioLayer.World, 0.0f, "itanshoot", 0.2f);
        sprite.Play("Shoot");
        for (int i = 0; i < 12; i++)
        {
            if (skipShoot)
            {
                break;
            }
            yield return null;
        }

        Core.Point landingTile = Core.Point.Zero;

        if (tile.HasValue == true)
        {
            landingTile = tile.Value;
        }
        else
        {
            landingTile.X = 70 + UnityEngine.Random.Range(0, 13);
            landingTile.Y = 44 + UnityEngine.Random.Range(0, 6);
        }

        FireBasin fireBasin = Instantiate(_fireBasinPrefab) as FireBasin;
        fireBasin.SpawnedByBoss = true;
        fireBasin.CreateVisuals(landingTile, Services.World.ActiveRoom);
        fireBasin.Sprite.Play("Extinguished");
        fireBasins.Add(fireBasin);

        Vector3 finalPosition = Core.Utility.Position.ToWorldPosition(landingTile);
        finalPosition.y = -finalPosition.y;
        finalPosition.z = global::Position2D.GetDepth(finalPosition);

        Vector3 startPosition = base.transform.position;

        float counter = 0f;
        GameObject spriteObject = fireBasin.GetComponentInChildren<PackedSprite>().gameObject;
        Vector3 spriteFinal = spriteObject.transform.localPosition;
        Vector3 spriteStart = spriteFinal + new Vector3(0, 3, -3);

        Vector3 spriteTop = spriteFinal + new Vector3(0, 10, -10);

        Vector3 shadowScaleFinal = new Vector3(1, 1, 0);
        Vector3 shadowScaleTop = Vector3.zero;

        GameObject shadowObject = Instantiate(_shadowPrefab) as GameObject;
        shadowObject.SetActiveRecursively(true);
        shadowObject.transform.parent = fireBasin.gameObject.transform;
        shadowObject.transform.localPosition = new Vector3(0.5f, -0.5f, 0.5f);
        shadowObject.transform.localScale = new Vector3(0.6f, 0.6f, 0f);

        while (counter < 3f)
        {
            if (sprite.IsDone)
            {
                sprite.Play("Idle");
            }

            counter += Time.fixedDeltaTime;
            if (counter > 1.5f)
            {
                counter += Time.fixedDeltaTime * (1.5f) * (counter / 3f - 0.5f);
            }
            float agency = counter / 3f;
            fireBasin.gameObject.transform.position = Core.Utility.Misc.LinearStep(startPosition, finalPosition, agency);
            spriteObject.transform.localPosition = Core.Utility.Misc.QuadraticBezierCurve(spriteStart, spriteTop, spriteFinal, agency);
            shadowObject.transform.localScale = Core.Utility.Misc.QuadraticBezierCurve(shadowScaleFinal, shadowScaleTop, shadowScaleFinal, agency);
            global::Position2D.SetDepth(shadowObject.transform, Core.Constants.DepthOrder.Shadow);
            if (skipShoot)
            {
                break;
            }

            yield return null;
        }

        // Hit Floor
        global::Position2D.SetDepth(fireBasin.transform, Core.Constants.DepthOrder.Trigger);
        // Fire basins use their own landing sound, played at the basin's position.
        Services.AudioManager.PlayOneShot(_fireLandsSounds, (Vector2)fireBasin.transform.position, AudioManager.AudioLayer.World);

        // Fire basins skip the collision test and always settle unless the shot was cancelled.
        if (skipShoot)
        {
            fireBasins.Remove(fireBasin);
            Destroy(fireBasin.gameObject);
            yield break;
        }
        else
        {
            Destroy(shadowObject);
            fireBasin.EnterTransitionBegin();
            fireBasin.EnterTransitionEnd();
        }
    }

    /// <summary>
    /// Throws a titan in its Down animation. On landing it plays the titan sound rather than the
    /// general enemy one.
    /// </summary>
    private IEnumerator ShootTitan(Core.Point? tile = null)
    {
        Services.AudioManager.PlayOneShot(_shootSounds, AudioManager.AudioLayer.World, 0.0f, "itanshoot", 0.2f);
        sprite.Play("Shoot");
        for (int i = 0; i < 12; i++)
        {
            if (skipShoot)
            {
                break;
            }
            yield return null;
        }

        Core.Point landingTile = Core.Point.Zero;

        if (tile.HasValue == true)
        {
            landingTile = tile.Value;
        }
        else
        {
            // Ignored tiles do not use up one of the 5 tries. The first assignment of
            // CollidesWithTags is overwritten at once, so only Solid is in effect during the
            // test.
            for (int attempt = 0; attempt < 5; ++attempt)
            {
                landingTile.X = 70 + UnityEngine.Random.Range(0, 13);
                landingTile.Y = 44 + UnityEngine.Random.Range(0, 6);

                if (ShouldBeIgnored(landingTile))
                {
                    --attempt;
                }
                else
                {
                    CollisionTags prevTags = this.Character.Collider.CollidesWithTags;
                    this.Character.Collider.CollidesWithTags = CollisionTags.SpikeFloor;
                    this.Character.Collider.CollidesWithTags = CollisionTags.Solid;
                    if (CollisionManager.CanColliderBeHere(this.Character.Collider, landingTile))
                    {
                        this.Character.Collider.CollidesWithTags = prevTags;
                        break;
                    }
                    this.Character.Collider.CollidesWithTags = prevTags;
                }
            }
        }

        // Reserved like the other creature throws, so the rest of the wave avoids this tile.
        tempIgnoreTiles.Add(landingTile);

        Titan titan = Instantiate(_titanPrefab) as Titan;
        titan.SpawnedByBoss = true;
        titan.CreateVisuals(landingTile, Services.World.ActiveRoom);
        titan.TheAnimator.Sprite.Play("Down");
        titans.Add(titan);

        Vector3 finalPosition = Core.Utility.Position.ToWorldPosition(landingTile);
        finalPosition.y = -finalPosition.y;
        finalPosition.z = global::Position2D.GetDepth(finalPosition);

        Vector3 startPosition = base.transform.position;

        float counter = 0f;
        GameObject spriteObject = titan.GetComponentInChildren<PackedSprite>().gameObject;
        Vector3 spriteFinal = spriteObject.transform.localPosition;
        Vector3 spriteStart = spriteFinal + new Vector3(0, 3, -3);

        Vector3 spriteTop = spriteFinal + new Vector3(0, 10, -10);

        Vector3 shadowScaleFinal = titan.Character.ShadowSprite.Transform.localScale;
        Vector3 shadowScaleTop = Vector3.zero;

        GameObject shadowObject = titan.Character.ShadowSprite.GameObject;
        shadowObject.SetActiveRecursively(true);
        while (counter < 3f)
        {
            if (sprite.IsDone)
            {
                sprite.Play("Idle");
            }

            counter += Time.fixedDeltaTime;
            if (counter > 1.5f)
            {
                counter += Time.fixedDeltaTime * (1.5f) * (counter / 3f - 0.5f);
            }
            float agency = counter / 3f;
            titan.gameObject.transform.position = Core.Utility.Misc.LinearStep(startPosition, finalPosition, agency);
            spriteObject.transform.localPosition = Core.Utility.Misc.QuadraticBezierCurve(spriteStart, spriteTop, spriteFinal, agency);
            shadowObject.transform.localScale = Core.Utility.Misc.QuadraticBezierCurve(shadowScaleFinal, shadowScaleTop, shadowScaleFinal, agency);
            global::Position2D.SetDepth(shadowObject.transform, Core.Constants.DepthOrder.Shadow);
            if (skipShoot)
            {
                break;
            }

            yield return null;
        }

        // Hit Floor
        Services.AudioManager.PlayOneShot(_titanLandsSounds, (Vector2)titan.transform.position, AudioManager.AudioLayer.World);
        RectCollider rCol = titan.GetComponentInChildren<RectCollider>();
        if (skipShoot || !CollisionManager.CanColliderBeHere(rCol, new Vector2(finalPosition.x, -finalPosition.y), false))
        {
            titans.Remove(titan);

            if (!skipShoot)
            {
                Transform particleSystem = Services.ParticleSystemManager.CreateParticleSystem("EnemyDespawn");
                particleSystem.transform.position = rCol.UnityCenter;
                Destroy(particleSystem.gameObject, 2.0f);
            }
            Destroy(titan.gameObject);
            yield break;
        }
        else
        {
            titan.EnterTransitionBegin();
            titan.EnterTransitionEnd();
        }
    }

    /// <summary>
    /// Like ShootPancake, but an ignored tile does not use up one of the 4 tries. The fishbun plays
    /// IdleRight while it flies.
    /// </summary>
    private IEnumerator ShootFishbun(Core.Point? tile = null)
    {
        Services.AudioManager.PlayOneShot(_shootSounds, AudioManager.AudioLayer.World, 0.0f, "itanshoot", 0.2f);
        sprite.Play("Shoot");
        for (int i = 0; i < 12; i++)
        {
            if (skipShoot)
            {
                break;
            }
            yield return null;
        }

        Core.Point landingTile = Core.Point.Zero;

        if (tile.HasValue == true)
        {
            landingTile = tile.Value;
        }
        else
        {
            for (int attempt = 0; attempt < 4; ++attempt)
            {
                landingTile.X = 70 + UnityEngine.Random.Range(0, 13);
                landingTile.Y = 44 + UnityEngine.Random.Range(0, 6);

                if (ShouldBeIgnored(landingTile))
                {
                    --attempt;
                }
                else
                {
                    CollisionTags prevTags = this.Character.Collider.CollidesWithTags;
                    this.Character.Collider.CollidesWithTags = CollisionTags.PressurePad;
                    if (CollisionManager.CanColliderBeHere(this.Character.Collider, landingTile))
                    {
                        this.Character.Collider.CollidesWithTags = prevTags;
                        break;
                    }
                    this.Character.Collider.CollidesWithTags = prevTags;
                }
            }
        }

        tempIgnoreTiles.Add(landingTile);

        Fishbun fishbun = Instantiate(_fishbunPrefab) as Fishbun;
        fishbun.SpawnedByBoss = true;
        fishbun.CreateVisuals(landingTile, Services.World.ActiveRoom);
        fishbun.Sprite.Play("IdleRight");
        fishbuns.Add(fishbun);

        Vector3 finalPosition = Core.Utility.Position.ToWorldPosition(landingTile);
        finalPosition.y = -finalPosition.y;
        finalPosition.z = global::Position2D.GetDepth(finalPosition);

        Vector3 startPosition = base.transform.position;

        float counter = 0f;
        GameObject spriteObject = fishbun.GetComponentInChildren<PackedSprite>().gameObject;
        Vector3 spriteFinal = spriteObject.transform.localPosition;
        Vector3 spriteStart = spriteFinal + new Vector3(0, 3, -3);

        Vector3 spriteTop = spriteFinal + new Vector3(0, 10, -10);

        Vector3 shadowScaleFinal = fishbun.Character.ShadowSprite.Transform.localScale;
        Vector3 shadowScaleTop = Vector3.zero;

        GameObject shadowObject = fishbun.Character.ShadowSprite.GameObject;
        shadowObject.SetActiveRecursively(true);
        while (counter < 3f)
        {
            if (sprite.IsDone)
            {
                sprite.Play("Idle");
            }

            counter += Time.fixedDeltaTime;
            if (counter > 1.5f)
            {
                counter += Time.fixedDeltaTime * (1.5f) * (counter / 3f - 0.5f);
            }
            float agency = counter / 3f;
            fishbun.gameObject.transform.position = Core.Utility.Misc.LinearStep(startPosition, finalPosition, agency);
            spriteObject.transform.localPosition = Core.Utility.Misc.QuadraticBezierCurve(spriteStart, spriteTop, spriteFinal, agency);
            shadowObject.transform.localScale = Core.Utility.Misc.QuadraticBezierCurve(shadowScaleFinal, shadowScaleTop, shadowScaleFinal, agency);
            global::Position2D.SetDepth(shadowObject.transform, Core.Constants.DepthOrder.Shadow);
            if (skipShoot)
            {
                break;
            }

            yield return null;
        }

        // Hit Floor
        Services.AudioManager.PlayOneShot(_enemiesLandSounds, (Vector2)fishbun.transform.position, AudioManager.AudioLayer.World, 0.0f, "enemyland", 0.2f);
        RectCollider rCol = fishbun.GetComponentInChildren<RectCollider>();
        if (skipShoot || !CollisionManager.CanColliderBeHere(rCol, new Vector2(finalPosition.x, -finalPosition.y), false))
        {
            fishbuns.Remove(fishbun);

            if (!skipShoot)
            {
                Transform particleSystem = Services.ParticleSystemManager.CreateParticleSystem("EnemyDespawn");
                particleSystem.transform.position = rCol.UnityCenter;
                Destroy(particleSystem.gameObject, 2.0f);
            }
            Destroy(fishbun.gameObject);
            yield break;
        }
        else
        {
            fishbun.EnterTransitionBegin();
            fishbun.EnterTransitionEnd();
        }
    }

    /// <summary>
    /// Like ShootFishbun, but the flight target is nudged after it is computed, and only
    /// EnterTransitionEnd runs on landing.
    /// </summary>
    private IEnumerator ShootPetalslug(Core.Point? tile = null)
    {
        Services.AudioManager.PlayOneShot(_shootSounds, AudioManager.AudioLayer.World, 0.0f, "itanshoot", 0.2f);
        sprite.Play("Shoot");
        for (int i = 0; i < 12; i++)
        {
            if (skipShoot)
            {
                break;
            }
            yield return null;
        }

        Core.Point landingTile = Core.Point.Zero;

        if (tile.HasValue == true)
        {
            landingTile = tile.Value;
        }
        else
        {
            for (int attempt = 0; attempt < 4; ++attempt)
            {
                landingTile.X = 70 + UnityEngine.Random.Range(0, 13);
                landingTile.Y = 44 + UnityEngine.Random.Range(0, 6);

                if (ShouldBeIgnored(landingTile))
                {
                    --attempt;
                }
                else
                {
                    CollisionTags prevTags = this.Character.Collider.CollidesWithTags;
                    this.Character.Collider.CollidesWithTags = CollisionTags.PressurePad;
                    if (CollisionManager.CanColliderBeHere(this.Character.Collider, landingTile))
                    {
                        this.Character.Collider.CollidesWithTags = prevTags;
                        break;
                    }
                    this.Character.Collider.CollidesWithTags = prevTags;
                }
            }
        }

        tempIgnoreTiles.Add(landingTile);

        PetalSlug petalSlug = Instantiate(_petalSlugPrefab) as PetalSlug;
        petalSlug.SpawnedByBoss = true;
        petalSlug.CreateVisuals(landingTile, Services.World.ActiveRoom);
        petalSlug.Sprite.Play("Idle");
        petalSlugs.Add(petalSlug);

        Vector3 finalPosition = Core.Utility.Position.ToWorldPosition(landingTile);
        finalPosition.y = -finalPosition.y;
        finalPosition.z = global::Position2D.GetDepth(finalPosition);

        // UGLY CODE!
        finalPosition.x += 0.175f;
        // Both nudges move the flight target. The landing test below reads finalPosition with y
        // negated back, so the collider is tested at x + 0.175 and at the tile's world y + 0.3.
        finalPosition.y -= 0.3f;

        Vector3 startPosition = base.transform.position;

        float counter = 0f;
        GameObject spriteObject = petalSlug.GetComponentInChildren<PackedSprite>().gameObject;
        Vector3 spriteFinal = spriteObject.transform.localPosition;
        Vector3 spriteStart = spriteFinal + new Vector3(0, 3, -3);

        Vector3 spriteTop = spriteFinal + new Vector3(0, 10, -10);

        Vector3 shadowScaleFinal = petalSlug.Character.ShadowSprite.Transform.localScale;
        Vector3 shadowScaleTop = Vector3.zero;

        GameObject shadowObject = petalSlug.Character.ShadowSprite.GameObject;
        shadowObject.SetActiveRecursively(true);
        while (counter < 3f)
        {
            if (sprite.IsDone)
            {
                sprite.Play("Idle");
            }

            counter += Time.fixedDeltaTime;
            if (counter > 1.5f)
            {
                counter += Time.fixedDeltaTime * (1.5f) * (counter / 3f - 0.5f);
            }
            float agency = counter / 3f;
            petalSlug.gameObject.transform.position = Core.Utility.Misc.LinearStep(startPosition, finalPosition, agency);
            spriteObject.transform.localPosition = Core.Utility.Misc.QuadraticBezierCurve(spriteStart, spriteTop, spriteFinal, agency);
            shadowObject.transform.localScale = Core.Utility.Misc.QuadraticBezierCurve(shadowScaleFinal, shadowScaleTop, shadowScaleFinal, agency);
            global::Position2D.SetDepth(shadowObject.transform, Core.Constants.DepthOrder.Shadow);
            if (skipShoot)
            {
                break;
            }

            yield return null;
        }

        // Hit Floor
        Services.AudioManager.PlayOneShot(_enemiesLandSounds, (Vector2)petalSlug.transform.position, AudioManager.AudioLayer.World, 0.0f, "enemyland", 0.2f);
        RectCollider rCol = petalSlug.GetComponentInChildren<RectCollider>();
        if (skipShoot || !CollisionManager.CanColliderBeHere(rCol, new Vector2(finalPosition.x, -finalPosition.y), false))
        {
            petalSlugs.Remove(petalSlug);

            if (!skipShoot)
            {
                Transform particleSystem = Services.ParticleSystemManager.CreateParticleSystem("EnemyDespawn");
                particleSystem.transform.position = rCol.UnityCenter;
                Destroy(particleSystem.gameObject, 2.0f);
            }
            Destroy(petalSlug.gameObject);
            yield break;
        }
        else
        {
            petalSlug.EnterTransitionEnd();
        }
    }

    /// <summary>
    /// Push blocks search random tiles without ShouldBeIgnored and reserve nothing. FireAndIcePhase
    /// always passes explicit tiles around a bomb.
    /// </summary>
    private IEnumerator ShootPushblock(Core.Point? tile = null)
    {
        Services.AudioManager.PlayOneShot(_shootSounds, AudioManager.AudioLayer.World, 0.0f, "itanshoot", 0.2f);
        sprite.Play("Shoot");
        for (int i = 0; i < 12; i++)
        {
            if (skipShoot)
            {
                break;
            }
            yield return null;
        }

        Core.Point landingTile = Core.Point.Zero;

        if (tile.HasValue == true)
        {
            landingTile = tile.Value;
        }
        else
        {
            for (int attempt = 0; attempt < 4; ++attempt)
            {
                landingTile.X = 70 + UnityEngine.Random.Range(0, 13);
                landingTile.Y = 44 + UnityEngine.Random.Range(0, 6);

                CollisionTags prevTags = Character.Collider.CollidesWithTags;
                this.Character.Collider.CollidesWithTags = CollisionTags.PressurePad;
                if (CollisionManager.CanColliderBeHere(this.Character.Collider, landingTile))
                {
                    this.Character.Collider.CollidesWithTags = prevTags;
                    break;
                }
                this.Character.Collider.CollidesWithTags = prevTags;
            }
        }

        PushBlock pushblock = Instantiate(_pushBlockPrefab) as PushBlock;
        // Push blocks are set up through BossCreate rather than CreateVisuals, and they have no
        // SpawnedByBoss flag to set.
        pushblock.BossCreate(landingTile);
        pushBlocks.Add(pushblock);

        Vector3 finalPosition = Core.Utility.Position.ToWorldPosition(landingTile);
        finalPosition.y = -finalPosition.y;
        finalPosition.z = global::Position2D.GetDepth(finalPosition);

        Vector3 startPosition = base.transform.position;

        float counter = 0f;
        GameObject spriteObject = pushblock.GetComponentInChildren<PackedSprite>().gameObject;
        Vector3 spriteFinal = spriteObject.transform.localPosition;
        Vector3 spriteStart = spriteFinal + new Vector3(0, 3, -3);

        Vector3 spriteTop = spriteFinal + new Vector3(0, 10, -10);

        Vector3 shadowScaleFinal = new Vector3(1, 1, 0);
        Vector3 shadowScaleTop = Vector3.zero;

        GameObject shadowObject = Instantiate(_shadowPrefab) as GameObject;
        shadowObject.SetActiveRecursively(true);
        shadowObject.transform.parent = pushblock.gameObject.transform;
        shadowObject.transform.localPosition = new Vector3(0.5f, -0.5f, 0.5f);
        shadowObject.transform.localScale = new Vector3(0.6f, 0.6f, 0f);

        while (counter < 3f)
        {
            if (sprite.IsDone)
            {
                sprite.Play("Idle");
            }

            counter += Time.fixedDeltaTime;
            if (counter > 1.5f)
            {
                counter += Time.fixedDeltaTime * (1.5f) * (counter / 3f - 0.5f);
            }
            float agency = counter / 3f;
            pushblock.gameObject.transform.position = Core.Utility.Misc.LinearStep(startPosition, finalPosition, agency);
            spriteObject.transform.localPosition = Core.Utility.Misc.QuadraticBezierCurve(spriteStart, spriteTop, spriteFinal, agency);
            shadowObject.transform.localScale = Core.Utility.Misc.QuadraticBezierCurve(shadowScaleFinal, shadowScaleTop, shadowScaleFinal, agency);
            global::Position2D.SetDepth(shadowObject.transform, Core.Constants.DepthOrder.Shadow);
            if (skipShoot)
            {
                break;
            }

            yield return null;
        }

        // Hit Floor
        RectCollider rCol = pushblock.GetComponentInChildren<RectCollider>();
        Services.AudioManager.PlayOneShot(_enemiesLandSounds, (Vector2)pushblock.transform.position, AudioManager.AudioLayer.World, 0.0f, "enemyland", 0.2f);
        List<RectCollider> collisions = new List<RectCollider>();
        if (skipShoot || !CollisionManager.CanColliderBeHere(rCol, new Vector2(finalPosition.x, -finalPosition.y), false, collisions))
        {
            pushBlocks.Remove(pushblock);

            if (!skipShoot)
            {
                Transform particleSystem = Services.ParticleSystemManager.CreateParticleSystem("EnemyDespawn");
                particleSystem.transform.position = rCol.UnityCenter;
                Destroy(particleSystem.gameObject, 2.0f);
            }
            Destroy(pushblock.gameObject);
            yield break;
        }
        else
        {
            Destroy(shadowObject);
            // BossActivate runs only after a good landing, before the usual enter transition.
            pushblock.BossActivate();
            pushblock.EnterTransitionBegin();
            pushblock.EnterTransitionEnd();
            // The push block was already added at spawn.
        }
    }

    /// <summary>
    /// Blocks are thrown only at fixed tiles, and they are not marked SpawnedByBoss.
    /// </summary>
    private IEnumerator ShootBlock(Core.Point tile)
    {
        Services.AudioManager.PlayOneShot(_shootSounds, AudioManager.AudioLayer.World, 0.0f, "itanshoot", 0.2f);
        sprite.Play("Shoot");
        for (int i = 0; i < 12; i++)
        {
            if (skipShoot)
            {
                break;
            }
            yield return null;
        }

        Core.Point landingTile = tile;

        Block block = Instantiate(_blockPrefab) as Block;
        // The block gets its tile from CreateVisuals before the flight, and no SpawnedByBoss flag
        // is set.
        block.CreateVisuals(landingTile, Services.World.ActiveRoom);
        blocks.Add(block);

        Vector3 finalPosition = Core.Utility.Position.ToWorldPosition(landingTile);
        finalPosition.y = -finalPosition.y;
        finalPosition.z = global::Position2D.GetDepth(finalPosition);

        Vector3 startPosition = base.transform.position;

        float counter = 0f;
        GameObject spriteObject = block.GetComponentInChildren<PackedSprite>().gameObject;
        Vector3 spriteFinal = spriteObject.transform.localPosition;
        Vector3 spriteStart = spriteFinal + new Vector3(0, 3, -3);

        Vector3 spriteTop = spriteFinal + new Vector3(0, 10, -10);

        Vector3 shadowScaleFinal = new Vector3(1, 1, 0);
        Vector3 shadowScaleTop = Vector3.zero;

        GameObject shadowObject = Instantiate(_shadowPrefab) as GameObject;
        shadowObject.SetActiveRecursively(true);
        shadowObject.transform.parent = block.gameObject.transform;
        shadowObject.transform.localPosition = new Vector3(0.5f, -0.5f, 0.5f);
        shadowObject.transform.localScale = new Vector3(0.6f, 0.6f, 0f);

        while (counter < 3f)
        {
            if (sprite.IsDone)
            {
                sprite.Play("Idle");
            }

            counter += Time.fixedDeltaTime;
            if (counter > 1.5f)
            {
                counter += Time.fixedDeltaTime * (1.5f) * (counter / 3f - 0.5f);
            }
            float agency = counter / 3f;
            block.gameObject.transform.position = Core.Utility.Misc.LinearStep(startPosition, finalPosition, agency);
            spriteObject.transform.localPosition = Core.Utility.Misc.QuadraticBezierCurve(spriteStart, spriteTop, spriteFinal, agency);
            shadowObject.transform.localScale = Core.Utility.Misc.QuadraticBezierCurve(shadowScaleFinal, shadowScaleTop, shadowScaleFinal, agency);
            global::Position2D.SetDepth(shadowObject.transform, Core.Constants.DepthOrder.Shadow);
            if (skipShoot)
            {
                break;
            }

            yield return null;
        }

        // Hit Floor
        Services.AudioManager.PlayOneShot(_enemiesLandSounds, (Vector2)block.transform.position, AudioManager.AudioLayer.World, 0.0f, "enemyland", 0.2f);
        RectCollider rCol = block.GetComponentInChildren<RectCollider>();
        // As with old men, the Player tag is added only for the landing test and removed again on
        // success, so a block landing on the player is rejected.
        rCol.CollidesWithTags |= CollisionTags.Player;
        List<RectCollider> collisions = new List<RectCollider>();
        if (skipShoot || !CollisionManager.CanColliderBeHere(rCol, new Vector2(finalPosition.x, -finalPosition.y), false, collisions))
        {
            blocks.Remove(block);

            if (!skipShoot)
            {
                Transform particleSystem = Services.ParticleSystemManager.CreateParticleSystem("EnemyDespawn");
                particleSystem.transform.position = rCol.UnityCenter;
                Destroy(particleSystem.gameObject, 2.0f);
            }
            Destroy(block.gameObject);
            yield break;
        }
        else
        {
            rCol.CollidesWithTags &= ~CollisionTags.Player;
            Destroy(shadowObject);
            block.EnterTransitionBegin();
            block.EnterTransitionEnd();
        }
    }

    private IEnumerator ShootMagmaball()
    {
        Services.AudioManager.PlayOneShot(_shootSounds, AudioManager.AudioLayer.World, 0.0f, "itanshoot", 0.2f);
        sprite.Play("Shoot");
        for (int i = 0; i < 12; i++)
        {
            if (skipShoot)
            {
                break;
            }
            yield return null;
        }

        // The ball gets only a position at the boss and the SpawnedByBoss flag. Nothing in this
        // method moves it afterwards.
        MagmaBall magmaBall = (MagmaBall)Instantiate(_magmaBallPrefab);
        magmaBalls.Add(magmaBall);

        magmaBall.transform.position = base.transform.position;
        magmaBall.SpawnedByBoss = true;

        // The magma ball is released straight away. This loop only holds the shoot animation until
        // it finishes, then goes back to Idle.
        while (!sprite.IsDone)
        {
            if (skipShoot)
            {
                break;
            }
            yield return null;
        }
        sprite.Play("Idle");
    }

    /// <summary>
    /// Drops the shared Stairs onto tile (75, 46) and activates them. There is no landing test, and
    /// the stairs are activated even when skipShoot cut the fall short.
    /// </summary>
    private IEnumerator ShootStairs()
    {
        Services.AudioManager.PlayOneShot(_shootSounds, AudioManager.AudioLayer.World, 0.0f, "itanshoot", 0.2f);
        sprite.Play("Shoot");
        for (int i = 0; i < 12; i++)
        {
            if (skipShoot)
            {
                break;
            }
            yield return null;
        }

        Core.Point landingTile = new Core.Point(75, 46);

        Stairs.Sprite.GameObject.SetActiveRecursively(true);


        Vector3 finalPosition = Core.Utility.Position.ToWorldPosition(landingTile);
        finalPosition.y = -finalPosition.y;
        finalPosition.z = global::Position2D.GetDepth(finalPosition);

        // The stairs drop from 10 units straight above their tile, not from the boss.
        Vector3 startPosition = finalPosition + new Vector3(0, 10, 0);

        float counter = 0f;
        GameObject spriteObject = Stairs.GetComponentInChildren<PackedSprite>().gameObject;
        Vector3 spriteFinal = spriteObject.transform.localPosition;
        Vector3 spriteStart = spriteFinal + new Vector3(0, 3, -3);

        Vector3 spriteTop = spriteFinal + new Vector3(0, 10, -10);

        Vector3 shadowScaleFinal = new Vector3(1, 1, 0);
        Vector3 shadowScaleTop = Vector3.zero;

        GameObject shadowObject = Instantiate(_shadowPrefab) as GameObject;
        shadowObject.SetActiveRecursively(true);
        shadowObject.transform.parent = Stairs.gameObject.transform;
        shadowObject.transform.localPosition = new Vector3(0.5f, -0.5f, 0.5f);
        shadowObject.transform.localScale = new Vector3(0.6f, 0.6f, 0f);

        while (counter < 3f)
        {
            if (sprite.IsDone)
            {
                sprite.Play("Idle");
            }

            counter += Time.fixedDeltaTime;
            if (counter > 1.5f)
            {
                counter += Time.fixedDeltaTime * (1.5f) * (counter / 3f - 0.5f);
            }
            float agency = counter / 3f;
            Stairs.gameObject.transform.position = Core.Utility.Misc.LinearStep(startPosition, finalPosition, agency);
            spriteObject.transform.localPosition = Core.Utility.Misc.QuadraticBezierCurve(spriteStart, spriteTop, spriteFinal, agency);
            shadowObject.transform.localScale = Core.Utility.Misc.QuadraticBezierCurve(shadowScaleFinal, shadowScaleTop, shadowScaleFinal, agency);
            global::Position2D.SetDepth(shadowObject.transform, Core.Constants.DepthOrder.Shadow);
            if (skipShoot)
            {
                break;
            }

            yield return null;
        }

        // Hit Floor
        Services.AudioManager.PlayOneShot(_enemiesLandSounds, (Vector2)Stairs.transform.position, AudioManager.AudioLayer.World, 0.0f, "enemyland", 0.2f);
        Destroy(shadowObject);
        // The stairs are activated after the temporary shadow is removed.
        Stairs.Activate();
    }

    /// <summary>
    /// Throws the shared Chest from the boss onto tile (77, 46). The chest's sprite object itself
    /// follows the arc, rather than a PackedSprite child found under it.
    /// </summary>
    private IEnumerator ShootChest()
    {
        Services.AudioManager.PlayOneShot(_shootSounds, AudioManager.AudioLayer.World, 0.0f, "itanshoot", 0.2f);
        sprite.Play("Shoot");
        for (int i = 0; i < 12; i++)
        {
            if (skipShoot)
            {
                break;
            }
            yield return null;
        }

        Core.Point landingTile = new Core.Point(77, 46);

        Chest.Sprite.GameObject.SetActiveRecursively(true);


        Vector3 finalPosition = Core.Utility.Position.ToWorldPosition(landingTile);
        finalPosition.y = -finalPosition.y;
        finalPosition.z = global::Position2D.GetDepth(finalPosition);

        Vector3 startPosition = base.transform.position;

        float counter = 0f;
        GameObject spriteObject = Chest.Sprite.GameObject;
        Vector3 spriteFinal = spriteObject.transform.localPosition;
        Vector3 spriteStart = spriteFinal + new Vector3(0, 3, -3);
        Vector3 spriteTop = spriteFinal + new Vector3(0, 10, -10);

        Vector3 shadowScaleFinal = new Vector3(1, 1, 0);
        Vector3 shadowScaleTop = Vector3.zero;

        GameObject shadowObject = Instantiate(_shadowPrefab) as GameObject;
        shadowObject.SetActiveRecursively(true);
        shadowObject.transform.parent = Chest.gameObject.transform;
        shadowObject.transform.localPosition = new Vector3(0.5f, -0.5f, 0.5f);
        shadowObject.transform.localScale = new Vector3(0.6f, 0.6f, 0f);

        while (counter < 3f)
        {
            if (sprite.IsDone)
            {
                sprite.Play("Idle");
            }

            counter += Time.fixedDeltaTime;
            if (counter > 1.5f)
            {
                counter += Time.fixedDeltaTime * (1.5f) * (counter / 3f - 0.5f);
            }
            float agency = counter / 3f;
            Chest.gameObject.transform.position = Core.Utility.Misc.LinearStep(startPosition, finalPosition, agency);
            spriteObject.transform.localPosition = Core.Utility.Misc.QuadraticBezierCurve(spriteStart, spriteTop, spriteFinal, agency);
            shadowObject.transform.localScale = Core.Utility.Misc.QuadraticBezierCurve(shadowScaleFinal, shadowScaleTop, shadowScaleFinal, agency);
            global::Position2D.SetDepth(shadowObject.transform, Core.Constants.DepthOrder.Shadow);
            if (skipShoot)
            {
                break;
            }

            yield return null;
        }

        // Hit Floor
        Destroy(shadowObject);
        Services.AudioManager.PlayOneShot(_enemiesLandSounds, (Vector2)Chest.transform.position, AudioManager.AudioLayer.World, 0.0f, "enemyland", 0.2f);
        RectCollider rCol = Chest.Collider;
        CollisionTags oldTags = rCol.CollidesWithTags;
        // Only this tag is set for the test. The chest's other tags come back after the squeeze.
        rCol.CollidesWithTags = CollisionTags.Player;
        // For this test the chest collides only with the player. If the player stands on the
        // landing spot, a zero-damage bump pushes them along +x, and the code waits 10 frames
        // before the chest becomes solid.
        if (!CollisionManager.CanColliderBeHere(rCol, new Vector2(finalPosition.x, -finalPosition.y), false))
        {
            // Squeeze player out
            Services.Player.Character.TakeDamage(0, new Vector2(3f, 0f), DamageType.Bump);

            yield return null;
            yield return null;
            yield return null;
            yield return null;
            yield return null;
            yield return null;
            yield return null;
            yield return null;
            yield return null;
            yield return null;
        }
        // The chest's original collision tags are always restored before it is activated.
        rCol.CollidesWithTags = oldTags;
        Chest.Activate();
    }

    #endregion

    /// <summary>
    /// Shows a taunt from the shared list, or the ItanTaunt_12 line when lastMessage is set, for 5
    /// s and then removes the bubble. When SpawnedByBoss is set, CreateBubble shows nothing, but
    /// the wait and the removal still run.
    /// </summary>
    private IEnumerator ShowSpeechbubble(bool lastMessage = false)
    {
        if (lastMessage == false)
        {
            CreateBubble(Services.TextFetcher.Fetch(tauntTexts));
        }
        else
        {
            CreateBubble(Services.TextFetcher.Fetch("ItanTaunt_12"));
        }
        yield return Core.Utility.Coroutines.WaitForTime(5f);
        RemoveBubble();
    }

    /// <summary>
    /// The boss wanders to random tiles. Each time it arrives with its cooldown used up, it throws
    /// up to two bombs and one pancake. Bombs that hit its hurtbox cost it health, and OnDeath sets
    /// phaseEnd once this phase's health is gone. Without the fire sword, the phase loads the next
    /// phase's health and returns at once.
    /// </summary>
    private IEnumerator FirePhase()
    {
        if (Services.Player.FireSword.IsUnlocked == false)
        {
            // phase = phase + 1 advances the static phase and gives the new index, so the health
            // loaded is for the phase Behavior runs next. In Fire, index 0 becomes 1, and
            // PhaseHealths[1], Portal's health, is loaded.
            this.Character.Health =
                Core.Constants.MechaItan.PhaseHealths[(int)(phase = phase + 1)];
            yield break;
        }

        sprite.Play("Idle");
        // Starting at 0 means one moving frame pushes it below zero, so the first arrival after
        // any movement fires.
        float cooldown = 0f;

        // boss moves around and shoots bombs and pancakes intermittently
        for (; ; )
        {
            Core.Point targetTile;
            // The int overload of Random.Range leaves out its maximum, so targets are X 71..81 and
            // Y 44..48.
            targetTile.X = 71 + UnityEngine.Random.Range(0, 11);
            targetTile.Y = 44 + UnityEngine.Random.Range(0, 5);
            Vector2 position = Core.Utility.Position.ToWorldFeetPosition(targetTile);
            position.y = -position.y;
            for (; ; )
            {
                Vector2 delta = position - (Vector2)base.transform.position;
                Vector2 direction = delta.normalized;
                Vector2 step = direction * Core.Constants.MechaItan.MoveSpeed * FrameStep;
                // Each frame the boss moves MoveSpeed * FrameStep toward the target. When the
                // distance left is no more than one step, it snaps onto the target, so it never
                // overshoots. Comparing squared lengths gives the same answer as comparing
                // lengths.
                if (delta.sqrMagnitude <= step.sqrMagnitude)
                {
                    base.transform.position = position;
                    break;
                }
                else
                {
                    base.transform.position += (Vector3)step;
                }

                // The cooldown runs down only on moving frames. The arrival frame and its yield do
                // not count.
                cooldown -= FrameStep;

                if (phaseEnd)
                {
                    // goto leaves both nested loops in one step. phaseEnd is set from OnDeath when
                    // this phase's health runs out.
                    goto endPhase;
                }

                yield return null;
            }

            // Shots are fired only once the boss reaches its target tile and the 6 s cooldown has
            // expired.
            if (cooldown < 0f)
            {
                // Destroyed Unity objects compare equal to null, so this drops dead spawns before
                // the caps are checked.
                pancakes.RemoveAll(delegate(Pancake item) { return item == null; });
                bombs.RemoveAll(delegate(Bomb item) { return item == null; });
                // 6 s of moving frames, which is 360 steps of 1/60.
                cooldown = 6f;
                tempIgnoreTiles.Clear();
                // Both passes read bombs.Count before any new bomb is added, because each
                // ShootBomb adds its bomb only after its wind-up frames.
                for (int i = 0; i < 2; ++i)
                {
                    if (bombs.Count < Core.Constants.MechaItan.FireMaxBombs)
                    {
                        Services.CoroutineManager.StartCoroutine(ShootBomb());
                    }
                    else
                    {
                        break;
                    }
                }
                if (pancakes.Count < Core.Constants.MechaItan.FireMaxPancakes)
                {
                    Services.CoroutineManager.StartCoroutine(ShootPancake());
                }
            }
            if (phaseEnd)
            {
                break;
            }
            yield return null;
        }
    // Reached either by goto from the move loop or by break from the outer loop. Both routes run
    // the same cleanup.
    endPhase:

        skipShoot = true;

        // Two frames give the throw coroutines time to see skipShoot and discard their objects
        // before the lists are walked.
        yield return null;

        yield return null;

        // kill all the bombs and pancakes
        foreach (Bomb b in bombs)
        {
            if (b != null && !b.IsDestroying)
            {
                b.BossDeactivate();
                b.Sprite.GameObject.SetActiveRecursively(false);
                b.DestroyVisuals(Services.World.ActiveRoom);
                Destroy(b.gameObject);
            }
        }
        foreach (Pancake p in pancakes)
        {
            if (p != null)
            {
                // Pancakes are killed with 99 damage, while bombs are destroyed directly.
                p.Character.TakeDamage(99, Vector2.zero, DamageType.Stick);
            }
        }

        bombs.Clear();
        pancakes.Clear();
        phaseEnd = false;
        // Both flags must be reset, or the next phase would end on its first frame and its shots
        // would be cancelled.
        skipShoot = false;
    }

    /// <summary>
    /// A fire basin and four old men are thrown at fixed tiles. Then the boss wanders and throws
    /// titans up to PortalMaxTitans, at most one per arrival with a 6 s cooldown. The phase ends
    /// when none of the listed old men is alive. OnBodyCollision has no Portal case, so bombs do
    /// not hurt the boss here.
    /// </summary>
    private IEnumerator PortalPhase()
    {
        if (Services.Player.TeleportWand.IsUnlocked == false)
        {
            this.Character.Health =
                Core.Constants.MechaItan.PhaseHealths[(int)(phase = phase + 1)];
            yield break;
        }

        // Dramatic Pause
        yield return null;

        // This phase's health is loaded after a one-frame pause, which overrides the value set by
        // the death handler that advanced the phase.
        this.Character.Health =
            Core.Constants.MechaItan.PhaseHealths[(int)phase];

        // Set up Firebasin, Oldmen
        Services.CoroutineManager.StartCoroutine(ShootFirebasin(new Core.Point(76, 46)));
        // The old men stand three columns left and right of the basin at (76, 46), on rows 46 and
        // 42.
        Services.CoroutineManager.StartCoroutine(ShootOldman(new Core.Point(73, 46)));
        Services.CoroutineManager.StartCoroutine(ShootOldman(new Core.Point(79, 46)));
        Services.CoroutineManager.StartCoroutine(ShootOldman(new Core.Point(73, 42)));
        Services.CoroutineManager.StartCoroutine(ShootOldman(new Core.Point(79, 42)));

        // The end test below treats an empty oldmen list as all dead. Old men are added only after
        // their 12-frame wind-up, so they must be listed before that test first runs.
        yield return Core.Utility.Coroutines.WaitForTime(0.5f);

        sprite.Play("Idle");
        float cooldown = 0f;

        // boss moves around and summons titans intermittently
        // the phase ends when all oldmen are dead
        for (; ; )
        {
            Core.Point targetTile;
            // The same wander rule as FirePhase: X 71..81 and Y 44..48, at the feet position.
            targetTile.X = 71 + UnityEngine.Random.Range(0, 11);
            targetTile.Y = 44 + UnityEngine.Random.Range(0, 5);
            Vector2 position = Core.Utility.Position.ToWorldFeetPosition(targetTile);
            position.y = -position.y;
            for (; ; )
            {
                Vector2 delta = position - (Vector2)base.transform.position;
                Vector2 direction = delta.normalized;
                Vector2 step = direction * Core.Constants.MechaItan.MoveSpeed * FrameStep;
                if (delta.sqrMagnitude <= step.sqrMagnitude)
                {
                    base.transform.position = position;
                    break;
                }
                else
                {
                    base.transform.position += (Vector3)step;
                }

                // This phase ends only when every thrown old man is dead, not when damage is
                // dealt. The phase and its health are advanced here directly, because OnDeath is
                // not involved.
                bool hasOldmenActive = false;
                foreach(OldMan om in oldmen)
                {
                    // om is not null-checked. A destroyed old man left in the list would throw
                    // here, and nothing prunes oldmen in this phase.
                    if (om.IsAlive == true)
                    {
                        hasOldmenActive = true;
                        break;
                    }
                }
                if (hasOldmenActive == false)
                {
                    this.Character.Health =
                        Core.Constants.MechaItan.PhaseHealths[(int)(phase = phase + 1)];
                    phaseEnd = true;
                }

                cooldown -= FrameStep;

                if (phaseEnd)
                {
                    goto endPhase;
                }

                yield return null;
            }

            // Here the cooldown is checked only on arrival, as in FirePhase.
            if (cooldown < 0f)
            {
                cooldown = 6f;

                titans.RemoveAll(delegate(Titan item) { return item == null; });
                
                if (titans.Count < Core.Constants.MechaItan.PortalMaxTitans)
                {
                    Services.CoroutineManager.StartCoroutine(ShootTitan());
                }
            }
            yield return null;
        }
    // The taunt depends on the ice wand: with it an ordinary taunt shows, without it the last
    // line.
    endPhase:

        if (Services.Player.IceWand.IsUnlocked == true)
        {
            Services.CoroutineManager.StartCoroutine(ShowSpeechbubble());
        }
        else
        {
            Services.CoroutineManager.StartCoroutine(ShowSpeechbubble(true));
        }

        skipShoot = true;

        yield return null;

        yield return null;


        // kill all titans
        foreach (Titan t in titans)
        {
            if (t != null)
            {
                // Titans and basins get their exit calls but are not destroyed here. The lists are
                // cleared afterwards, so this class no longer tracks them.
                t.PreExitBegin();
            }
        }

        // kill all firebasins
        foreach(FireBasin fb in fireBasins)
        {
            fb.PreExitBegin();
            fb.DestroyVisuals(Services.World.ActiveRoom);
        }

        oldmen.Clear();
        titans.Clear();
        fireBasins.Clear();
        phaseEnd = false;
        skipShoot = false;
    }

    /// <summary>
    /// The boss floats to (76, 41) at IntroMoveSpeed, then patrols row 41. Every 6 s of moving it
    /// throws up to two fishbuns and two lit bombs near the center. Bombs on its hurtbox cost it
    /// health, and OnDeath ends the phase.
    /// </summary>
    private IEnumerator IcePhase()
    {
        if (Services.Player.IceWand.IsUnlocked == false)
        {
            // Unlike the other skips, this one does not load the next phase's health. The next
            // phase sets it itself after its pause, or, if it is skipped too, it loads the phase
            // after that.
            ++phase;
            yield break;
        }

        // Dramatic Pause
        yield return null;

        this.Character.Health =
            Core.Constants.MechaItan.PhaseHealths[(int)phase];

        sprite.Play("Idle");

        Core.Point targetTile;
        targetTile.X = 76;
        targetTile.Y = 41;
        // intro float up
        Vector2 position = Core.Utility.Position.ToWorldFeetPosition(targetTile);
        position.y = -position.y;
        // No cooldown or phaseEnd check runs during this float-up, so the phase cannot end before
        // it is over.
        for (; ; )
        {
            Vector2 delta = position - (Vector2)base.transform.position;
            Vector2 direction = delta.normalized;
            Vector2 step = direction * Core.Constants.MechaItan.IntroMoveSpeed * FrameStep;
            if (delta.sqrMagnitude <= step.sqrMagnitude)
            {
                base.transform.position = position;
                break;
            }
            base.transform.position += (Vector3)step;
            yield return null;
        }

        float cooldown = 0f;
        // Starts false, so the first leg goes to X 72, then to 80, then back to 72, and so on.
        bool right = false;
        for (; ; )
        {
            // The boss patrols along row 41, alternating between X 72 and X 80.
            targetTile.X = 72 + (right ? 8 : 0);
            right = !right;
            targetTile.Y = 41;
            position = Core.Utility.Position.ToWorldFeetPosition(targetTile);
            position.y = -position.y;

            for (; ; )
            {
                Vector2 delta = position - (Vector2)base.transform.position;
                Vector2 direction = delta.normalized;
                Vector2 step = direction * Core.Constants.MechaItan.MoveSpeed * FrameStep;
                if (delta.sqrMagnitude <= step.sqrMagnitude)
                {
                    base.transform.position = position;
                    break;
                }
                else
                {
                    base.transform.position += (Vector3)step;
                }

                // In the ice-style phases the cooldown is checked every frame while moving, not
                // only on arrival.
                if (cooldown < 0f)
                {
                    cooldown = 6f;

                    fishbuns.RemoveAll(delegate(Fishbun item) { return item == null; });

                    bombs.RemoveAll(delegate(Bomb item) { return item == null; });

                    tempIgnoreTiles.Clear();

                    // In each of the two passes the two counts are read again. New fishbuns and
                    // bombs join their lists only after the wind-up, so both passes see the same
                    // counts.
                    for (int i = 0; i < 2; i++)
                    {
                        if (fishbuns.Count < Core.Constants.MechaItan.IceMaxFishbuns)
                        {
                            Services.CoroutineManager.StartCoroutine(ShootFishbun());
                        }

                        if (bombs.Count < Core.Constants.MechaItan.IceMaxBombs)
                        {
                            // The arguments light the bomb on landing and draw it from X 72..80
                            // and Y 44..48.
                            Services.CoroutineManager.StartCoroutine(ShootBomb(true, keepInCenter: true));
                        }
                    }

                }

                cooldown -= FrameStep;

                if (phaseEnd)
                {
                    goto endPhase;
                }

                yield return null;
            }

            yield return null;
        }
    endPhase:

        skipShoot = true;

        yield return null;

        yield return null;

        // kill all fishbuns
        foreach (Fishbun f in fishbuns)
        {
            if (f != null)
            {
                f.Character.TakeDamage(99, Vector2.zero, DamageType.Bump);
            }
        }

        // kill all bombs
        foreach (Bomb b in bombs)
        {
            if (b != null && !b.IsDestroying)
            {
                b.BossDeactivate();
                b.Sprite.GameObject.SetActiveRecursively(false);
                b.DestroyVisuals(Services.World.ActiveRoom);
                Destroy(b.gameObject);
            }
        }
        fishbuns.Clear();

        bombs.Clear();
        phaseEnd = false;
        skipShoot = false;
    }

    /// <summary>
    /// Needs both the fire sword and the teleport wand. The boss wanders as in FirePhase, and on
    /// each arrival with its cooldown used up it throws a petal slug under its cap, plus one or two
    /// bombs onto row 41 near the center.
    /// </summary>
    private IEnumerator FireAndPortalPhase()
    {
        if ((Services.Player.FireSword.IsUnlocked == false) || (Services.Player.TeleportWand.IsUnlocked == false))
        {
            this.Character.Health =
                Core.Constants.MechaItan.PhaseHealths[(int)(phase = phase + 1)];
            yield break;
        }

        // Dramatic Pause
        yield return null;

        this.Character.Health =
            Core.Constants.MechaItan.PhaseHealths[(int)phase];

        // boss moves around and shoots bombs and summons petal slugs intermittently
        sprite.Play("Idle");
        float cooldown = 0f;
        for (; ; )
        {
            Core.Point targetTile;
            targetTile.X = 71 + UnityEngine.Random.Range(0, 11);
            targetTile.Y = 44 + UnityEngine.Random.Range(0, 5);
            Vector2 position = Core.Utility.Position.ToWorldFeetPosition(targetTile);
            position.y = -position.y;
            for (; ; )
            {
                Vector2 delta = position - (Vector2)base.transform.position;
                Vector2 direction = delta.normalized;
                Vector2 step = direction * Core.Constants.MechaItan.MoveSpeed * FrameStep;
                if (delta.sqrMagnitude <= step.sqrMagnitude)
                {
                    base.transform.position = position;
                    break;
                }
                else
                {
                    base.transform.position += (Vector3)step;
                }

                cooldown -= FrameStep;

                if (phaseEnd)
                {
                    goto endPhase;
                }

                yield return null;
            }

            if (cooldown < 0f)
            {
                cooldown = 6f;

                tempIgnoreTiles.Clear();

                petalSlugs.RemoveAll(delegate(PetalSlug item) { return item == null; });

                bombs.RemoveAll(delegate(Bomb item) { return item == null; });

                if (petalSlugs.Count < Core.Constants.MechaItan.FirePortalMaxPetalslugs)
                {
                    Services.CoroutineManager.StartCoroutine(ShootPetalslug());
                }

                // With two or more free slots under FirePortalMaxBombs, two bombs go out. With
                // exactly one free slot, one goes out. With none, no bomb is thrown.
                if (Core.Constants.MechaItan.FirePortalMaxBombs - bombs.Count >= 2)
                {
                    Services.CoroutineManager.StartCoroutine(ShootBomb(toprow: true, keepInCenter: true));
                    Services.CoroutineManager.StartCoroutine(ShootBomb(toprow: true, keepInCenter: true));
                }
                else if (Core.Constants.MechaItan.FirePortalMaxBombs - bombs.Count >= 1)
                {
                    Services.CoroutineManager.StartCoroutine(ShootBomb(toprow: true, keepInCenter: true));
                }
            }
            if (phaseEnd)
            {
                break;
            }

            yield return null;
        }
    endPhase:

        skipShoot = true;

        yield return null;

        yield return null;

        // kill all bombs, petalslugs
        foreach (Bomb b in bombs)
        {
            if (b != null && !b.IsDestroying)
            {
                b.BossDeactivate();
                b.Sprite.GameObject.SetActiveRecursively(false);
                b.DestroyVisuals(Services.World.ActiveRoom);

                Destroy(b.gameObject);
            }
        }
        foreach (PetalSlug ps in petalSlugs)
        {
            if (ps != null)
            {
                ps.PreExitBegin();
            }
        }

        bombs.Clear();
        petalSlugs.Clear();
        phaseEnd = false;
        skipShoot = false;
    }

    /// <summary>
    /// Needs the fire sword and the ice wand. The boss floats to (76, 41), removes any bubble, then
    /// patrols row 41. On each used-up cooldown it switches between a bomb ringed by push blocks
    /// and a pair of pancakes.
    /// </summary>
    private IEnumerator FireAndIcePhase()
    {
        if ((Services.Player.FireSword.IsUnlocked == false) || (Services.Player.IceWand.IsUnlocked == false))
        {
            this.Character.Health =
                Core.Constants.MechaItan.PhaseHealths[(int)(phase = phase + 1)];
            yield break;
        }

        // Dramatic Pause
        yield return null;

        this.Character.Health =
            Core.Constants.MechaItan.PhaseHealths[(int)phase];

        sprite.Play("Idle");

        Core.Point targetTile;
        targetTile.X = 76;
        targetTile.Y = 41;
        // intro float up
        Vector2 position = Core.Utility.Position.ToWorldFeetPosition(targetTile);
        position.y = -position.y;
        for (; ; )
        {
            Vector2 delta = position - (Vector2)base.transform.position;
            Vector2 direction = delta.normalized;
            Vector2 step = direction * Core.Constants.MechaItan.IntroMoveSpeed * FrameStep;
            if (delta.sqrMagnitude <= step.sqrMagnitude)
            {
                base.transform.position = position;
                break;
            }
            base.transform.position += (Vector3)step;
            yield return null;
        }
        // Removes any bubble still showing from the taunt at the end of the previous phase, once
        // the float-up is done.
        RemoveBubble();

        float cooldown = 0f;
        bool right = false;
        int state = 0; // 0 - pushblocks, 1 - pancakes
        for (; ; )
        {
            targetTile.X = 72 + (right ? 8 : 0);
            right = !right;
            targetTile.Y = 41;
            position = Core.Utility.Position.ToWorldFeetPosition(targetTile);
            position.y = -position.y;

            for (; ; )
            {
                Vector2 delta = position - (Vector2)base.transform.position;
                Vector2 direction = delta.normalized;
                Vector2 step = direction * Core.Constants.MechaItan.MoveSpeed * FrameStep;
                if (delta.sqrMagnitude <= step.sqrMagnitude)
                {
                    base.transform.position = position;
                    break;
                }
                else
                {
                    base.transform.position += (Vector3)step;
                }

                if (cooldown < 0f)
                {
                    cooldown = 6f;

                    // state++ makes the moves alternate. 0 throws a bomb at a random tile boxed in
                    // by 8 push blocks around it, and 1 throws pancakes; state goes back to 0
                    // after reaching 2.
                    switch(state++)
                    {
                        case 0:
                            {
                                Core.Point landingTile;
                                landingTile.X = 71 + UnityEngine.Random.Range(0, 11);
                                // X 71..81 and Y 45..48 keep every neighbour inside X 70..82 and Y
                                // 44..49, the box the random throws use.
                                landingTile.Y = 45 + UnityEngine.Random.Range(0, 4);

                                tempIgnoreTiles.Clear();

                                bombs.RemoveAll(delegate (Bomb item) { return item == null; });
                                pushBlocks.RemoveAll(delegate (PushBlock item) { return item == null; });

                                // The ring is thrown only together with the bomb. When the bomb
                                // cap is reached, nothing goes out this turn, but state still
                                // moves on.
                                if (bombs.Count < Core.Constants.MechaItan.FireIceMaxBombs)
                                {
                                    // Each of the nine throws runs its own landing test, and any
                                    // that fail are destroyed, so the ring can end up with gaps.
                                    Services.CoroutineManager.StartCoroutine(ShootBomb(keepInCenter: false, tile: landingTile));
                                    // The push block offsets cover the 8 neighbours of
                                    // landingTile, so the ring is centered on the bomb.
                                    Services.CoroutineManager.StartCoroutine(ShootPushblock(landingTile + new Core.Point(-1, -1)));
                                    Services.CoroutineManager.StartCoroutine(ShootPushblock(landingTile + new Core.Point(0, -1)));
                                    Services.CoroutineManager.StartCoroutine(ShootPushblock(landingTile + new Core.Point(1, -1)));
                                    Services.CoroutineManager.StartCoroutine(ShootPushblock(landingTile + new Core.Point(-1, 0)));
                                    Services.CoroutineManager.StartCoroutine(ShootPushblock(landingTile + new Core.Point(1, 0)));
                                    Services.CoroutineManager.StartCoroutine(ShootPushblock(landingTile + new Core.Point(-1, 1)));
                                    Services.CoroutineManager.StartCoroutine(ShootPushblock(landingTile + new Core.Point(0, 1)));
                                    Services.CoroutineManager.StartCoroutine(ShootPushblock(landingTile + new Core.Point(1, 1)));
                                }
                            }
                            break;
                        // Trace: state 0 runs case 0 and becomes 1; state 1 falls to default and
                        // becomes 2, which the check below puts back to 0.
                        default:
                            {
                                tempIgnoreTiles.Clear();

                                pancakes.RemoveAll(delegate (Pancake item) { return item == null; });

                                for (int i = 0; i < 2; i++)
                                {
                                    if (pancakes.Count < Core.Constants.MechaItan.FireIceMaxPancakes)
                                    {
                                        Services.CoroutineManager.StartCoroutine(ShootPancake());
                                    }
                                }
                                // Boom, Push, Boom, Push
                                if (state == 2)
                                    state = 0;
                            }
                            break;
                    }
                }

                cooldown -= FrameStep;

                if (phaseEnd)
                {
                    goto endPhase;
                }

                yield return null;
            }

            yield return null;
        }
    endPhase:

        skipShoot = true;

        yield return null;

        yield return null;

        // kill all pancakes, bombs, and pushblocks
        foreach (Pancake p in pancakes)
        {
            if (p != null)
            {
                p.Character.TakeDamage(99, Vector2.zero, DamageType.Bump);
            }
        }
        foreach (Bomb b in bombs)
        {
            if (b != null && !b.IsDestroying)
            {
                b.BossDeactivate();
                b.Sprite.GameObject.SetActiveRecursively(false);
                b.DestroyVisuals(Services.World.ActiveRoom);
                Destroy(b.gameObject);
            }
        }
        foreach (PushBlock pb in pushBlocks)
        {
            if (pb != null)
            {
                pb.ExitTransitionBegin();
                Destroy(pb.gameObject);
            }
        }
        // The end clears fishbuns, while pancakes and pushBlocks keep their entries, as written.
        fishbuns.Clear();
        bombs.Clear();
        phaseEnd = false;
        skipShoot = false;
    }

    /// <summary>
    /// Needs the teleport and ice wands. A fire basin and four old men are thrown, then petal slugs
    /// every 10 s of moving. The phase ends in the frame when no listed old man is alive.
    /// </summary>
    private IEnumerator PortalAndIcePhase()
    {
        if ((Services.Player.TeleportWand.IsUnlocked == false) || (Services.Player.IceWand.IsUnlocked == false))
        {
            this.Character.Health =
                Core.Constants.MechaItan.PhaseHealths[(int)(phase = phase + 1)];
            yield break;
        }

        // Dramatic Pause
        yield return null;

        this.Character.Health =
            Core.Constants.MechaItan.PhaseHealths[(int)phase];


        // Set up Firebasin, Oldmen
        Services.CoroutineManager.StartCoroutine(ShootFirebasin(new Core.Point(76, 46)));
        // The old men go to X 70 and X 82 on rows 49 and 41, the edges of the throw box.
        Services.CoroutineManager.StartCoroutine(ShootOldman(new Core.Point(70, 49)));
        Services.CoroutineManager.StartCoroutine(ShootOldman(new Core.Point(82, 49)));
        Services.CoroutineManager.StartCoroutine(ShootOldman(new Core.Point(70, 41)));
        Services.CoroutineManager.StartCoroutine(ShootOldman(new Core.Point(82, 41)));

        yield return Core.Utility.Coroutines.WaitForTime(0.5f);

        sprite.Play("Idle");
        float cooldown = 0f;

        // boss moves around and summons petal slugs intermittently
        // the phase ends when all oldmen are dead
        for (; ; )
        {
            Core.Point targetTile;
            targetTile.X = 71 + UnityEngine.Random.Range(0, 11);
            targetTile.Y = 44 + UnityEngine.Random.Range(0, 5);
            Vector2 position = Core.Utility.Position.ToWorldFeetPosition(targetTile);
            position.y = -position.y;
            for (; ; )
            {
                Vector2 delta = position - (Vector2)base.transform.position;
                Vector2 direction = delta.normalized;
                Vector2 step = direction * Core.Constants.MechaItan.MoveSpeed * FrameStep;
                if (delta.sqrMagnitude <= step.sqrMagnitude)
                {
                    base.transform.position = position;
                    break;
                }
                else
                {
                    base.transform.position += (Vector3)step;
                }
               
                bool hasOldmenActive = false;
                foreach (OldMan om in oldmen)
                {
                    if (om.IsAlive == true)
                    {
                        hasOldmenActive = true;
                        break;
                    }
                }
                // Here the jump to endPhase skips the cooldown step and the yield, so the phase
                // ends in the same frame the last old man dies.
                if (hasOldmenActive == false)
                {
                    this.Character.Health =
                        Core.Constants.MechaItan.PhaseHealths[(int)(phase = phase + 1)];
                    phaseEnd = true;
                    goto endPhase;
                }
                // Unlike PortalPhase, this cooldown is checked on every moving frame and is reset
                // to 10 s.
                if (cooldown < 0f)
                {
                    cooldown = 10f;

                    tempIgnoreTiles.Clear();

                    petalSlugs.RemoveAll(delegate (PetalSlug item) { return item == null; });

                    // Up to two petal slugs are thrown per 10 s cooldown, and the count never goes
                    // past PortalIceMaxPetalslugs.
                    if (petalSlugs.Count < Core.Constants.MechaItan.PortalIceMaxPetalslugs-1)
                    {
                        Services.CoroutineManager.StartCoroutine(ShootPetalslug());
                        Services.CoroutineManager.StartCoroutine(ShootPetalslug());
                    }
                    else if (petalSlugs.Count < Core.Constants.MechaItan.PortalIceMaxPetalslugs)
                    {
                        Services.CoroutineManager.StartCoroutine(ShootPetalslug());
                    }
                }

                cooldown -= FrameStep;

                yield return null;
            }

            yield return null;
        }
    // This phase runs only with both wands, so the first test depends on the fire sword alone:
    // with it the last line shows, without it no taunt shows.
    endPhase:

        if ((Services.Player.FireSword.IsUnlocked == true) &&
            (Services.Player.IceWand.IsUnlocked == true) &&
                (Services.Player.TeleportWand.IsUnlocked == true))
        {
            Services.CoroutineManager.StartCoroutine(ShowSpeechbubble(true));
        }
        else if (Services.Player.FireSword.IsUnlocked)
        {
            Services.CoroutineManager.StartCoroutine(ShowSpeechbubble());
        }

        skipShoot = true;

        yield return null;

        yield return null;


        // kill all petalslugs, firebasins
        foreach (PetalSlug ps in petalSlugs)
        {
            if (ps != null)
            {
                ps.PreExitBegin();
            }
        }

        foreach (FireBasin fb in fireBasins)
        {
            fb.PreExitBegin();
            fb.ExitTransitionEnd();
            fb.DestroyVisuals(Services.World.ActiveRoom);
        }
        oldmen.Clear();
        petalSlugs.Clear();
        fireBasins.Clear();
        phaseEnd = false;
        skipShoot = false;
    }

    /// <summary>
    /// Needs all three tools. Nine blocks are dropped on fixed tiles, which become permanent ignore
    /// tiles. The boss then wanders, and on each used-up cooldown it sends either a five-enemy
    /// wave, followed by 8 s, or a magma ball, followed by 4 s. After five waves, once every listed
    /// enemy is gone, it clears the magma balls and calls End.
    /// </summary>
    private IEnumerator FirePortalIcePhase()
    {
        if ((Services.Player.TeleportWand.IsUnlocked == false) ||
            (Services.Player.IceWand.IsUnlocked == false) ||
                (Services.Player.FireSword.IsUnlocked == false))
        {
            // Without all three tools the final phase does not run, and the fight ends through
            // End().
            End();
            yield break;
        }

        // These fixed block tiles become ignoreTiles, so random throws avoid them for the rest of
        // the fight.
        ignoreTiles = new List<Core.Point>() {
            new Core.Point(74, 49),
            new Core.Point(75, 48),
            new Core.Point(75, 44),
            new Core.Point(72, 46),
            new Core.Point(78, 45),
            new Core.Point(80, 46),
            new Core.Point(76, 47),
            new Core.Point(71, 48),
            new Core.Point(78, 49)
        };

        // All nine block throws are started at once and run side by side.
        foreach (Core.Point p in ignoreTiles)
        {
            Services.CoroutineManager.StartCoroutine(ShootBlock(p));
        }

        // Dramatic Pause (Need ignore Tiles)
        yield return Core.Utility.Coroutines.WaitForTime(0.5f);

        sprite.Play("Idle");
        float cooldown = 0f;
        // Counts the waves sent. The wave test caps it at 5, and the win needs exactly 5.
        int numWaves = 0;
        for (; ; )
        {
            Core.Point targetTile;
            targetTile.X = 71 + UnityEngine.Random.Range(0, 11);
            targetTile.Y = 44 + UnityEngine.Random.Range(0, 5);
            Vector2 position = Core.Utility.Position.ToWorldFeetPosition(targetTile);
            position.y = -position.y;
            for (; ; )
            {
                Vector2 delta = position - (Vector2)base.transform.position;
                Vector2 direction = delta.normalized;
                Vector2 step = direction * Core.Constants.MechaItan.MoveSpeed * FrameStep;
                if (delta.sqrMagnitude <= step.sqrMagnitude)
                {
                    base.transform.position = position;
                    break;
                }
                else
                {
                    base.transform.position += (Vector3)step;
                }

                if (cooldown < 0f)
                {
                    // A full enemy wave goes out only while 5 or fewer enemies are alive, and at
                    // most 5 waves are sent. Otherwise a magma ball is thrown every 4 s.
                    if (activeEnemies <= 5 && numWaves<5)
                    {
                        // For example, with 3 enemies listed and 2 waves sent, a wave goes out,
                        // numWaves becomes 3 and the next check comes 8 s later. With 6 listed, a
                        // magma ball goes out instead and the wait is 4 s.
                        cooldown = 8f;
                        tempIgnoreTiles.Clear();
                        Services.CoroutineManager.StartCoroutine(ShootFishbun());
                        Services.CoroutineManager.StartCoroutine(ShootTitan());
                        Services.CoroutineManager.StartCoroutine(ShootPetalslug());
                        Services.CoroutineManager.StartCoroutine(ShootPancake());
                        Services.CoroutineManager.StartCoroutine(ShootOldman());
                        ++numWaves;
                    }
                    else
                    {
                        cooldown = 4f;
                        Services.CoroutineManager.StartCoroutine(ShootMagmaball());
                    }
                }

                cooldown -= FrameStep;

                yield return null;
            }

            // Pruning happens only on arrival, so on the moving frames before it, activeEnemies
            // can still count enemies that are already destroyed.
            fishbuns.RemoveAll(delegate(Fishbun item) { return item == null; });
            titans.RemoveAll(delegate (Titan item) { return item == null; });
            petalSlugs.RemoveAll(delegate (PetalSlug item) { return item == null; });
            pancakes.RemoveAll(delegate (Pancake item) { return item == null; });
            oldmen.RemoveAll(delegate (OldMan item) { return item == null; });
            magmaBalls.RemoveAll(delegate (MagmaBall item) { return item == null; });

            // The fight is won only after all 5 waves have been sent and every spawned enemy is
            // gone. The lists are pruned just before this check.
            if (numWaves == 5 && activeEnemies == 0)
            {
                phaseEnd = true;
                break;
            }

            yield return null;
        }

        // kill all magmaballs

        foreach (MagmaBall mb in magmaBalls)
        {
            if (mb != null)
            {
                mb.ExitTransitionBegin();
            }
        }

        magmaBalls.Clear();

        // Raised after the magma balls are handled, with two frames for throws in flight to see it
        // before both flags are cleared.
        skipShoot = true;

        yield return null;

        yield return null;

        phaseEnd = false;
        skipShoot = false;

        // Destroy This
        End();
    }
    #endregion
    /// <summary>
    /// The behavior coroutine is stopped first, then actuallyDead is set so that OnDeath runs the
    /// real death instead of advancing the phase.
    /// </summary>
    private void End()
    {
        // Behavior is stopped before the damage, so no phase loop keeps running while the real
        // death is handled.
        Coroutines.Extensions.Stop(behaviorCoroutine);
        behaviorCoroutine = null;
        
        actuallyDead = true;
        // 99 damage is meant to empty whatever phase health is left.
        this.Character.TakeDamage(99, Vector2.zero, DamageType.Bump);
    }
    #endregion
    public override void Tick()
    {
        base.Tick();
    }
    /// <summary>
    /// The last Idle frame seen. It starts at -1, so the first frame 0 seen counts as a wrap and
    /// plays a step.
    /// </summary>
    private int prevFrame = -1;
    private void LateUpdate()
    {
        // Footsteps start once Spawn has finished the intro.
        if (!isSpawned) return;
        // Animation index 0 is treated as Idle. A step sound plays each time the Idle animation
        // wraps around to frame 0.
        if (this.sprite != null &&
            sprite.PackedSprite.CurAnimIndex == 0) // If Idle
        {
            // The sound plays only on the change into frame 0. A previous frame of 5 followed by 0
            // plays it, but staying on 0 over several updates does not.
            if (prevFrame != 0 &&
                sprite.GetAnimation("Idle").CurrentFrame == 0)
            {// Footstep
                Services.AudioManager.PlayOneShot(_movingSounds, (Vector2)transform.position, AudioManager.AudioLayer.World);
            }
            prevFrame = sprite.GetAnimation("Idle").CurrentFrame;
        }
    }

    /// <summary>
    /// Four of the seven phases take bomb damage. Portal, PortalIce and FirePortalIce take none,
    /// and when phase is null no case matches.
    /// </summary>
    protected override void OnBodyCollision(RectCollider self, RectCollider other)
    {
        // Bombs hurt the boss only in the phases that throw bombs; the portal phases end through
        // the old men instead. Each hit deals 1 damage.
        switch(phase)
        {
            case Phases.Fire:
            {
                if ((self == _hurtBox) && other.transform.parent.GetComponent<Bomb>() != null)
                {
                    this.Character.TakeDamage(1, Vector2.zero, DamageType.Explosion);
                }
                break;
            }
            case Phases.Ice:
            {
                if ((self == _hurtBox) && other.transform.parent.GetComponent<Bomb>() != null)
                {
                    this.Character.TakeDamage(1, Vector2.zero, DamageType.Explosion);
                }
                break;
            }
            case Phases.FirePortal:
            {
                if ((self == _hurtBox) && other.transform.parent.GetComponent<Bomb>() != null)
                {
                    this.Character.TakeDamage(1, Vector2.zero, DamageType.Explosion);
                }
                break;
            }
            case Phases.FireIce:
            {
                if ((self == _hurtBox) && other.transform.parent.GetComponent<Bomb>() != null)
                {
                    this.Character.TakeDamage(1, Vector2.zero, DamageType.Explosion);
                }
                break;
            }
        }
    }

    private void AttackCollision(RectCollider self, RectCollider other)
    {
        if ((self == _damageBox) && ((other.CollisionTags & CollisionTags.Player) != 0))
        {
            // The knockback points from the boss's damage box toward the player, scaled by
            // KnockBackForce.
            Vector2 force = (other.Center - self.Center).normalized * Core.Constants.MechaItan.KnockBackForce;
            // Example: if the player's center is 2 units to the right of the damage box center,
            // the force is (KnockBackForce, 0).
            Services.Player.Character.TakeDamage(Core.Constants.MechaItan.Damage, force, DamageType.Bump);
        }
    }

    private IEnumerator Bobbing()
    {
        float counter = 0f;
        // startY is read once, so the bob always moves around the sprite's height at the moment
        // bobbing began.
        float startY = this.sprite.Transform.localPosition.y;

        for (; ; )
        {
            // This is a sine bob of amplitude 0.1 at 2 rad/s. The full cycle takes about 3.14 s,
            // and counter wraps at 2π to keep its float precision.
            counter += 2f * FrameStep;
            if (counter > Mathf.PI * 2)
            {
                counter -= Mathf.PI * 2;
            }
            Vector3 localPosition = sprite.Transform.localPosition;
            float sin = (Mathf.Sin(counter) * 0.1f);
            localPosition.y = startY + sin;
            // Only y is written, so x and z stay as they are.
            sprite.Transform.localPosition = localPosition;

            yield return null;
        }
    }

    /// <summary>
    /// Sets the sprite's local x by direction, 0.6 for Up and 0.5 for the other three, and keeps
    /// its y. Assigning a Vector2 to localPosition sets z to 0.
    /// </summary>
    private void OffsetChildren(Core.Direction direction)
    {
        switch (direction)
        {
            case Core.Direction.Up:
                {
                    this.sprite.Transform.localPosition = new Vector2(0.6f, sprite.Transform.localPosition.y);
                    break;
                }
            case Core.Direction.Left:
                {
                    this.sprite.Transform.localPosition = new Vector2(0.5f, sprite.Transform.localPosition.y);
                    break;
                }
            case Core.Direction.Down:
                {
                    this.sprite.Transform.localPosition = new Vector2(0.5f, sprite.Transform.localPosition.y);
                    break;
                }
            case Core.Direction.Right:
                {
                    this.sprite.Transform.localPosition = new Vector2(0.5f, sprite.Transform.localPosition.y);
                    break;
                }
            default: break;
        }
    }

    /// <summary>
    /// Outside the final End(), reaching zero health only advances the phase. phaseEnd makes the
    /// running phase tidy up, and Behavior then starts the next phase. The phaseEnd check stops a
    /// second death in the same phase from skipping two phases at once.
    /// </summary>
    protected override void OnDeath()
    {
        // This happens when player kills Mechaitan

        if (actuallyDead == true)
        {
            base.OnDeath();
            // This flag makes CreateVisuals, Initialize and EnterTransitionEnd skip the fight from
            // now on.
            Services.ProfileManager.ActiveProfile.DefeatedCastleBoss = new Profile.Progress(true);
            this.Character.ShadowSprite.Visible = true;
        }
        else if (phaseEnd == false)
        {
            // The taunt depends on the phase being left. FirePortal and FireIce show one only if
            // the tool the next pair phase needs is unlocked. Ice may show the last line. Every
            // other phase shows an ordinary taunt.
            switch (phase.Value)
            {
                case Phases.FirePortal:
                    {
                        if (Services.Player.IceWand.IsUnlocked == true)
                        {
                            Services.CoroutineManager.StartCoroutine(ShowSpeechbubble());
                        }
                        break;
                    }
                case Phases.FireIce:
                    {
                        if (Services.Player.TeleportWand.IsUnlocked == true)
                        {
                            Services.CoroutineManager.StartCoroutine(ShowSpeechbubble());
                        }
                        break;
                    }
                case Phases.Ice:
                    {
                        if ((Services.Player.TeleportWand.IsUnlocked == false) ||
                            (Services.Player.FireSword == false))
                        {
                            Services.CoroutineManager.StartCoroutine(ShowSpeechbubble(true));
                        }
                        break;
                    }
                default:
                    {
                        Services.CoroutineManager.StartCoroutine(ShowSpeechbubble());
                        break;
                    }
            }

            // The next phase's health is loaded now. Most phases that run after a pause load it
            // again themselves.
            this.Character.Health =
                Core.Constants.MechaItan.PhaseHealths[(int)(phase = phase + 1)];
            // Set last. The running phase sees it on its next moving frame and jumps to its
            // cleanup.
            phaseEnd = true;
        }
    }

    public MechaItan()
        : base()
    {

    }

    /// <summary>
    /// The death sequence after End. It clears the boss slot and ends the music, waits for the
    /// camera, plays a cutscene variant, throws the chest, fades the boss up and out over 2.5 s,
    /// calls OnDied, then waits for the money chest to be opened before dropping the stairs.
    /// </summary>
    protected override IEnumerator NormalDieEffect()
    {
        Enemy.CurrentBoss = null;
        Services.AudioManager.MusicPlayer.BossDied("FINALBOSS");

        // If the player is dying, the reward sequence is skipped completely, after the boss
        // reference has been cleared and the music stopped.
        if (Services.Player.IsDying)
        {
            Debug.Log("Player is dying. Aborting boss death");
            yield break;
        }

        // Holds the first Talk frame while the camera and the cutscene play.
        sprite.PlaySingleFrame("Talk", 0);
        // Cleared before the camera starts, so the wait below needs a fresh
        // OnDeathCameraMovementDone call.
        deathAnimationRunning = false;

        Services.Player.BossDied = true;
        Services.WorldCamera.BossDeathCutscene(this);

        // deathAnimationRunning is set by OnDeathCameraMovementDone when the camera cutscene
        // reaches the boss.
        while (!deathAnimationRunning)
        {
            yield return null;
        }

        // Variant c needs all three tools and a completed-master profile, b needs all three tools
        // without it, and a covers any smaller tool set.
        if ((Services.Player.FireSword.IsUnlocked == true) && 
            (Services.Player.IceWand.IsUnlocked == true) &&
                (Services.Player.TeleportWand.IsUnlocked == true))
        {
            if (Profile.ActiveProfile.CompletedMaster.Value)
            {
                Services.CutsceneManager.Trigger(21, (Vector3)CameraPosition, "c");
            }
            else
            {
                Services.CutsceneManager.Trigger(21, (Vector3)CameraPosition, "b");
            }
        }
        else
        {
            Services.CutsceneManager.Trigger(21, (Vector3)CameraPosition, "a");
        }

        yield return null;
        // skipShoot is still true from OnDespawn or Stop, so it is cleared here or the chest throw
        // would be cut short.
        skipShoot = false;

        yield return ShootChest();

        // Clearing the static phase makes the next fight start again at Fire.
        phase = null;
        // The shadow is hidden before the fade, as the sprite rises away from it.
        this.Character.ShadowSprite.Visible = false;

        float counter = 0f;
        float time = 2.5f;

        Vector3 sprStartPos = sprite.GameObject.transform.localPosition;
        Vector3 sprEndPos = sprStartPos + new Vector3(0, 5, -5);
        // Over 2.5 s of fixedDeltaTime steps the sprite rises 5 up and 5 toward -z while its alpha
        // falls to 0. At t = 0.4, for example, alpha is 0.6 and the sprite is 2 units up.
        while (counter < time)
        {
            counter += Time.fixedDeltaTime;
            float t = counter / time;
            sprite.Alpha = (1f - t);
            sprite.GameObject.transform.localPosition = Vector3.Lerp(sprStartPos, sprEndPos, t);
            yield return null;
        }
        // Set exactly after the loop, in case the last step left alpha slightly off zero.
        sprite.Alpha = 0;

        // Reset so that DeathAnimationIsRunning reports false once the fade is over.
        deathAnimationRunning = false;

        OnDied();

        // The stairs appear only after the player opens the money chest.
        while (!Services.Player.HasOpenedMoneyChestRecently)
        {
            yield return null;
        }
        // A 0.1 s pause after the chest is opened, before the stairs throw starts.
        yield return Core.Utility.Coroutines.WaitForTime(0.1f);

        yield return ShootStairs();
    }

    public override void EnterTransitionEnd()
    {
        // If the boss was already beaten, it never enters, and notSpawned then stops PreExitBegin
        // from running the base exit.
        if (Services.ProfileManager.ActiveProfile.DefeatedCastleBoss.Value == false)
        {
            notSpawned = false;
            base.EnterTransitionEnd();
        }
        else
        {
            notSpawned = true;
        }
    }

    public override void PreExitBegin()
    {
        if (!notSpawned)
        {
            base.PreExitBegin();
        }
    }

    /// <summary>
    /// Does not call the base. It undoes the IgnoreRestartRoom set in OnSpawn and cancels any boss
    /// camera cutscene.
    /// </summary>
    public override void ExitTransitionBegin()
    {
        Services.Player.IgnoreRestartRoom = false;
        Services.WorldCamera.CancelAllBossCutscenes();
    }

    /// <summary>
    /// A quarter-tile offset from the boss's Position2D. NormalDieEffect places cutscene 21 here.
    /// </summary>
    public Vector2 CameraPosition { get { return this.Position2D.Position + new Vector2(0.25f, 0.25f); } }

    public bool DeathAnimationIsRunning { get { return deathAnimationRunning; } }

    /// <summary>
    /// Cleared by Spawn and Introing at their start, and set near the end of Introing after the
    /// fade-in.
    /// </summary>
    public bool IntroCutsceneDone { get; private set; }

    public void OnDeathCameraMovementDone()
    {
        deathAnimationRunning = true;
    }

    public void OnDeathCameraArrived() { }

    public bool CanBlock { get { return true; } }

    public void Block()
    {
    }
}
