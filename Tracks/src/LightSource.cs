/*
 * A light placed on a room tile with an integer position, radius, intensity, colour and on/off
 * state. Create converts the world tile position into room-local coordinates and registers the
 * light with its room's LightMap. Changing X, Y, Radius or IsActive tells the map to recompute
 * visibility. Intensity and Color only change the stored value, since the map reads them again on
 * every draw. Destroy unregisters the light only if Create ran.
 */
using UnityEngine;

public class LightSource : MonoBehaviour
{
    [SerializeField]
    private int _x;
    public int X
    {
        get { return _x; }
        set
        {
            // Only a real change is reported, and only once Create has set lightMap.
            if (_x != value && lightMap != null)
            {
                lightMap.LightChanged();
            }
            _x = value;
        }
    }

    [SerializeField]
    private int _y;
    public int Y
    {
        get { return _y; }
        set
        {
            if (_y != value && lightMap != null)
            {
                lightMap.LightChanged();
            }
            _y = value;
        }
    }

    [SerializeField]
    private int _radius = 2;
    public int Radius
    {
        get { return _radius; }
        set
        {
            if (_radius != value && lightMap != null)
            {
                lightMap.LightChanged();
            }
            _radius = value;
        }
    }

    /// <summary>
    /// No change notice is needed, because LightMap.Draw reads this value on every tick.
    /// </summary>
    [SerializeField]
    private float _intensity = 1;
    public float Intensity
    {
        get { return _intensity; }
        set
        {
            _intensity = value;
        }
    }

    [SerializeField]
    private Color _color = new Color(1, 1, 1, 1);
    public Color Color
    {
        get { return _color; }
        set
        {
            _color = value;
        }
    }

    [SerializeField]
    private bool _active = true;
    public bool IsActive
    {
        get { return _active; }
        set
        {
            if (_active != value && lightMap != null)
            {
                lightMap.LightChanged();
            }
            _active = value;
        }
    }

    public bool IsCreated
    {
        get;
        private set;
    }

    private Room owningRoom;
    private LightMap lightMap;

    public void Create(Core.Point tilePosition, World.Interfaces.IRoom owningRoom)
    {
        Core.Point roomPosition = Core.Utility.Position.ToTilePositionFromRoom(owningRoom.RoomID.Data.Index);
        // Subtracting the room's origin tile gives coordinates local to the room's LightMap.
        // lightMap is still unset here, so no change is reported; Register marks the map dirty
        // instead.
        this.X = tilePosition.X - roomPosition.X;
        this.Y = tilePosition.Y - roomPosition.Y;

        this.owningRoom = owningRoom as Room;
        this.lightMap = this.owningRoom.LightMap;
        this.lightMap.Register(this);
        IsCreated = true;
    }

    public void Destroy()
    {
        // The guard means a second call, or a call without Create, does nothing.
        if (IsCreated)
        {
            // World created LightSource
            owningRoom.LightMap.Unregister(this);
            IsCreated = false;
        }
    }
}
