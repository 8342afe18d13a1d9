using System;
using System.Collections.Generic;

using Core;

using World.Factories;
using World.Interfaces;

namespace World
{
	/// <summary>
	/// Setup data passed to a room component's Initialize. Room fills in ID and Floor itself.
	/// </summary>
	public class RoomSetupData
	{
		internal String Name { get; set; }

		internal List<ShadowFactory.Shadow> Shadows { get; set; }

		public int Width { get; internal set; }

		public int Height { get; internal set; }

		public int LightIndex { get; internal set; }

		/// <summary>
		/// The room's grid index. Room.InsideCurrentRoom converts it to a tile origin and uses
		/// Width and Height as the extent.
		/// </summary>
		public Point Index { get; internal set; }

		public IRoomID ID { get; internal set; }

		/// <summary>
		/// The floor the room is located at.
		/// </summary>
		public IFloor Floor { get; internal set; }

		/// <summary>
		/// This attribute can be used by the floor to determine how the
		/// remaining space should be filled, even when the it isn't filled by any tiles.
		/// </summary>
		public int Fill { get; internal set; }

		/// <summary>
		/// The static objects place in this room.
		/// </summary>
		public List<IStaticRoomObject> StaticObjects { get; internal set; }

		public List<ITriggerGroup> TriggerGroups { get; internal set; }

		public ITriggerGroup MonsterTriggerGroup { get; internal set; }
	}
}
