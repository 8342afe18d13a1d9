using UnityEngine;

namespace Core.ConstantTypes {
	/// <summary>
	/// The fixed trigger group IDs. Doors with ID 9999 or 9997 are solid, so the two always-locked
	/// IDs take those values. Bombable doors count down from BombableDoor, one group each.
	/// </summary>
	public class Triggers : ScriptableObject {
		[SerializeField] private int _alwaysOpen = 10000;
		[SerializeField] private int _alwaysLocked = 9999;
		[SerializeField] private int _alwaysLockedAlt = 9997;
		[SerializeField] private int _fireBasinAlwaysLocked = 9996;
		[SerializeField] private int _monsterDoor = -2;
		[SerializeField] private int _bombableDoor = -100;

		public int AlwaysOpen {
			get { return _alwaysOpen; }
		}
		public int AlwaysLocked {
			get { return _alwaysLocked; }
		}
		public int AlwaysLockedAlt {
			get { return _alwaysLockedAlt; }
		}
		public int FireBasinAlwaysLocked {
			get { return _fireBasinAlwaysLocked; }
		}
		public int MonsterDoor {
			get { return _monsterDoor; }
		}
		public int BombableDoor {
			get { return _bombableDoor; }
		}
	}
}
