/*
 * Maps track names to audio clips set in the inspector. GetTrack scans the array in order,
 * compares names case-insensitively by upper-casing both sides, and returns null with a log
 * message when nothing matches.
 */
using System;
using UnityEngine;

namespace Core.ConstantTypes {
	public class Compositions : ScriptableObject {
		[SerializeField] private MusicMapEntry[] _tracks;

		public AudioClip GetTrack(string name) {
			for(int i = 0;i < _tracks.Length;i++) {
				// When two entries share a name, the first one in the array wins.
				if(_tracks[i].Name.ToUpper() == name.ToUpper()) {
					return _tracks[i].Clip;
				}
			}

			Debug.Log("Could not find track with name: " + name);
			return null;
		}

		[Serializable]
		public class MusicMapEntry {
			[SerializeField] public string Name;
			[SerializeField] public AudioClip Clip;
		}

		public void Initialize() {
		}
	}
}
