using UnityEngine;
using Core.Utility;
using static Core.Constants;
using Input;
using World;

/// <summary>
/// The in-game map of the floor's explored rooms, opened with the map button.
/// It opens in play while the profile holds a map, stops the game through Pauser.Map and draws the
/// floor's map tiles, one pixel a tile, for each room part the profile has explored and for the
/// player's room in its own colour; the button closes it again. Each room the player enters is
/// explored.
/// </summary>
public class Map : MonoBehaviour
{
	[SerializeField]
	Renderer _renderer;
	[SerializeField]
	Color _tileColor = Color.white;
	[SerializeField]
	Color _playerRoomColor = new Color(1f, 0f, 0f, 1f);

	Texture2D texture;
	World.Interfaces.IRoomID exploredRoom;

	/// <summary>
	/// While set, the map does not open.
	/// </summary>
	public bool IsLocked { get; set; }

	void Start()
	{
		Misc.SetActiveRecursively(_renderer.gameObject, false);
		Manager.Bind("Map", OnMap, Layer.Game | Layer.Map);
	}

	void Update()
	{
		if (Services.World != null && Services.World.ActiveRoomID != null && Services.World.ActiveRoomID != exploredRoom)
		{
			exploredRoom = Services.World.ActiveRoomID;
			Profile.ActiveProfile.ExploreRoom(exploredRoom.Data);
		}
	}

	void OnMap(InputAction action)
	{
		if (action != InputAction.Pressed)
		{
			return;
		}
		if (_renderer.gameObject.active)
		{
			Misc.SetActiveRecursively(_renderer.gameObject, false);
			Pauser.Game();
		}
		else if (!IsLocked && Profile.ActiveProfile.NumMaps > 0)
		{
			Draw();
			Misc.SetActiveRecursively(_renderer.gameObject, true);
			Pauser.Map();
		}
	}

	void Draw()
	{
		var floor = (World.Implementations.Floor)Services.World.ActiveFloor;
		RoomSetupData here = Services.World.ActiveRoomID.Data;
		if (texture == null)
		{
			texture = new Texture2D(153, 117, TextureFormat.ARGB32, false);
			texture.filterMode = FilterMode.Point;
			_renderer.material.mainTexture = texture;
		}
		texture.SetPixels(0, 0, 153, 117, new Color[153 * 117]);
		foreach (World.Implementations.Room room in floor.Rooms)
		{
			if (room == null)
			{
				continue;
			}
			RoomSetupData data = room.Data;
			for (int x = data.Index.X; x < data.Index.X + data.Width / NumTilesInRoomX; x++)
			{
				for (int y = data.Index.Y; y < data.Index.Y + data.Height / NumTilesInRoomY; y++)
				{
					if (data == here || Profile.ActiveProfile.IsRoomExplored(floor.Zone.Name, floor.Index, x, y))
					{
						DrawRoomPart(floor.MapTiles, x, y, data == here ? _playerRoomColor : _tileColor);
					}
				}
			}
		}
		texture.Apply();
	}

	/// <summary>
	/// One 17 by 13 part of a room, read where Floor.CreateMapTiles put its tiles (one room in
	/// from the edges, the tile rows turned over); the texture's rows run up as the tiles' do.
	/// </summary>
	void DrawRoomPart(MapTile[,] tiles, int roomX, int roomY, Color color)
	{
		Color[] block = new Color[NumTilesInRoomX * NumTilesInRoomY];
		for (int j = 0; j < NumTilesInRoomY; j++)
		{
			for (int i = 0; i < NumTilesInRoomX; i++)
			{
				if (tiles[(roomX + 1) * NumTilesInRoomX + i + 1, 117 - (roomY + 1) * NumTilesInRoomY - j] != MapTile.Null)
				{
					block[j * NumTilesInRoomX + i] = color;
				}
			}
		}
		texture.SetPixels((roomX + 1) * NumTilesInRoomX + 1, (roomY + 1) * NumTilesInRoomY - 1, NumTilesInRoomX, NumTilesInRoomY, block);
	}
}
