namespace World.Interfaces
{
	/// <summary>
	/// An object placed in a room; its component is created once and shared by every room that
	/// asks for it.
	/// </summary>
	public interface IStaticRoomObject
	{
		ObjectType Type { get; }

		IRoomObject CreateObject(IRoom owner);
		void Destroy(IRoom owner);
	}
}
