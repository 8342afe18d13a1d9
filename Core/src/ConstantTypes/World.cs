/*
 * Stores world transition timings as a ScriptableObject asset, each property returning its field
 * unchanged.
 */
using UnityEngine;

namespace Core.ConstantTypes {
	public class World : ScriptableObject {
		public float RoomTransitionTime {
			get { return _roomTransitionTime; }
		}
		public float IttleFadeTime {
			get { return _ittleFadeTime; }
		}
		public float FloorTransitionTimeFadeOut {
			get { return _floorTransitionTimeFadeOut; }
		}
		public float FloorTransitionTimeFadeIn {
			get { return _floorTransitionTimeFadeIn; }
		}
		public float ZoneTransitionTimeFadeOut {
			get { return _zoneTransitionTimeFadeOut; }
		}
		public float ZoneTransitionTimeFadeIn {
			get { return _zoneTransitionTimeFadeIn; }
		}

		/// <summary>
		/// This is separate from Camera's RoomTransitionTime; here it defaults to 1 and there to
		/// .8.
		/// </summary>
		[SerializeField] private float _roomTransitionTime = 1;
		[SerializeField] private float _ittleFadeTime = .75f;
		/// <summary>
		/// Floor and zone transitions each have their own fade-out and fade-in times, all 1 by
		/// default.
		/// </summary>
		[SerializeField] private float _floorTransitionTimeFadeOut = 1;
		[SerializeField] private float _floorTransitionTimeFadeIn = 1;
		[SerializeField] private float _zoneTransitionTimeFadeOut = 1;
		[SerializeField] private float _zoneTransitionTimeFadeIn = 1;
	}
}
