using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Core.Collision;
using UnityEngine;
using World.Settings;
using G = Core.Collision.CollisionGroups;

/// <summary>
/// The prefabs of the World scene, kept inactive: one for each ObjectType that a class of the
/// game places (a room, an edge scroll, the player spawn with the player, every object and enemy),
/// and the wall shadows. The prefabs their fields name are made by Builder.Fill.
/// </summary>
public static class Prefabs
{
	public static PrefabListItem[] All(Builder b)
	{
		var items = new Dictionary<World.ObjectType, PrefabListItem>();
		var types = typeof(Services).Assembly.GetTypes().Concat(typeof(PrefabListItem).Assembly.GetTypes())
			.Where(t => t.IsSubclassOf(typeof(PrefabListItem)) && !t.IsAbstract);
		foreach(var type in types)
		{
			var item = (PrefabListItem)b.Obj(type.Name, null, false).AddComponent(type);
			if(typeof(Enemy).IsAssignableFrom(type) || type == typeof(Bomb) || type == typeof(Block))
				Body(b, item);
			if(type == typeof(PlayerSpawn))
				Builder.Set(item, "_playerPrefab", Player(b));
			if(item is EdgeScroll)
				Builder.Add<RectCollider>(item.gameObject, "_width", 0.5f, "_height", 0.5f, "_collisionGroupTags", new G[0], "_collidesWithGroupTags", new[] { G.TransitionTriggerer });
			b.Fill(item);
			if(item is Fishbunjin) // his jump's height rises to the top and falls back to the ground
				Builder.Set(item, "_jumpHeightCurve", new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(0.5f, 1f), new Keyframe(1f, 0f)));
			if(item.Type == World.ObjectType.Oldman) // his body, a tile, is centred on him, where he stands
				((RectCollider)Builder.Get(item, "_bodyCollider")).transform.localPosition = new Vector3(-0.5f, 0.5f);
			if(item is TheLichousTurnip) // three orbs on the orbs' parent; the glow animates
			{
				Builder.Set(item, "_orbs", Enumerable.Range(0, 3).Select(i => b.Child<UnityEngine.ParticleSystem>("Orb" + i, ((Transform)Builder.Get(item, "_orbParent")).gameObject)).ToArray());
				Builder.Add<Animation>(((MeshRenderer)Builder.Get(item, "_glowRenderer")).gameObject);
			}
			if(item is Door || item is CutTrigger)
				((RectCollider)Builder.Get(item, "_collider")).ChangeTags(item is Door ? new[] { G.Door } : new G[0], new[] { G.Player });
			Groups(b, item);
			Containers(b, item);
			foreach(var map in item.GetComponentsInChildren<LightMap>(true))
				Builder.Add<MeshRenderer>(map.gameObject);
			if(!items.ContainsKey(item.Type))
				items.Add(item.Type, item);
		}
		// A prefab that an item's field names is the level's own prefab of that class.
		var own = items.Values.ToDictionary(i => i.GetType());
		foreach(var item in own.Values)
			for(var type = item.GetType(); type != typeof(MonoBehaviour); type = type.BaseType)
				foreach(var field in type.GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.DeclaredOnly).Where(f => f.Name.EndsWith("Prefab") && own.ContainsKey(f.FieldType)))
					field.SetValue(item, own[field.FieldType]);
		return items.Values.ToArray();
	}

	/// <summary>
	/// What an enemy's, a bomb's, a block's or a projectile's collider is and collides with, by the
	/// field holding it ("Class._field" before "_field"); the enemy's body is the Character's.
	/// </summary>
	static readonly Dictionary<string, G[][]> Tagging = new Dictionary<string, G[][]>
	{
		{ "_bodyCollider", Tags(new[] { G.Enemy }, G.Player, G.HurtBox, G.Wall, G.PushBlock, G.IceBlock, G.Torch, G.Solid, G.Crystal, G.LockedDoor, G.Bomb, G.zSolidForEnemyAndBlocks) },
		{ "OldMan._bodyCollider", Tags(new[] { G.Enemy, G.Solid }, G.PlayerAttacks, G.IceBullet, G.Bomb) },
		{ "FlopFlop._attackCollider", Tags(new[] { G.Enemy }, G.Player) },
		{ "_attackCollider", Tags(new[] { G.EnemyAttacks }, G.Player, G.Bomb) },
		{ "_damageBox", Tags(new[] { G.EnemyAttacks }, G.Player) },
		{ "_reserver", Tags(new[] { G.Reserver }) },
		{ "_hurtBox", Tags(new[] { G.Enemy }) },
		{ "Bomb._collider", Tags(new[] { G.Bomb, G.Pushable }, G.PlayerAttacks, G.Bomb, G.FireBasin) },
		{ "Bomb._explosionCollider", Tags(new[] { G.Bomb }, G.zCharacters, G.Bomb, G.BombWall) },
		{ "Block._collider", Tags(new[] { G.Solid }) },
		{ "Projectile._collider", Tags(new[] { G.EnemyAttacks }, G.Player, G.Wall, G.Solid) },
	};

	static G[][] Tags(G[] groups, params G[] collidesWith)
	{
		return new[] { groups, collidesWith };
	}

	/// <summary>
	/// Gives the item its Position2D and, for an enemy, its Character with the body collider (the
	/// player's size) on a child; every other collider it names (but the hurt box of a blockable
	/// enemy that is no boss, whose body takes the hits it blocks) goes on a child of its own (a
	/// bomb's body one deeper: enemies take a Bomb-group collider whose parent is a Bomb for its explosion),
	/// and so do those of the projectiles and prefabs it names, which are made here first; its
	/// sounds have a clip.
	/// </summary>
	static void Body(Builder b, Component item)
	{
		Builder.Add<Position2D>(item.gameObject);
		if(item is Enemy)
		{
			var body = Collider(b, b.Obj("BodyCollider", item.gameObject), "_bodyCollider", null);
			Builder.Set(body, "_width", 0.75f, "_height", 0.5f);
			b.Fill(Builder.Add<Character>(item.gameObject, "_bodyCollider", body));
		}
		for(var type = item.GetType(); type != typeof(MonoBehaviour); type = type.BaseType)
			foreach(var field in type.GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				if(field.FieldType == typeof(RectCollider) && (field.Name != "_hurtBox" || !(item is IBlockableEnemy) || item is IBoss))
					field.SetValue(item, Collider(b, b.Obj(field.Name.TrimStart('_'), item is Bomb && field.Name == "_collider" ? b.Obj("Body", item.gameObject) : item.gameObject), field.Name, type.Name));
				else if(field.FieldType == typeof(AudioSource[]) || field.FieldType == typeof(AudioSource))
				{
					var sound = b.Child<AudioSource>(field.Name.TrimStart('_'), item.gameObject);
					sound.clip = new AudioClip { length = 0.5f };
					field.SetValue(item, field.FieldType == typeof(AudioSource) ? (object)sound : new[] { sound });
				}
				else if(typeof(Projectile).IsAssignableFrom(field.FieldType) || field.FieldType == typeof(Bomb) || field.FieldType == typeof(Block) || typeof(Enemy).IsAssignableFrom(field.FieldType))
				{
					var prefab = (Component)b.Obj(field.Name.TrimStart('_'), null, false).AddComponent(field.FieldType);
					Body(b, prefab);
					field.SetValue(item, b.Fill(prefab));
				}
		// a projectile's collider, half a tile wide, is centred on the point it flies from
		if(item is Projectile)
		{
			var collider = (RectCollider)Builder.Get(item, "_collider");
			Builder.Set(collider, "_width", 0.5f, "_height", 0.5f);
			collider.transform.localPosition = new Vector3(-0.25f, 0.25f);
		}
	}

	static RectCollider Collider(Builder b, GameObject go, string field, string owner)
	{
		if(go.GetComponent<Position2D>() == null)
			Builder.Add<Position2D>(go);
		var groups = Tagging.ContainsKey(owner + "." + field) ? Tagging[owner + "." + field] : Tagging.ContainsKey(field) ? Tagging[field] : Tags(new G[0]);
		return Builder.Add<RectCollider>(go, "_collisionGroupTags", groups[0], "_collidesWithGroupTags", groups[1]);
	}

	/// <summary>
	/// The player: its body collider (centred on the feet, which Constants.Player's FeetOffset
	/// puts at the collider's centre), the "Stick" and the "Sword" with their attack colliders, the
	/// wands with their bullets, and the portal block tool with the block.
	/// </summary>
	static Player Player(Builder b)
	{
		var player = b.Obj("Player", null, false);
		Builder.Add<Position2D>(player);
		b.Fill(Builder.Add<Character>(player, "_bodyCollider", Collider(b, "BodyCollider", player, 0.75f, 0.5f,
			new[] { G.Player, G.HurtBox, G.PressurePadTriggerer, G.TransitionTriggerer },
			G.Wall, G.PushBlock, G.IceBlock, G.LockedDoor, G.Crystal, G.Torch, G.Solid, G.BombWall, G.Reserver)));
		var target = b.Obj("TeleportTarget", null, false);
		Builder.Add<TeleportTarget>(target, "_collider", Collider(b, "Collider", target, 1f, 1f, null, G.Player, G.Enemy, G.IceBullet, G.PushblockReserver, G.EnemyOnlyReserver));
		b.Fill(target.GetComponent<TeleportTarget>());
		Containers(b, target.transform);
		return b.Fill(Builder.Add<Player>(player, "_stick", Weapon<Stick>(b, player, "Stick", ETool.Stick), "_fireSword", Weapon<MeleeWeapon>(b, player, "Sword", ETool.FireSword),
			"_iceWand", Tool<Wand>(b, player, ETool.IceWand, "_bulletPrefab", Bullet<IceBullet>(b, G.Enemy, G.Wall, G.PushBlock, G.Torch, G.TeleportTarget, G.Solid, G.Crystal, G.LockedDoor)),
			"_teleportWand", Tool<Wand>(b, player, ETool.TeleportWand, "_bulletPrefab", Bullet<TeleportWandBullet>(b, G.Enemy, G.Wall, G.PushBlock, G.TeleportTarget, G.Solid, G.Crystal, G.LockedDoor)),
			"_teleportTarget", Tool<TeleportWandTarget>(b, player, ETool.TeleportWand, "_targetPrefab", target.GetComponent<TeleportTarget>())));
	}

	static T Tool<T>(Builder b, GameObject player, ETool tool, params object[] fields) where T : Tool
	{
		return b.Fill(b.Child<T>(tool.ToString(), player, fields.Concat(new object[] { "_tool", tool }).ToArray()));
	}

	static T Weapon<T>(Builder b, GameObject player, string name, ETool tool) where T : MeleeWeapon
	{
		var weapon = b.Obj(name, player);
		return Builder.Add<T>(weapon, "_tool", tool, "_attackCollider", Collider(b, "AttackCollider", weapon, 1f, 1f, new[] { G.PlayerAttacks },
			G.Enemy, G.Torch, G.FireBasin, G.IceMirror, G.PushBlock, G.Crystal));
	}

	static T Bullet<T>(Builder b, params G[] with) where T : Projectile
	{
		var bullet = b.Obj(typeof(T).Name, null, false);
		return b.Fill(Builder.Add<T>(bullet, "_collider", Collider(b, "Collider", bullet, 0.5f, 0.5f, new[] { typeof(T) == typeof(IceBullet) ? G.IceBullet : G.TeleportBullet }, with)));
	}

	static RectCollider Collider(Builder b, string name, GameObject parent, float width, float height, G[] groups, params G[] with)
	{
		return b.Child<RectCollider>(name, parent, "_width", width, "_height", height, "_collisionGroupTags", groups ?? new G[0], "_collidesWithGroupTags", with);
	}

	/// <summary>
	/// The "Collider" and "Reserver" that Pushable finds in its container.
	/// </summary>
	static void Containers(Builder b, Component item)
	{
		foreach(var pushable in item.GetComponentsInChildren<Pushable>(true))
			foreach(var name in new[] { "Collider", "Reserver" })
				b.Child<RectCollider>(name, (GameObject)Builder.Get(pushable, "_containerPrefab"));
	}

	/// <summary>
	/// The collision groups of the room objects' colliders: the component, its collider field, the
	/// groups the collider is in and the groups it collides with.
	/// </summary>
	static readonly (System.Type type, string field, G[] groups, G[] with)[] RoomObjects =
	{
		(typeof(Door), "_lockCollider", new[] { G.LockedDoor }, new G[0]),
		(typeof(NewStair), "_collider", new[] { G.Stair }, new[] { G.Player }),
		(typeof(Chest), "_collider", new[] { G.Solid }, new[] { G.PlayerAttacks }),
		(typeof(Gate), "_collider", new[] { G.Solid }, new G[0]),
		(typeof(Sign), "_collider", new[] { G.Solid }, new G[0]),
		(typeof(TriggerPad), "_collider", new[] { G.PressurePad }, new[] { G.PressurePadTriggerer }),
		(typeof(FireBasin), "_triggerCollider", new[] { G.FireBasin }, new[] { G.PlayerAttacks }),
		(typeof(Crystal), "_collider", new[] { G.Crystal }, new[] { G.PlayerAttacks }),
		(typeof(Block), "_collider", new[] { G.Solid }, new G[0]),
		(typeof(Statue), "_collider", new[] { G.Solid }, new G[0]),
		(typeof(Tree), "_collider", new[] { G.Solid }, new G[0]),
		(typeof(Mirror), "_collider", new[] { G.Mirror }, new G[0]),
	};

	/// <summary>
	/// The collision groups of the prefabs' own colliders: the hearts enemies and ice blocks drop
	/// (picked up by the player or its weapon), walls, push blocks (frozen by the ice bullet), an
	/// enemy's body (a Character, which Enemy finds on itself) and torches (lit by a burning
	/// weapon, put out by the ice bullet; with the light and glow they find on themselves).
	/// </summary>
	static void Groups(Builder b, PrefabListItem item)
	{
		foreach(var c in RoomObjects.Where(e => e.type.IsInstanceOfType(item)))
			Builder.Set(Builder.Get(item, c.field), "_collisionGroupTags", c.groups, "_collidesWithGroupTags", c.with);
		if(item is Enemy || item is PushBlock)
			Builder.Set(Builder.Get(Builder.Get(item, "_heartPrefab"), "_collider"), "_collisionGroupTags", new G[0], "_collidesWithGroupTags", new[] { G.Player, G.PlayerAttacks });
		if(item is MechaItan) // his hurt box takes bomb blasts alone
			Builder.Set(Builder.Get(item, "_hurtBox"), "_collisionGroupTags", new G[0], "_collidesWithGroupTags", new[] { G.Bomb });
		if(item is Wall)
			Builder.Set(Builder.Get(item, "_collider"), "_collisionGroupTags", new[] { G.Wall }, "_collidesWithGroupTags", new G[0]);
		else if(item is PushBlock)
			Builder.Set(Builder.Get(item, "_collider"), "_collisionGroupTags", new G[0], "_collidesWithGroupTags", new[] { G.IceBullet });
		else if(item is Enemy && item.GetComponent<Character>() == null)
			Builder.Add<Character>(item.gameObject, "_bodyCollider", Collider(b, "BodyCollider", item.gameObject, 0.75f, 0.5f, new[] { G.Enemy },
				G.Player, G.Wall, G.PushBlock, G.IceBlock, G.Torch, G.Solid, G.Crystal, G.LockedDoor));
		else if(item.Type == World.ObjectType.TriggerTorch)
		{
			b.Fill(Builder.Add<LightSource>(item.gameObject));
			Builder.Add<Animation>(item.gameObject);
			Builder.Set(Builder.Get(item, "_triggerCollider"), "_collisionGroupTags", new[] { G.Torch }, "_collidesWithGroupTags", new[] { G.PlayerAttacks, G.IceBullet });
		}
	}

	public static World.WallShadowMap WallShadows(Builder b)
	{
		var map = (World.WallShadowMap)Assets.Create(typeof(World.WallShadowMap), "WallShadowMap");
		foreach(var name in new[] { "_lShape", "_horizontalEdge", "_verticalEdge", "_box", "_horizontal", "_vertical" })
			Builder.Set(map, name, b.Obj(name.TrimStart('_'), null, false).transform);
		return map;
	}
}
