/*
 * Inspector-tuned layout constants for the in-game HUD: positions and scales for the paper
 * backdrops, hearts and coin counter pieces, plus timings for the coin animation. The paper and
 * coin-paper offsets have one field per AspectRatios value, and the caller picks the property that
 * matches the current screen. Everything is exposed read-only, through properties or, for the
 * heart arrays, through index lookups.
 */
using UnityEngine;

namespace Core.ConstantTypes
{
    public class HUD : ScriptableObject
    {
        /// <summary>
        /// There is one offset per AspectRatios member, and nothing here maps the enum to a field,
        /// so adding a ratio means adding a field and a property by hand.
        /// </summary>
        [SerializeField] Vector2 _paperOffset5By4 = Vector2.zero;
        [SerializeField] Vector2 _paperOffset4By3 = Vector2.zero;
        [SerializeField] Vector2 _paperOffset3By2 = Vector2.zero;
        [SerializeField] Vector2 _paperOffset16By10 = Vector2.zero;
        [SerializeField] Vector2 _paperOffset16By9 = Vector2.zero;
        /// <summary>
        /// The paper scales default to (1,1), but the coin scales below default to zero and stay
        /// zero unless the asset sets them.
        /// </summary>
        [SerializeField] Vector2 _paperScale = new Vector2(1,1);
        [SerializeField] Vector2 _coinPaperOffset5By4 = Vector2.zero;
        [SerializeField] Vector2 _coinPaperOffset4By3 = Vector2.zero;
        [SerializeField] Vector2 _coinPaperOffset3By2 = Vector2.zero;
        [SerializeField] Vector2 _coinPaperOffset16By10 = Vector2.zero;
        [SerializeField] Vector2 _coinPaperOffset16By9 = Vector2.zero;
        [SerializeField] Vector2 _coinPaperScale = new Vector2(1, 1);

        /// <summary>
        /// Each array has four entries by default, read by GetHeartOffset and GetHeartScale with
        /// the same index, so keep the two lengths equal when editing the asset.
        /// </summary>
        [SerializeField] Vector2[] _heartOffsets = new Vector2[] { Vector2.zero,Vector2.zero,Vector2.zero,Vector2.zero };
        [SerializeField] Vector2[] _heartScales = new Vector2[] { new Vector2(1,1),new Vector2(1,1),new Vector2(1,1),new Vector2(1,1) };

        [SerializeField] Vector2 _coinOffset = Vector2.zero;
        [SerializeField] Vector2 _coinScale = Vector2.zero;

        [SerializeField] Vector2 _coinNumberOffset1 = Vector2.zero;
        [SerializeField] Vector2 _coinNumberOffset2 = Vector2.zero;
        [SerializeField] Vector2 _coinNumberOffset3 = Vector2.zero;

        [SerializeField] Vector2 _coinNumberScale1 = Vector2.zero;
        [SerializeField] Vector2 _coinNumberScale2 = Vector2.zero;
        [SerializeField] Vector2 _coinNumberScale3 = Vector2.zero;

        [SerializeField] float _coinDepth;

        [SerializeField] Vector2 _coinCoinOffset = Vector2.zero;
        [SerializeField] Vector2 _coinCoinScale = Vector2.zero;


        /// <summary>
        /// The coin timings default to 6 and 2, while CoinDepth, CoinCoinJump and CoinCoinFall have
        /// no initializer and start at zero.
        /// </summary>
        [SerializeField] float _coinTime = 6;
        [SerializeField] float _coinIncrementDelay = 2;

        [SerializeField] float _coinCoinJump;
        [SerializeField] float _coinCoinFall;

        /// <summary>
        /// The constructor is private so other code can't create a HUD with new; instances come
        /// from Unity creating or loading the asset.
        /// </summary>
        private HUD()
        {
        }

        public Vector2 PaperOffset5By4{	get { return _paperOffset5By4; } }
        public Vector2 PaperOffset4By3{get { return _paperOffset4By3;  }}
        public Vector2 PaperOffset3By2{get { return _paperOffset3By2;  }}
        public Vector2 PaperOffset16By10{get { return _paperOffset16By10; }}
        public Vector2 PaperOffset16By9{get { return _paperOffset16By9; }}
        public Vector2 PaperScale{get { return _paperScale; }}

        public Vector2 CoinOffset{get { return _coinOffset; }}

	    public float CoinDepth{ get { return _coinDepth; } }

        public Vector2 CoinPaperOffset5By4 {get { return _coinPaperOffset5By4; }}
        public Vector2 CoinPaperOffset4By3 {get { return _coinPaperOffset4By3; }}
        public Vector2 CoinPaperOffset3By2 {get { return _coinPaperOffset3By2; }}

        public Vector2 CoinPaperOffset16By10{get { return _coinPaperOffset16By10; }}
        public Vector2 CoinPaperOffset16By9	{get { return _coinPaperOffset16By9; }}

        public Vector2 CoinPaperScale{get { return _coinPaperScale; }}

        public Vector2 CoinNumberOffset1{get { return _coinNumberOffset1; }}
        public Vector2 CoinNumberOffset2{get { return _coinNumberOffset2; }}
        public Vector2 CoinNumberOffset3{get { return _coinNumberOffset3; }}

        public Vector2 CoinNumberScale1{ get { return _coinNumberScale1; } }
        public Vector2 CoinNumberScale2{get { return _coinNumberScale2;  }}
        public Vector2 CoinNumberScale3{get { return _coinNumberScale3;}}

        public Vector2 CoinScale { get {return _coinScale;  } }

        public Vector2 CoinCoinOffset{ get {return _coinCoinOffset; }}
        public Vector2 CoinCoinScale{ get {return _coinCoinScale;  } }

        /// <summary>
        /// Returns the stored offset for the given heart index; with the default four-entry array,
        /// valid indices are 0 to 3 and any other index throws IndexOutOfRangeException.
        /// </summary>
        public Vector2 GetHeartOffset(int heart)
        {
           return _heartOffsets[heart];
        }

        /// <summary>
        /// Uses the same indexing rule as GetHeartOffset, over the scale array.
        /// </summary>
        public Vector2 GetHeartScale(int heart)
        {
           return _heartScales[heart];
        }

        public float CoinCoinJump { get { return _coinCoinJump; } }
        public float CoinCoinFall { get { return _coinCoinFall; } }

        public float CoinTime { get { return _coinTime; }}
        public float CoinIncrementDelay { get { return _coinIncrementDelay; }}
    }
}
