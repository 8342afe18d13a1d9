/*
 * Holds one room's layout data and manages the lifetime of its scene instance. The constructor
 * keeps the tile and decoration maps as given, creates a RoomID and writes it back into the setup
 * data, and setting Floor also updates the setup data. Create instantiates the prefab, names it
 * and hands the setup data to its IRoom component. Destroy tears that component down again, and
 * IsCreated only reflects whether the component is held, so Create and Destroy must alternate.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using Core;
using Core.Utility;
using Debug = UnityEngine.Debug;

using World.Interfaces;
using World.Implementations.RoomObjects;
using World.Settings;

namespace World.Implementations
{
	public class Room
	{
		private PrefabListItem roomPrefab;

		private Dictionary<Point, TileType> tileTypes;
		private Dictionary<Point, int> decorationTypes;

		private Floor floor;

		public Room(PrefabListItem roomPrefab, Dictionary<Point, TileType> tileTypes, Dictionary<Point, int> decorationTypes, RoomSetupData data)
		{
			this.roomPrefab = roomPrefab;
			this.tileTypes = tileTypes;
			this.decorationTypes = decorationTypes;
			this.Data = data;
			this.RoomID = new RoomID(this);
			this.Data.ID = this.RoomID;
		}

		public bool IsCreated { get { return this.RoomComponent != null; } }
		public RoomSetupData Data { get; private set; }
		public Floor Floor
		{
			get
			{
				return this.floor;
			}
			set
			{
				this.floor = value;
				this.Data.Floor = this.floor;
			}
		}
		public IRoom RoomComponent { get; private set; }
		public RoomID RoomID { get; private set; }

		public void Create()
		{
			if (this.IsCreated)
				throw new InvalidOperationException(string.Concat("Can't create the same room twice. (", this.RoomComponent.Transform.name, ")"));

			// The instantiated prefab is cast to IRoom, so the prefab has to implement that
			// interface for Create to succeed.
			this.RoomComponent = (IRoom)UnityEngine.Object.Instantiate(this.roomPrefab);
			this.RoomComponent.Transform.name = this.Data.Name;
			this.RoomComponent.Initialize(this.Data);
		}

		public void Destroy()
		{
			if (!this.IsCreated)
			{
				Debug.LogError("Can only destroy a room once.");
				return;
			}
			this.RoomComponent.Destroy();
			GameObject.Destroy(this.RoomComponent.Transform.gameObject);
			this.RoomComponent = null;
		}

		/// <summary>
		/// Only fills positions that have no entry yet; an existing tile type is never overwritten.
		/// </summary>
		public void SetTileTypeAt(Point tilePosition, TileType type)
		{
			if (!this.tileTypes.ContainsKey(tilePosition))
				this.tileTypes[tilePosition] = type;
		}

		public TileType GetTileTypeAt(Point tilePosition)
		{
			if (this.tileTypes.ContainsKey(tilePosition))
				return this.tileTypes[tilePosition];
			return TileType.None;
		}

		/// <summary>
		/// Positions without a decoration read as -1.
		/// </summary>
		public int GetDecorationTypeAt(Point tilePosition)
		{
			if (this.decorationTypes.ContainsKey(tilePosition))
				return this.decorationTypes[tilePosition];
			return -1;
		}

		/// <summary>
		/// Bounds are half-open: with the room's top-left tile at (20, 10) and Width 10, X from 20
		/// through 29 is inside and X 30 is not.
		/// </summary>
		internal bool InsideCurrentRoom(Point tilePosition)
		{
			var topLeft = this.Data.Index.ToTilePositionFromRoom();
			return
					tilePosition.X >= topLeft.X
				&&	tilePosition.X < topLeft.X + this.Data.Width
				&&	tilePosition.Y >= topLeft.Y
				&&	tilePosition.Y < topLeft.Y + this.Data.Height;
		}

		internal bool InsideCurrentRoom(Vector2 worldPosition)
		{
			return this.InsideCurrentRoom(worldPosition.ToTilePosition());
		}
	}
}
