/*
 * ScriptableObject of speech bubble animation settings: a starting time, plus a per-axis scaling
 * amount and a per-axis bobbing amount as Vector3s, each with its own speed multiplier.
 */
using UnityEngine;

namespace Core.ConstantTypes {
    public class SpeechBubble : ScriptableObject {

        public float StartingTime {
            get { return _startingTime; }
        }
        public Vector3 Scaling {
            get { return _scaling; }
        }
        public float ScalingSpeedMultiplier {
            get { return _scalingSpeedMultiplier; }
        }
        public Vector3 Bobbing {
            get { return _bobbing; }
        }
        public float BobbingSpeedMultiplier {
            get { return _bobbingSpeedMultiplier; }
        }
        
        [SerializeField]
        private float _startingTime = 0.3f;
        /// <summary>
        /// Both Vector3 defaults have z 0, so by default neither effect acts on depth. Scaling uses
        /// small x and y amounts of 0.0015 and 0.002.
        /// </summary>
        [SerializeField]
        private Vector3 _scaling = new Vector3(0.0015f, 0.002f, 0f);
        [SerializeField]
        private float _scalingSpeedMultiplier = 2.2f;
        [SerializeField]
        private Vector3 _bobbing = new Vector3(0f, 0.04f, 0f);
        [SerializeField]
        private float _bobbingSpeedMultiplier = 3f;
    }
}
