/*
 * Inspector-tuned settings for the shop scene, all read-only: a container prefab, intro/outro,
 * fade and pause durations, a move speed and a list of parallax amounts.
 */
using Core.Collision;
using UnityEngine;

namespace Core.ConstantTypes
{
    public class ItansShoppe : ScriptableObject
    {
        [SerializeField] GameObject _containerPrefab;
        [SerializeField] float _introOutroTime = 1.25f;
        [SerializeField] float _fadeTime = 0.75f;
        [SerializeField] float _ittleMoveSpeed = 3;
        [SerializeField] float[] _paralaxAmounts = new float[7];
        [SerializeField] float _pauseTime = 3;

        public GameObject ContainerPrefab { get { return _containerPrefab; } }
        public float IntroOutroTime { get { return _introOutroTime; } }
        public float FadeTime { get { return _fadeTime; } }
        public float MoveSpeed { get { return _ittleMoveSpeed; } }
        public float PauseTime { get { return _pauseTime; } }

        /// <summary>
        /// Reads entry i of the parallax array, which has seven entries by default, so i runs 0 to
        /// 6 and other values throw IndexOutOfRangeException.
        /// </summary>
        public float GetParalaxAmount(int i)
        {
            return _paralaxAmounts[i];
        }
    }
}
