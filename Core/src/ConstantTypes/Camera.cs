/*
 * Stores camera timings and offsets as a ScriptableObject asset, each property returning its
 * serialized field unchanged.
 */
using UnityEngine;

namespace Core.ConstantTypes {
	public class Camera : ScriptableObject {
		public float RoomTransitionTime {
			get { return _roomTransitionTime; }
		}
        public float FloorTransitionFadeTime
        {
            get { return _floorTransitionFadeTime; }
        }
        public float FloorSignFadeInTime
        {
            get { return _floorSignFadeInTime; }
        }
        public float FloorSignFadeOutTime
        {
            get { return _floorSignFadeOutTime; }
        }
        public float FloorSignWaitTime
        {
            get { return _floorSignWaitTime; }
        }
        public float FloorCurtainsCameraOffset {
			get { return _floorCurtainsCameraOffset; }
		}
		public float FloorSignCameraOffset {
			get { return _floorSignCameraOffset; }
		}
		public Vector2 PlayerFollowOffset {
			get { return _playerFollowOffset; }
		}

		/// <summary>
		/// This is separate from World's RoomTransitionTime, which defaults to 1 instead of .8;
		/// nothing links the two.
		/// </summary>
		[SerializeField] private float _roomTransitionTime = .8f;
        [SerializeField] private float _floorTransitionFadeTime = .5f;
        [SerializeField] private float _floorSignFadeInTime = .8f;
        [SerializeField] private float _floorSignFadeOutTime = .2f;
        [SerializeField] private float _floorSignWaitTime = 1.2f;
		[SerializeField] private float _floorCurtainsCameraOffset = 0.01f;
		[SerializeField] private float _floorSignCameraOffset = 0.02f;
		/// <summary>
		/// Defaults to zero, so no follow offset applies unless the asset sets one.
		/// </summary>
		[SerializeField] private Vector2 _playerFollowOffset = Vector2.zero;
	}
}
