/*
 * Gives each kind of system or object a fixed integer priority, read through read-only properties;
 * only code inside this assembly can construct it. The values fall into bands. Services start at
 * int.MinValue, cameras and HUD start at 0, and level objects start at 100. Characters start at
 * 1000, with enemies at 2000, and projectiles sit at 10000, with lights and sparks just above
 * them. Within a band each entry is one more than the entry before it, so the order of the listing
 * sets each entry's rank.
 */
namespace Core.ConstantTypes {
	public class StartupOrder {
		internal StartupOrder() {
			// Services take the lowest possible int. The managers after it add only 1 to 3 to that
			// value, so nothing overflows.
			Services			= int.MinValue;
				AudioManager		= Services + 1;
				ParticleSystemManager = AudioManager + 1;
				AnimationManager	= ParticleSystemManager + 1;
			
			// Cameras run HUD 0, post-process 1, world 2, light 3 and player 4. The HUD manager
			// follows at 5, dynamic objects at 6 and the sign shower at 7.
			HUDCamera			= 0;
				PostProcessCamera	= HUDCamera + 1;
				WorldCamera			= PostProcessCamera + 1;
				LightCamera			= WorldCamera + 1;
				PlayerCamera		= LightCamera + 1;
			
			HUDManager				= PlayerCamera + 1;
			DynamicObjects			= HUDManager + 1;
			SignShower				= DynamicObjects + 1;

			// Level objects run from Block at 100 up to Sign at 107, in the order listed.
			Block					= 100;
			TriggerGroup			= Block + 1;
			Trigger					= TriggerGroup + 1;
			Stair					= Trigger + 1;
			TeleportTarget			= Stair + 1;
			Bomb					= TeleportTarget + 1;
			Chest					= Bomb + 1;
			Sign					= Chest + 1;

			Character				= 1000;
				Player				= Character + 1;
				EdgeScroll			= Player + 1;

				// Enemy is an absolute 2000 rather than an offset from Character, so Jenny through
				// FlopFlop take 2001 to 2007.
				Enemy				= 2000;
					Jenny			= Enemy + 1;
					Turnip			= Jenny + 1;
					Ghost			= Turnip + 1;
					Picerate		= Ghost + 1;
					PetalSlug		= Picerate + 1;
					Cactus			= PetalSlug + 1;
					FlopFlop		= Cactus + 1;

			Projectile				= 10000;

			// Lights start 10 above Projectile: LightSource is 10010, LightMap 10011 and Sparks
			// 10012.
			LightSource				= Projectile + 10;
			LightMap				= LightSource + 1;

			Sparks					= LightMap + 1;
		}

		public int Services { get; private set; }
			public int CameraManager { get; private set; }
			public int FloorAndRoomManager { get; private set; }
			public int AudioManager { get; private set; }
			public int ParticleSystemManager { get; private set; }
			public int AnimationManager { get; private set; }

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

		public int Block { get; private set; }
		public int TriggerGroup { get; private set; }
		public int Trigger { get; private set; }
		public int Stair { get; private set; }
		public int TeleportTarget { get; private set; }
		public int Bomb { get; private set; }
		public int Chest { get; private set; }
		public int Sign { get; private set; }

		public int Projectile { get; private set; }

		public int LightSource { get; private set; }
		public int LightMap { get; private set; }

		public int Sparks { get; private set; }
	}
}
