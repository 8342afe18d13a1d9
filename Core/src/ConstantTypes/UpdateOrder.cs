/*
 * Gives each kind of system or object a fixed integer priority for updates, read through read-only
 * properties; only code inside this assembly can construct it. World takes int.MinValue. Player
 * and the enemies come next, below Character at 100, then level objects from 1000 and projectiles
 * at 2000. Cameras, HUD, lights and sparks come last, from 10000 upward.
 */
namespace Core.ConstantTypes {
	public class UpdateOrder {
		internal UpdateOrder() {
			World					= int.MinValue;
			
			// Player is 10 and EdgeScroll is 11. Enemy is 12, and its kinds Jenny through FlopFlop
			// take 13 to 19, all below Character at 100.
			Player					= 10;
				EdgeScroll			= Player + 1;

			Enemy					= EdgeScroll + 1;
				Jenny				= Enemy + 1;
				Turnip				= Jenny + 1;
				Ghost				= Turnip + 1;
				Picerate			= Ghost + 1;
				PetalSlug			= Picerate + 1;
				Cactus				= PetalSlug + 1;
				FlopFlop			= Cactus + 1;

			Character				= 100;

			Block					= 1000;
			TriggerGroup			= Block + 1;
			Trigger					= TriggerGroup + 1;
			Stair					= Trigger + 1;
			TeleportTarget			= Stair + 1;
			Bomb					= TeleportTarget + 1;
			Chest					= Bomb + 1;
			Sign					= Chest + 1;

			Projectile				= 2000;

			// Cameras run World 10000, Light 10001, Player 10002, PostProcess 10003 and HUD 10004.
			// That is a different order from the startup one, where HUD comes first.
			WorldCamera				= 10000;
			LightCamera				= WorldCamera + 1;
			PlayerCamera			= LightCamera + 1;
			PostProcessCamera		= PlayerCamera + 1;
			HUDCamera				= PostProcessCamera + 1;

			// The HUD manager is 10005, dynamic objects 10006 and the sign shower 10007. Lights
			// jump 10 to 10017 and 10018, and sparks take 10019.
			HUDManager				= HUDCamera + 1;
			DynamicObjects			= HUDManager + 1;
			SignShower				= DynamicObjects + 1;

			LightSource				= SignShower + 10;
			LightMap				= LightSource + 1;

			Sparks					= LightMap + 1;
		}

		public int World { get; private set; }
			public int CameraManager { get; private set; }
		
		public int HUDManager { get; private set; }
		public int DynamicObjects { get; private set; }
		public int SignShower { get; private set; }

		public int HUDCamera { get; private set; }
		public int PostProcessCamera { get; private set; }
		public int WorldCamera { get; private set; }
		public int PlayerCamera { get; private set; }
		public int LightCamera { get; private set; }

		public int Character { get; private set; }
			public int Player { get; private set; }
			public int EdgeScroll { get; private set; }

			public int Enemy { get; private set; }
				public int Jenny { get; private set; }
				public int Turnip { get; private set; }
				public int Ghost { get; private set; }
				public int Picerate { get; private set; }
				public int PetalSlug { get; private set; }
				public int Cactus { get; private set; }
				public int FlopFlop { get; private set; }

			public int Projectile { get; private set; }

		public int Block { get; private set; }
		public int Trigger { get; private set; }
		public int TriggerGroup { get; private set; }
		public int Stair { get; private set; }
		public int TeleportTarget { get; private set; }
		public int Bomb { get; private set; }
		public int Chest { get; private set; }
		public int Sign { get; private set; }
		
		public int LightSource { get; private set; }
		public int LightMap { get; private set; }

		public int Sparks { get; private set; }
	}
}
