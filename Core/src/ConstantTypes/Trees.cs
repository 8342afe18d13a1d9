/*
 * Stores tree entries set in the inspector and returns one by array index.
 */
using UnityEngine;

namespace Core.ConstantTypes {
	public class Trees : ScriptableObject {
        [SerializeField] private Tree[] _trees;
        
		public Tree GetTree(int index) {
			return _trees[index];
        }
	}
}
