/*
 * Adds three values to the tool's inherited cooldown and cancel time: an offset named for
 * ice-bullet teleports, a sand blast offset and a placement delay.
 */
using UnityEngine;

namespace Core.ConstantTypes {
	public class TeleportWandTarget : Tool {
		[SerializeField] private Vector2 _iceBulletTeleportOffset = Vector2.zero;
		[SerializeField] private float _placementDelay = 0.4f;
		[SerializeField] private Vector2 _sandBlastOffset = new Vector2(-0.325f, 0.225f);

		public Vector2 IceBulletTeleportOffset {
			get { return _iceBulletTeleportOffset; }
		}

		public Vector2 SandBlastOffset {
			get { return _sandBlastOffset; }
		}

		public float PlacementDelay {
			get { return _placementDelay; }
		}
	}
}
