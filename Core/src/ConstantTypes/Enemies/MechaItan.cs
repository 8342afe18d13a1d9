/*
 * Holds inspector settings for this boss enemy and does no work itself. It sets a speed for its
 * intro movement and a shadow alpha. It sets count caps grouped under the fire, portal and ice
 * names, alone and in pairs. It also holds a list of health values, one per phase. Everything is
 * exposed through read-only properties.
 */
using UnityEngine;

namespace Core.ConstantTypes.Enemies {
	public class MechaItan : Enemy {
		[SerializeField] private float _introMoveSpeed = 2.0f;
		[SerializeField] private int _fireMaxPancakes = 4;
		[SerializeField] private int _fireMaxBombs = 6;
		[SerializeField] private int _portalMaxTitans = 5;
		[SerializeField] private int _iceMaxFishbuns = 8;
		[SerializeField] private int _iceMaxBombs = 8;
		/// <summary>
		/// The property names reorder these field names, so FirePortalMaxPetalslugs reads this
		/// field; search by the property name when renaming.
		/// </summary>
		[SerializeField] private int _firePortalPetalslugsMax = 8;
		[SerializeField] private int _firePortalBombsMax = 8;
		[SerializeField] private int _fireIceBombsMax = 8;
		[SerializeField] private int _fireIcePancakesMax = 4;
		[SerializeField] private int _portalIcePetalslugsMax = 4;
		/// <summary>
		/// The default alpha of 0.4 sits between fully transparent at 0 and fully opaque at 1.
		/// </summary>
		[SerializeField] private float _shadowAlpha = 0.4f;
		[SerializeField] private int[] _phaseHealths;

		public float IntroMoveSpeed {
			get { return _introMoveSpeed; }
		}

		public int FireMaxPancakes {
			get { return _fireMaxPancakes; }
		}

		public int FireMaxBombs {
			get { return _fireMaxBombs; }
		}

		public int PortalMaxTitans {
			get { return _portalMaxTitans; }
		}

		public int IceMaxFishbuns {
			get { return _iceMaxFishbuns; }
		}

		public int IceMaxBombs {
			get { return _iceMaxBombs; }
		}

		public int FirePortalMaxPetalslugs {
			get { return _firePortalPetalslugsMax; }
		}

		public int FirePortalMaxBombs {
			get { return _firePortalBombsMax; }
		}

		public int FireIceMaxBombs {
			get { return _fireIceBombsMax; }
		}

		public int FireIceMaxPancakes {
			get { return _fireIcePancakesMax; }
		}

		public int PortalIceMaxPetalslugs {
			get { return _portalIcePetalslugsMax; }
		}

		public float ShadowAlpha {
			get { return _shadowAlpha; }
		}

		/// <summary>
		/// The getter hands out the stored array itself, so a caller that writes into it changes
		/// the values every other reader sees.
		/// </summary>
		public int[] PhaseHealths {
			get { return _phaseHealths; }
		}
	}
}
