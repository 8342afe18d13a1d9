/*
 * On wake, logs an error if more than one of these components exists, keeps its object across
 * scene loads and initializes the Constants asset.
 */
using Core.Utility;
using UnityEngine;

namespace Core {
	public class ConstantsComponent : MonoBehaviour {
		[SerializeField] private Constants _constants;

		private void Awake() {
			Components.ShowErrorOnMultipleInstances(this);
			DontDestroyOnLoad(this);

			_constants.Initialize();
		}
	}
}
