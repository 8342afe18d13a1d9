/*
 * Publishes one asset's tuning data as static properties. Initialize copies the serialized
 * references to per-subject constant objects into static properties of the same names, which game
 * code reads as Constants.Player, Constants.Tile and so on. The static instance field marks which
 * asset has done this. While it is set, Initialize and EditorInitialize do nothing, and OnDisable
 * clears it so a later call publishes again. EditorInitialize locates the asset outside play mode
 * and hands control to Initialize. The static constructor fills the order objects and Culture
 * without any asset, so those exist before Initialize runs.
 */
using System.Globalization;
using UnityEngine;
using Core.ConstantTypes;
using Core.ConstantTypes.Enemies;

namespace Core
{
  /// <summary>
  /// Provides a singleton that contains a list of in-game variables.
  /// Variables are initialized from a given constants instance.
  /// </summary>
  public class Constants : ScriptableObject
  {
    /// <summary>
    /// Scale factor of unit plane.
    /// </summary>
    public const float PlaneScaleFactor = 0.1f;

    /// <summary>
    /// Width and height of one virtual pixel.
    /// </summary>
    public const float VirtualPixel = 1f / 96f;

    // Camera
    public const int FreezeShakeFrame = 2;

    // Tile
    public const int NumTilesInRoomX = 17;
    /// <summary>
    /// With 17 columns and 13 rows, a room holds 17 * 13 = 221 tiles.
    /// </summary>
    public const int NumTilesInRoomY = 13;

    public const float SkipInputCooldown = 3.0f;

    /// <summary>
    /// Fixed step that Coroutines.DoActionForTime and WaitForTime add on each yielded frame instead
    /// of reading real time, so WaitForTime(1f) loops about 60 frames whatever the actual frame
    /// rate.
    /// </summary>
    public const float Elapsed = 1f / 60f;

    /// <summary>
    /// A twentieth.
    /// </summary>
    public const float OneOverTwenty = 1f / 20f;

    /// <summary>
    /// IDs of the cutscenes that game code triggers by name; the other IDs are passed as numbers.
    /// </summary>
    public static class Cutscene
    {
      public const int CarrotDanger = 18, CostumeChange = 19;
    }

    /// <summary>
    /// The asset that last ran Initialize; null before that and after OnDisable. Whether it is null
    /// alone decides the initialized property.
    /// </summary>
    private static Constants instance;

    /// <summary>
    /// Inspector-assigned references. Initialize copies each into the static property of the same
    /// name, so a field left empty leaves that property null.
    /// </summary>
    [SerializeField]
    private World _world;
    [SerializeField]
    private Tile _tile;
    [SerializeField]
    private Room _room;
    [SerializeField]
    private Player _player;
    [SerializeField]
    private PushBlock _pushBlock;
    [SerializeField]
    private ConstantTypes.Enemies.TitanBlock _titanBlock;
    /// <summary>
    /// Qualified because both UnityEngine and Core.ConstantTypes are imported, and a bare Camera
    /// would be ambiguous between them.
    /// </summary>
    [SerializeField]
    private Core.ConstantTypes.Camera _camera;
    [SerializeField]
    private Stair _stair;

    /// <summary>
    /// Published as TextAssets by reference, so the static property and this field share one array.
    /// </summary>
    [SerializeField]
    private TextAsset[] _textAssets;

    [SerializeField]
    private PlayerAnimator _playerAnimator;

    [SerializeField]
    private JennyRichGreen _jennyRichGreen;

    [SerializeField]
    private Stick _stick;

    [SerializeField]
    private Crystal _crystal;

    [SerializeField]
    private IceWand _iceWand;

    [SerializeField]
    private IceBullet _iceBullet;

    [SerializeField]
    private TeleportWand _teleportWand;

    [SerializeField]
    private TeleportWandTarget _teleportWandTarget;

    [SerializeField]
    private TeleportWandBullet _teleportWandBullet;

    [SerializeField]
    private Bomb _bomb;

    [SerializeField]
    private FireSword _fireSword;

    [SerializeField]
    private Lightings _lightings;

    [SerializeField]
    private TeleportBlock _teleportBlock;

    [SerializeField]
    private Titan _titan;

    [SerializeField]
    private Turnip _turnip;

    [SerializeField]
    private Fishbun _fishbun;

    [SerializeField]
    private Pancake _pancake;

    [SerializeField]
    private JennyRichYellow _jennyRichYellow;

    [SerializeField]
    private JennyRichBlue _jennyRichBlue;

    [SerializeField]
    private Trees _trees;

    [SerializeField]
    private Ghost _ghost;

    [SerializeField]
    private Triggers _triggers;

    [SerializeField]
    private OldMan _oldMan;

    [SerializeField]
    private SpeechBubble _speechBubble;

    [SerializeField]
    private Picerate _picerate;

    [SerializeField]
    private PetalSlug _petalSlug;

    [SerializeField]
    private Sign _sign;

    [SerializeField]
    private TheLichousTurnip _theLichousTurnip;

    [SerializeField]
    private DeerJenny _deerJenny;

    [SerializeField]
    private Cactus _cactus;

    [SerializeField]
    private Axe _axe;

    [SerializeField]
    private FlopFlop _flopFlop;

    [SerializeField]
    private Fishbunjin _fishbunjin;

    [SerializeField]
    private Thorn _thorn;

    [SerializeField]
    private Laser _laser;

    [SerializeField]
    private Volcano _volcano;

    [SerializeField]
    private MagicOrbBullet _magicOrbBullet;

    [SerializeField]
    private MagmaBall _magmaBall;

    [SerializeField]
    private TheLichousFireBall _theLichousFireBall;

    [SerializeField]
    private TheLichousMagicBall _theLichousMagicBall;

    [SerializeField]
    private DeerJennyMagicBall _deerJennyMagicBall;

    [SerializeField]
    private MechaItan _mechaItan;

    [SerializeField]
    private FishbunjinDumbbell _fishbunjinDumbbell;

    [SerializeField]
    private ItansShoppe _itansShoppe;

    /// <summary>
    /// Unlike the other sets, this object also gets its own Initialize called by Initialize, right
    /// after it is published.
    /// </summary>
    [SerializeField]
    private Compositions _compositions;

    [SerializeField]
    private TheRuby _theRuby;

    [SerializeField]
    private LocalDebug _localDebug;

    [SerializeField]
    private CameraEffects _cameraEffects;

    /// <summary>
    /// True exactly while instance is non-null; both EditorInitialize and Initialize use it as
    /// their once-only guard.
    /// </summary>
    private static bool initialized
    {
      get
      {
        return instance != null;
      }
    }

    /// <summary>
    /// Runs before the first use of any static member of Constants, so StartupOrder, UpdateOrder,
    /// DepthOrder and Culture exist even if no asset was ever initialized; none of them is read
    /// from the asset.
    /// </summary>
    static Constants()
    {
      StartupOrder = new StartupOrder();
      UpdateOrder = new UpdateOrder();
      DepthOrder = new DepthOrder();
      // Callers that format or parse numbers with this culture get the same decimal separator
      // whatever the machine's locale.
      Culture = CultureInfo.InvariantCulture;
    }

    /// <summary>
    /// Private setters mean only this class assigns these, and the shown code does not reassign
    /// them after the static constructor.
    /// </summary>
    public static StartupOrder StartupOrder { get; private set; }
    public static UpdateOrder UpdateOrder { get; private set; }
    public static DepthOrder DepthOrder { get; private set; }

    /// <summary>
    /// Each mirrors the serialized field of the same name and stays null until Initialize has run;
    /// Culture, though listed among them, comes from the static constructor.
    /// </summary>
    public static World World { get; private set; }
    public static Tile Tile { get; private set; }
    public static Room Room { get; private set; }
    public static Player Player { get; private set; }
    public static PushBlock PushBlock { get; private set; }
    public static Core.ConstantTypes.Camera Camera { get; private set; }
    public static CultureInfo Culture { get; private set; }
    public static Stair Stair { get; private set; }
    public static PlayerAnimator PlayerAnimator { get; private set; }
    public static JennyRichGreen JennyRichGreen { get; private set; }
    public static Stick Stick { get; private set; }
    public static Crystal Crystal { get; private set; }
    public static IceWand IceWand { get; private set; }
    public static IceBullet IceBullet { get; private set; }
    public static TeleportWand TeleportWand { get; private set; }
    public static TeleportWandTarget TeleportWandTarget { get; private set; }
    public static TeleportWandBullet TeleportWandBullet { get; private set; }
    public static Bomb Bomb { get; private set; }
    public static Lightings Lightings { get; private set; }
    public static TeleportBlock TeleportBlock { get; private set; }
    public static ConstantTypes.Enemies.TitanBlock TitanBlock { get; private set; }
    public static Titan Titan { get; private set; }
    public static Turnip Turnip { get; private set; }
    public static Fishbun Fishbun { get; private set; }
    public static FireSword FireSword { get; private set; }
    public static Pancake Pancake { get; private set; }
    public static JennyRichYellow JennyRichYellow { get; private set; }
    public static JennyRichBlue JennyRichBlue { get; private set; }
    public static Trees Trees { get; private set; }
    public static Ghost Ghost { get; private set; }
    public static Triggers Triggers { get; private set; }
    public static OldMan OldMan { get; private set; }
    public static SpeechBubble SpeechBubble { get; private set; }
    public static Picerate Picerate { get; private set; }
    public static PetalSlug PetalSlug { get; private set; }
    public static Sign Sign { get; private set; }
    public static TheLichousTurnip TheLichousTurnip { get; private set; }
    public static DeerJenny DeerJenny { get; private set; }
    public static Cactus Cactus { get; private set; }
    public static Axe Axe { get; private set; }
    public static FlopFlop FlopFlop { get; private set; }
    public static Fishbunjin Fishbunjin { get; private set; }
    public static Thorn Thorn { get; private set; }
    public static Laser Laser { get; private set; }
    public static Volcano Volcano { get; private set; }
    public static MagicOrbBullet MagicOrbBullet { get; private set; }
    public static MagmaBall MagmaBall { get; private set; }
    public static TheLichousFireBall TheLichousFireBall { get; private set; }
    public static TheLichousMagicBall TheLichousMagicBall { get; private set; }
    public static DeerJennyMagicBall DeerJennyMagicBall { get; private set; }
    public static MechaItan MechaItan { get; private set; }
    public static FishbunjinDumbbell FishbunjinDumbbell { get; private set; }
    public static ItansShoppe ItansShoppe { get; private set; }
    public static Compositions Compositions { get; private set; }
    public static TheRuby TheRuby { get; private set; }

    public static TextAsset[] TextAssets { get; private set; }
    public static LocalDebug LocalDebug { get; private set; }
    public static CameraEffects CameraEffects { get; private set; }

    /// <summary>
    /// Entry point for edit mode. It does nothing during play or once initialized; otherwise it
    /// finds every Constants object, including assets not loaded in a scene, and initializes the
    /// single one.
    /// </summary>
    public static void EditorInitialize()
    {
      //constants need to be initialized before any script runs
      //if this has already happened do nothing or we set all the
      //constants again on the next run
      if (Application.isPlaying || initialized) return;

      //find all constants instances
      var objects = FindObjectsOfTypeIncludingAssets(typeof(Constants));

      // With duplicates it logs an error and publishes nothing rather than choosing one, so every
      // static property stays as it was.
      if (objects.Length > 1)
      {
        Debug.LogError("More than one Constants object in the project.");
        return;
      }

      var constants = objects[0] as Constants;
      constants.Initialize();
    }

    /// <summary>
    /// Copies the serialized references into the static properties. Once an instance is set,
    /// further calls on this or any other Constants object return at once until OnDisable clears
    /// it.
    /// </summary>
    internal void Initialize()
    {
      if (initialized) return;

      // Set before the copying, so initialized already reads true while the assignments and
      // Compositions.Initialize run; a nested call to Initialize would return immediately.
      instance = this;
      World = _world;
      Tile = _tile;
      Room = _room;
      Player = _player;
      PushBlock = _pushBlock;
      // Each line only copies one reference into an auto-property, so their order matters only
      // relative to the Compositions.Initialize call below.
      PlayerAnimator = _playerAnimator;
      Stick = _stick;
      Crystal = _crystal;
      IceWand = _iceWand;
      IceBullet = _iceBullet;
      TeleportWand = _teleportWand;
      TeleportWandTarget = _teleportWandTarget;
      TeleportWandBullet = _teleportWandBullet;
      Bomb = _bomb;
      FireSword = _fireSword;
      Lightings = _lightings;
      TeleportBlock = _teleportBlock;
      TitanBlock = _titanBlock;
      Titan = _titan;
      Turnip = _turnip;
      Fishbun = _fishbun;
      Pancake = _pancake;
      JennyRichYellow = _jennyRichYellow;
      JennyRichBlue = _jennyRichBlue;
      Trees = _trees;
      Ghost = _ghost;
      Triggers = _triggers;
      OldMan = _oldMan;
      SpeechBubble = _speechBubble;
      Picerate = _picerate;
      PetalSlug = _petalSlug;
      Sign = _sign;
      TheLichousTurnip = _theLichousTurnip;
      DeerJenny = _deerJenny;
      Cactus = _cactus;
      Axe = _axe;
      FlopFlop = _flopFlop;
      Fishbunjin = _fishbunjin;
      Thorn = _thorn;
      Laser = _laser;
      Volcano = _volcano;
      MagicOrbBullet = _magicOrbBullet;
      MagmaBall = _magmaBall;
      TheLichousFireBall = _theLichousFireBall;
      TheLichousMagicBall = _theLichousMagicBall;
      DeerJennyMagicBall = _deerJennyMagicBall;
      MechaItan = _mechaItan;
      FishbunjinDumbbell = _fishbunjinDumbbell;
      Camera = _camera;
      Stair = _stair;
      JennyRichGreen = _jennyRichGreen;
      ItansShoppe = _itansShoppe;
      Compositions = _compositions;
      // Runs before TheRuby, CameraEffects, TextAssets and LocalDebug are assigned in this pass,
      // so anything it reads through those properties does not yet see this asset's values.
      Compositions.Initialize();
      TheRuby = _theRuby;
      CameraEffects = _cameraEffects;

      TextAssets = _textAssets;

      LocalDebug = _localDebug;
    }

    /// <summary>
    /// Clearing instance makes initialized false, so the next Initialize publishes again; the
    /// static properties keep their old references until then.
    /// </summary>
    private void OnDisable()
    {
      instance = null;
    }
  }
}
