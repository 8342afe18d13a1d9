/*
 * Shared enums for the world code. ObjectType values are what Parser casts each tile block's first
 * integer to, so their numbers must match the level files. Any member without its own number
 * counts up from the one before it: Door 201, Gate 202, Block 203.
 */
namespace World
{
	using Construction;
	using Implementations;
	using Settings;
	using UnityEngine;

	/// <summary>
	/// TeleportDestination room objects set their door component to the TeleportDestination value.
	/// </summary>
	public enum DoorType
	{
		Open = 0,
		TriggerLocked = 1,
		MonsterLocked = 2,
		Bombable = 3,
		Zone = 4,
		TeleportDestination = 5,
		Warp = 6
	}

	public enum MapTile
	{
		Null = -1,
		Solid,
		Left, Bottom, Right, Top,
		TopRight, TopLeft, BottomLeft, BottomRight,
		InnerTopLeft, InnerBottomLeft, InnerBottomRight, InnerTopRight,
		/// <summary>
		/// DoorHorizontal is pinned at 52, so no member uses the values between InnerTopRight (12)
		/// and 52.
		/// </summary>
		DoorHorizontal = 52,
		DoorVertical,
		LockedDoorHorizontal, LockedDoorVertical,
		BombDoorHorizontal, BombDoorVertical,
		Block,
		Spikes,
		Sand,
		Item,
		StairUp,
		StairDown,
		Portal,
		Sky,
		DoorConnectionHorizontal,
		DoorConnectionVertical,
		Gold,
		HiddenSwamp1x3,
		HiddenSwamp3x4,
		HiddenSwamp5x3,
		HiddenSwamp5x5,
		HiddenSwamp7x5,
		HiddenEast7x4,
		HiddenEast5x3,
		HiddenEast4x5,
		HiddenEast3x5,
		HiddenEast2x4,
		HiddenWest2x4,
		HiddenWest2x5,
		HiddenWest4x5,
		HiddenWest5x6,
		HiddenWest6x5,
		
		/// <summary>
		/// Num comes straight after HiddenWest6x5 and so is one more than it; it is not a count of
		/// the members.
		/// </summary>
		Num
	}

	public enum ObjectType
	{
		Blank = 0,
		Sabot,

		Wall = 101,
		Statue = 103,

		Door = 201,
		Gate,
		Block,
		PushBlock,
		IceBlock,
		Bomb,
		Chest,
		Sand,
		SpikeFloor,
		BombBlock,
		Mirror,
		Sign,
		Tree,
		ZoneDoor,
		Track,
		MainGate,
		LightBlock,
		AnimatedTile,
		TriggeredEvent,
		CutTrigger,
		Remarkable,

		/// <summary>
		/// TriggerPad is 301, running up to TriggerFireBasin at 304.
		/// </summary>
		TriggerPad= 301,
		TriggerCrystal,
		TriggerTorch,
        TriggerFireBasin,

		JennyRichGreen = 401,
		JennyRichBlue,
		JennyRichYellow,
		Titan,
		Turnip,
		Pancake,
		Picerate,
		FlopFlop,
		Cactus,
		Oldman,
		Fishbun,
		Ghost,
		PetalSlug,
		TheRuby,
		TheDeerJenny,
		TheLichousTurnip,
		TheItanMech,
		Volcano,
		Fishbunjin,
		
		Decoration = 701,
		
		RoomInfo = 801,
		
		PlayerSpawn = 901,
		Stair,
		Warp,
		TeleportDestination,
		
		/// <summary>
		/// Room is 500000 and EdgeScroll follows it as 500001, far above the other groups.
		/// </summary>
		Room = 500000,
		EdgeScroll
	}

	public enum RoomSize
	{
		Size1x1,
		Size2x1,
		Size1x2,
		Size2x2,
	}
}
