/*
 * Groups a zone's floors under one name. The constructor points each floor's Zone back at this
 * zone, so a floor passed to several zones ends up belonging to the last one built.
 */
using UnityEngine;
using Core;
using World.Interfaces;

namespace World.Implementations {
	public class Zone : IZone {
		public Zone( string name, Floor[] floors ) {
			Name = name;
			this.floors = floors;
			foreach (var floor in floors) {
				floor.Zone = this;
			}
		}
		
		private Floor[] floors;
		
		public string Name {get;private set;}
		/// <summary>
		/// Returns the zone's own array, not a copy.
		/// </summary>
		public Floor[] Floors {
			get {
				return floors;
			}
		}
		public int FloorCount {
			get {
				return floors.Length;
			}
		}
		public int ActiveFloorIndex {get;private set;}
		public IFloor ActiveFloor {
			get {
				return floors[ActiveFloorIndex];
			}
		}
		
		public IFloor this[int index] {
			get {
				return floors[index];
			}
		}
		
		public IWorld World {get;internal set;}
	}
}
