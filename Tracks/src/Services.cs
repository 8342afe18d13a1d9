/*
 * Serves as a global service locator: a persistent object whose Initialize copies
 * inspector-assigned managers and cameras into static properties, builds the world through a
 * WorldFactory and starts a coroutine that calls Profile.Tick every frame. Awake registers it with
 * Core.UpdateManager. Tick needs the factory that Initialize creates; it spawns the player, drops
 * the factory and unregisters itself, so it runs once. On quit the active profile is saved, and
 * Kill destroys the persistent objects.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Core.Utility;
using Coroutines;
using World.Settings;
using System;
using World.Interfaces;

public class Services : MonoBehaviour, Core.IUpdatable
{
    public static CutsceneManager CutsceneManager
    {
        get;
        private set;
    }

    public static Manager CoroutineManager
    {
        get;
        private set;
    }

    public static Core.Collision.CollisionManager CollisionManager
    {
        get;
        private set;
    }

    public static AudioManager AudioManager
    {
        get;
        private set;
    }

    public static ParticleSystemManager ParticleSystemManager
    {
        get;
        private set;
    }

    public static AnimationManager AnimationManager
    {
        get;
        private set;
    }

    /// <summary>
    /// Backing field for Player. The setter also hands the player to WorldCamera, so WorldCamera
    /// must be set, as Initialize does, before a player is assigned.
    /// </summary>
    private static Player player;

    public static Player Player
    {
        get
        {
            return player;
        }

        set
        {
            player = value;
            WorldCamera.Player = value;
        }
    }

    public static HUD HUD
    {
        get;
        private set;
    }

    public static World.Interfaces.IWorld World
    {
        get;
        private set;
    }

    public static TextFetcher TextFetcher
    {
        get;
        private set;
    }

    public static ProfileManager ProfileManager
    {
        get;
        private set;
    }

    public static WorldCamera WorldCamera
    {
        get;
        private set;
    }

    public static PlayerCamera PlayerCamera
    {
        get;
        private set;
    }

    public static PostProcessCamera PostProcessCamera
    {
        get;
        private set;
    }

    public static LightCamera LightCamera
    {
        get;
        private set;
    }

    public static HUDCamera HUDCamera
    {
        get;
        private set;
    }

    public static SparkleManager SparkleManager
    {
        get;
        private set;
    }

    public static CameraEffects CameraEffects
    {
        get;
        private set;
    }

    public static ItansShoppe ItansShoppePrefab
    {
        get;
        private set;
    }

    public static IAchivementManager AchivementManager
    {
        get;
        private set;
    }

    public static CardHolder CardHolder
    {
        get;
        private set;
    }

    public static GalleryHolder GalleryHolder
    {
        get;
        private set;
    }

    #region Serialize Fields
    [SerializeField]
    CoroutineManager _coroutineManager;
    [SerializeField]
    Core.Collision.CollisionManager _collisionManager;
    [SerializeField]
    AudioManager _audioManager;
    [SerializeField]
    ParticleSystemManager _particleSystemManager;
    [SerializeField]
    AnimationManager _animationManager;
    [SerializeField]
    HUD _HUD;
    [SerializeField]
    TextFetcher _textFetcher;
    [SerializeField]
    ItansShoppe _itansShoppePrefab;
    [SerializeField]
    SparkleManager _sparkleManager;
    [SerializeField]
    CutsceneManager _cutsceneManager;
    [SerializeField]
    WorldCamera _worldCamera;
    [SerializeField]
    PlayerCamera _playerCamera;
    [SerializeField]
    LightCamera _lightCamera;
    [SerializeField]
    PostProcessCamera _postProcessCamera;
    [SerializeField]
    HUDCamera _hudCamera;
    [SerializeField]
    WorldFactorySettings _settings;
    [SerializeField]
    WorldFactorySettings _demoSettings;
    [SerializeField]
    CardHolder _cardHolder;

    #endregion



    #region Unity Hooks

    public static Services Instance { get; private set; }

    void Awake()
    {
        Instance = this;
        DontDestroyOnLoad(gameObject);
        Core.UpdateManager.Add(this);
        Core.Utility.Components.ShowErrorOnMultipleInstances(this);
    }

    void OnDestroy()
    {       
        // Only World and Instance are cleared here; the other static properties keep their last
        // values.
        World = null;
        Instance = null;
    }

    void OnApplicationQuit()
    {
        // Saving is skipped while World.ItansShoppe.IsInItan is true; otherwise the active profile
        // is saved, with Application.isEditor as the second argument.
        if(World != null && World.ItansShoppe.IsInItan)
        {
            return;
        }

        ProfileManager.SaveActive(true, Application.isEditor);
    }

    void OnDisable()
    {
    }

    #endregion
    #region Extra Hooks

    /// <summary>
    /// Destroys the player, the cameras, the HUD, the animation and particle managers, the
    /// IttleWorld component, the object named Rendering and this object, then unloads unused assets
    /// and forces a collection. Every property read here must be non-null at this point.
    /// </summary>
    public void Kill()
    {
        Destroy(Player.gameObject);
        Destroy(PlayerCamera.gameObject);
        Destroy(WorldCamera.gameObject);
        Destroy(PostProcessCamera.gameObject);
        Destroy(HUD.gameObject);
        Destroy(HUDCamera.gameObject);
        Destroy(LightCamera.gameObject);
        Destroy(AnimationManager.gameObject);
        Destroy(ParticleSystemManager.gameObject);
        Destroy(ittleWorld);
        Destroy(GameObject.Find("Rendering"));
        Destroy(gameObject);

        Resources.UnloadUnusedAssets();
        System.GC.Collect();
    }

    #endregion


    #region Startup
    public int UpdateOrder
    {
        get
        {
            return StartOrder;
        }
    }

    public int StartOrder
    {
                get
        {
            return Core.Constants.StartupOrder.Services;
        }
    }

    IttleWorld ittleWorld;

    World.WorldFactory factory;

    public void Initialize()
    {
        // Initialize managers

        CutsceneManager = _cutsceneManager;

        // The coroutine manager is exposed through its Manager property, not as the component
        // itself.
        CoroutineManager = _coroutineManager.Manager;
        CollisionManager = _collisionManager;
        AudioManager = _audioManager;
        ParticleSystemManager = _particleSystemManager;
        HUD = _HUD;
        AnimationManager = _animationManager;
        WorldCamera = _worldCamera;
        PlayerCamera = _playerCamera;
        PostProcessCamera = _postProcessCamera;
        LightCamera = _lightCamera;
        HUDCamera = _hudCamera;
        // CameraEffects is built here from four of the cameras rather than serialized, and is
        // later added to the world as an object.
        CameraEffects = new CameraEffects(_worldCamera, _playerCamera, _postProcessCamera, _hudCamera);
        TextFetcher = _textFetcher;
        ItansShoppePrefab = _itansShoppePrefab;
        SparkleManager = _sparkleManager;
        CardHolder = _cardHolder;

        // The profile manager is found by object name at runtime, so a missing "Profile Manager"
        // object makes the GetComponent call throw.
        ProfileManager = GameObject.Find("Profile Manager").GetComponent<ProfileManager>();

        // A new GameObject carries the SteamAchivementManager component, which is exposed through
        // the IAchivementManager interface.
        AchivementManager = new GameObject("Steam Achivement Manager").AddComponent(typeof(SteamAchivementManager)) as IAchivementManager;

        // When IsOuya.WellIsIt is true, _settings is used only if IsOuya.BoughtFullgame is set and
        // _demoSettings otherwise; in every other case _settings is used.
        if (IsOuya.WellIsIt)
        {
            factory = new World.WorldFactory(IsOuya.BoughtFullgame ? _settings : _demoSettings);
        }
        else
        {
            factory = new World.WorldFactory(_settings);
        }

        // The world is built from the active profile's unlocked triggers, the profile itself and
        // Load.Path, so the profile must already be loaded.
        World = factory.Build(ProfileManager.ActiveProfile.CreateListOfUnlockedTriggers(),
            ProfileManager.ActiveProfile, Load.Path);

        World.ItansShoppe = new ItansShoppe();

        // The IttleWorld component goes on a child object named World and wraps the built world;
        // Kill destroys it through this field.
        ittleWorld = Components.CreateComponent<IttleWorld>("World", transform);
        ittleWorld.SetWorld(World);
        World.AddObject(CameraEffects);

        // EndlessTick never exits, so Profile.Tick runs every frame for as long as the coroutine
        // manager keeps running it.
        CoroutineManager.StartCoroutine(EndlessTick());
    }

    public void Cleanup()
    {

    }
    #endregion

    public IEnumerator EndlessTick()
    {
        while (true)
        {
            Profile.Tick();
            yield return null;
        }
    }

    #region Extra Startup

    /// <summary>
    /// Spawns the player once: in the saved room after a successful profile load, and at the
    /// factory's default spawn if the load failed or reading the saved room throws.
    /// </summary>
    public void Tick()
    {
        if (ProfileManager.SuccessfulLoad)
        {
            try
            {
                // Saved rooms in zone ITAN are not spawned into directly; a negative RoomX picks
                // the first fixed MAINPATH position and any other value the second.
                if (ProfileManager.ActiveProfile.CurrentRoom.ZoneID == "ITAN")
                {
                    if (ProfileManager.ActiveProfile.CurrentRoom.RoomX < 0)
                    {
                        factory.SpawnPlayer("MAINPATH", 0, 3, 2, new Core.Point(79, 51));
                    }
                    else
                    {
                        factory.SpawnPlayer("MAINPATH", 0, 4, 2, new Core.Point(87, 50));
                    }
                    factory = null;
                }
                else
                {
                    factory.SpawnPlayer(ProfileManager.ActiveProfile.CurrentRoom.ZoneID,
                            ProfileManager.ActiveProfile.CurrentRoom.FloorIndex,
                            ProfileManager.ActiveProfile.CurrentRoom.RoomX,
                            ProfileManager.ActiveProfile.CurrentRoom.RoomY,
                            ProfileManager.ActiveProfile.CurrentRoom.Value);
                    factory = null;
                }

            }
            catch (Exception e)
            {
                // An exception on the saved-room path is logged with its stack trace, and the
                // default spawn is used instead.
                UnityEngine.Debug.Log(e.Message + "\n" + e.StackTrace);
                factory.SpawnPlayer();
                factory = null;
            }
        }
        else
        {
            factory.SpawnPlayer();
            factory = null;
        }
        Core.UpdateManager.Remove(this);
    }
    #endregion
    public void LateTick()
    {

    }

}
