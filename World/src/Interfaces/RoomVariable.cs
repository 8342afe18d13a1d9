namespace World.Interfaces
{
	/// <summary>
	/// A value tied to one room of the world.
	/// </summary>
	public class RoomVariable<T>
	{
		public RoomVariable(string zoneID, int floorIndex, int roomX, int roomY, T value)
		{
			this.ZoneID = zoneID;
			this.FloorIndex = floorIndex;
			this.RoomX = roomX;
			this.RoomY = roomY;
			this.Value = value;
		}

		public string ZoneID { get; private set; }
		public int FloorIndex { get; private set; }
		public int RoomX { get; private set; }
		public int RoomY { get; private set; }
		public T Value { get; private set; }

		/// <summary>
		/// Compares the room only, not the value.
		/// </summary>
		public bool SameRoom(RoomVariable<T> other)
		{
			return this.ZoneID == other.ZoneID && this.FloorIndex == other.FloorIndex && this.RoomX == other.RoomX && this.RoomY == other.RoomY;
		}
	}
}
