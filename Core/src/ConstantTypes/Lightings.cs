/*
 * ScriptableObject holding a list of lighting presets plus fade timings. GetLighting returns a
 * preset by index and, for any out-of-range index, logs an error and falls back to the first
 * preset. Each LightSettings groups a base tint, a light tint, a mix value and nested bloom
 * settings, all serialized in the inspector and read-only at runtime.
 */
using UnityEngine;

namespace Core.ConstantTypes {
    public class Lightings : ScriptableObject {

        public float FadeLightDelay {
            get { return _fadeLightDelay; }
        }
        public float FadeLightTime {
            get { return _fadeLightTime; }
        }

        /// <param name="index">index smaller than zero gives the first lighting</param>
        /// <returns>Light tint</returns>
        public LightSettings GetLighting(int index) {
            // The valid range is 0 to Length - 1. For example, with three presets, index 3 logs
            // the error and returns preset 0. An empty array makes the fallback itself throw; the
            // field initializer supplies one default entry.
            if (index > -1 && index < _lights.Length) {
                return _lights[index];
            } else {
                Debug.LogError("Lighting #" + index + " doesn't exist. Please create this lighting setting or use an existing one.");
                return _lights[0];
            }
        }

        [SerializeField]
        private LightSettings[] _lights = new LightSettings[] { new LightSettings() };
        [SerializeField]
        private float _fadeLightDelay = 0.2f;
        [SerializeField]
        private float _fadeLightTime = 0.25f;

        /// <summary>
        /// Blocks construction with new from other code; Unity still creates the asset instances
        /// itself.
        /// </summary>
        private Lightings() {
        }

        [System.Serializable]
        public class LightSettings {

            public Color BaseTint {
                get { return _tint; }
            }
            public Color LightTint {
                get { return _lightTint; }
            }
            public float Mix {
                get { return _mix; }
            }
            public BloomSettings Bloom {
                get { return _bloom; }
            }

            [SerializeField]
            private Color _tint = new Color(0.5f, 0.5f, 0.5f, 1f);
            [SerializeField]
            private Color _lightTint = new Color(1.0f, 1.0f, 1.0f, 1.0f);
            [SerializeField]
            private float _mix = 1.25f;
            [SerializeField]
            private BloomSettings _bloom = new BloomSettings();

            [System.Serializable]
            public class BloomSettings {
                public float Intensity {
                    get { return _intensity; }
                }
                public float Threshold {
                    get { return _threshold; }
                }
                public int BlurIterations {
                    get { return _blurIterations; }
                }
                public float BlurSpread {
                    get { return _blurSpread; }
                }
                /// <summary>
                /// Bloom defaults are intensity 3, threshold 0.75, 2 blur iterations and a blur
                /// spread of 2.5.
                /// </summary>
                [SerializeField]
                private float _intensity = 3.0f;
                [SerializeField]
                private float _threshold = 0.75f;
                [SerializeField]
                private int _blurIterations = 2;
                [SerializeField]
                private float _blurSpread = 2.5f;
            }
        }
    }
}
