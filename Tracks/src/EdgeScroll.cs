/*
 * Turns one room edge into a scroll trigger. CreateVisuals stretches a collider along the edge
 * named by Direction and records whether the target zone is overworld. Between EnterTransitionEnd
 * and PreExitBegin, Tick checks the collider: if no world transition is active and the collision
 * manager rejects the collider at its own position, Tick gives the linked object a landing point
 * and changes room.
 */
using Core;
using Core.Collision;
using UnityEngine;
using World.Interfaces;
using World.Settings;

public class EdgeScroll : PrefabListItem, IUpdatable, IRoomObjectTransitions, IEdgeScroll
	{

	#region Editor
	public override global::World.ObjectType Type
		{
		get { return global::World.ObjectType.EdgeScroll; }
		}
	#endregion

	#region IUpdatable Members
	public int UpdateOrder { get { return Core.Constants.UpdateOrder.EdgeScroll; } }
	#endregion

	#region IStartup Members

	public int StartOrder { get { return Core.Constants.StartupOrder.EdgeScroll; } }

	#endregion

	#region Data

	[SerializeField] RectCollider _collider;
	[SerializeField] Position2D _position2D;

	#endregion

	#region Implementation

	public ITransportationObject Me { get; set; }
	public ITransportationObject LinkedObject { get; set; }

	/// <summary>
	/// CreateVisuals reads Direction, RoomWidth and RoomHeight, so they must be set before it runs.
	/// </summary>
	public Direction Direction { get; set; }
	public int RoomWidth { get; set; }
	public int RoomHeight { get; set; }


	public void Initialize()
		{
		}

	public void Cleanup()
		{
		}

	public Transform Transform
		{
			get { return transform; }
		}

	public void CreateVisuals(Core.Point tilePosition, IRoom owningRoom)
		{
		_position2D.TilePosition = tilePosition;

		switch (Direction)
			{
			case Direction.Right:
			// Side edges take the room's full height and keep the collider's own width, while top
			// and bottom edges take the full width.
			_collider.Height = RoomHeight;
			// Moves the strip flush to the right border: with RoomWidth 256 and a collider 16
			// wide, the origin shifts by 240.
			_position2D.Position += new Vector2(RoomWidth - _collider.Width, 0);
			break;
			case Direction.Up:
			_collider.Width = RoomWidth;
			_position2D.Position += new Vector2(0, 0);
			break;
			case Direction.Left:
			_collider.Height = RoomHeight;
			_position2D.Position += new Vector2(0, 0);
			break;
			case Direction.Down:
			_collider.Width = RoomWidth;
			_position2D.Position += new Vector2(0, RoomHeight - _collider.Height);
			break;
			default:
			throw new EnumException(Direction);
			}
		// Me and its target room data must be set beforehand, and upper-casing lets the zone name
		// match regardless of case.
		isOverworld = Me.Target.RoomID.Data.Floor.Zone.Name.ToUpper().Contains("EASTERN") ||
					  Me.Target.RoomID.Data.Floor.Zone.Name.ToUpper().Contains("WESTERN") ||
					  Me.Target.RoomID.Data.Floor.Zone.Name.ToUpper().Contains("SWAMP");
		}

	public void DestroyVisuals(IRoom owningRoom)
		{
		}

	#region Room Object
		bool isOverworld;
		public void EnterTransitionBegin()
			{
			}

		public void EnterTransitionTick(float f)
			{
			}

		public void EnterTransitionEnd()
			{
			// Pairs with PreExitBegin, which unregisters the collider and removes this object from
			// updates in reverse order.
			UpdateManager.Add(this);
			_collider.Register();
			}

		public void PreExitBegin()
			{
			_collider.Unregister();
			UpdateManager.Remove(this);
			}

		public void PreExitTick(float f)
			{
			}

		public void PreExitEnd()
			{
			}

		public void ExitTransitionBegin()
			{
			}

		public void ExitTransitionTick(float f)
			{
			}

		public void ExitTransitionEnd()
		{
		// This runs once the exit transition completes and uses the flag stored in CreateVisuals,
		// so health of 2 or less while overworld triggers the cutscene.
		if (isOverworld && Services.Player.Health <= 2)
		{
			Services.CutsceneManager.Trigger(17);
		}
	}

		#region Updatable Members

		public void Tick()
			{
			// While any room change is in progress the strip does nothing, so one crossing does
			// not start a second change.
			if (Services.World.TransitionActive)
				return;

			if (!CollisionManager.CanColliderBeHere(_collider, _collider.Position))
				{
				var translation = Core.Utility.Position.GetVectorFromDirection(Direction);
				// Steps one unit past the strip's origin in the scroll direction, and the landing
				// point is measured from there.
				var newOrigin = _position2D.Position + translation;
				
				Vector2 linkedPosition;
				var playerFeet = Services.Player.Character.FeetPosition;

				// The player keeps their coordinate along the edge and is pushed across the seam.
				// Right and Down add three-quarters of a tile, Left and Up a quarter. With a
				// 16-unit tile and unit translation, Right gives +12 and Left gives -4.
				switch (Direction)
					{
					case Direction.Right:
						linkedPosition = new Vector2
							{
							x = newOrigin.x + (translation.x*Core.Constants.Tile.Width*1.5f/2f),
							y = playerFeet.y
							};
					break;
					case Direction.Left:
						linkedPosition = new Vector2
							{
							x = newOrigin.x + (translation.x*Core.Constants.Tile.Width/2f/2f),
							y = playerFeet.y
							};
						break;
					case Direction.Up:
						linkedPosition = new Vector2
							{
							x = playerFeet.x,
							y = newOrigin.y + (translation.y*Core.Constants.Tile.Height/2f/2f)
							};
						break;
					case Direction.Down:
						linkedPosition = new Vector2
							{
							x = playerFeet.x,
							y = newOrigin.y + (translation.y*Core.Constants.Tile.Height*1.5f/2f)
							};
					break;
					default:
						throw new EnumException(Direction);
					}

				// The linked object receives the player's current feet and the landing point
				// before ChangeRoom runs with this object as the source.
				LinkedObject.SetEdgeScrollPosition(playerFeet, linkedPosition);
				Services.World.ChangeRoom(Me);
				}
			}

		public void LateTick()
			{
			}

		#endregion

	#endregion

	#endregion
	}
