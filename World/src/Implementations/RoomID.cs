/*
 * Wraps a Room as an IRoomID, reading its setup data and room component from the wrapped room on
 * each access.
 */
using World.Interfaces;

namespace World.Implementations {
    public class RoomID : IRoomID {
        
        public RoomID(Room room) {
            Room = room;
        }
        public Room Room { get; private set; }
        public RoomSetupData Data {
            get { return Room.Data; }
        }
        public IRoom RoomComponent {
            get { return Room.RoomComponent; }
        }
    }
}
