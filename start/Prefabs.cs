using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Core.Collision;
using UnityEngine;
using World.Settings;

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
			b.Fill(item);
			foreach(var pushable in item.GetComponentsInChildren<Pushable>(true))
				foreach(var name in new[] { "Collider", "Reserver" })
					b.Child<Core.Collision.RectCollider>(name, (GameObject)Builder.Get(pushable, "_containerPrefab"));
			foreach(var map in item.GetComponentsInChildren<LightMap>(true))
				Builder.Add<MeshRenderer>(map.gameObject);
			if(!items.ContainsKey(item.Type))
				items.Add(item.Type, item);
		}
		return items.Values.ToArray();
	}

	/// <summary>
	/// What an enemy's, a bomb's, a block's or a projectile's collider is and collides with, by the
	/// field holding it ("Class._field" before "_field"); the enemy's body is the Character's.
	/// </summary>
	static readonly Dictionary<string, CollisionGroups[][]> Groups = new Dictionary<string, CollisionGroups[][]>
	{
		{ "_bodyCollider", G(new[] { CollisionGroups.Enemy }, CollisionGroups.zCharacters, CollisionGroups.zSolidObjects, CollisionGroups.zSolidForEnemyAndBlocks, CollisionGroups.IceBullet) },
		{ "_attackCollider", G(new[] { CollisionGroups.EnemyAttacks }, CollisionGroups.Player, CollisionGroups.Bomb) },
		{ "_damageBox", G(new[] { CollisionGroups.EnemyAttacks }, CollisionGroups.Player) },
		{ "_reserver", G(new[] { CollisionGroups.Reserver }) },
		{ "_hurtBox", G(new CollisionGroups[0]) },
		{ "Bomb._collider", G(new[] { CollisionGroups.Bomb, CollisionGroups.Pushable }, CollisionGroups.PlayerAttacks, CollisionGroups.Bomb, CollisionGroups.FireBasin) },
		{ "Bomb._explosionCollider", G(new[] { CollisionGroups.Bomb }, CollisionGroups.zCharacters, CollisionGroups.Bomb, CollisionGroups.BombWall) },
		{ "Block._collider", G(new[] { CollisionGroups.Solid }) },
		{ "Projectile._collider", G(new[] { CollisionGroups.EnemyAttacks }, CollisionGroups.Player, CollisionGroups.Wall, CollisionGroups.Solid) },
	};

	static CollisionGroups[][] G(CollisionGroups[] groups, params CollisionGroups[] collidesWith)
	{
		return new[] { groups, collidesWith };
	}

	/// <summary>
	/// Gives the item its Position2D and, for an enemy, its Character with the body collider on a child;
	/// every other collider it names goes on a child of its own, and so do those of the projectiles
	/// and prefabs it names, which are made here first; its sounds have a clip.
	/// </summary>
	static void Body(Builder b, Component item)
	{
		Builder.Add<Position2D>(item.gameObject);
		if(item is Enemy)
			b.Fill(Builder.Add<Character>(item.gameObject, "_bodyCollider", Collider(b, b.Obj("BodyCollider", item.gameObject), "_bodyCollider", null)));
		for(var type = item.GetType(); type != typeof(MonoBehaviour); type = type.BaseType)
			foreach(var field in type.GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				if(field.FieldType == typeof(Core.Collision.RectCollider))
					field.SetValue(item, Collider(b, b.Obj(field.Name.TrimStart('_'), item.gameObject), field.Name, type.Name));
				else if(field.FieldType == typeof(AudioSource[]))
				{
					var sound = b.Child<AudioSource>(field.Name.TrimStart('_'), item.gameObject);
					sound.clip = new AudioClip { length = 0.5f };
					field.SetValue(item, new[] { sound });
				}
				else if(typeof(Projectile).IsAssignableFrom(field.FieldType) || field.FieldType == typeof(Bomb) || field.FieldType == typeof(Block) || typeof(Enemy).IsAssignableFrom(field.FieldType))
				{
					var prefab = (Component)b.Obj(field.Name.TrimStart('_'), null, false).AddComponent(field.FieldType);
					Body(b, prefab);
					field.SetValue(item, b.Fill(prefab));
				}
	}

	static Core.Collision.RectCollider Collider(Builder b, GameObject go, string field, string owner)
	{
		if(go.GetComponent<Position2D>() == null)
			Builder.Add<Position2D>(go);
		var groups = Groups.ContainsKey(owner + "." + field) ? Groups[owner + "." + field] : Groups.ContainsKey(field) ? Groups[field] : G(new CollisionGroups[0]);
		return Builder.Add<Core.Collision.RectCollider>(go, "_collisionGroupTags", groups[0], "_collidesWithGroupTags", groups[1]);
	}

	static Player Player(Builder b)
	{
		var player = b.Obj("Player", null, false);
		Builder.Add<Position2D>(player);
		b.Fill(Builder.Add<Character>(player));
		return b.Fill(Builder.Add<Player>(player, "_stick", Tool<Stick>(b, player, ETool.Stick), "_fireSword", Tool<MeleeWeapon>(b, player, ETool.FireSword),
			"_iceWand", Tool<Tool>(b, player, ETool.IceWand), "_teleportWand", Tool<Tool>(b, player, ETool.TeleportWand),
			"_teleportTarget", Tool<Tool>(b, player, ETool.TeleportWand)));
	}

	static T Tool<T>(Builder b, GameObject player, ETool tool) where T : Tool
	{
		return b.Fill(b.Child<T>(tool.ToString(), player, "_tool", tool));
	}

	public static World.WallShadowMap WallShadows(Builder b)
	{
		var map = (World.WallShadowMap)Assets.Create(typeof(World.WallShadowMap), "WallShadowMap");
		foreach(var name in new[] { "_lShape", "_horizontalEdge", "_verticalEdge", "_box", "_horizontal", "_vertical" })
			Builder.Set(map, name, b.Obj(name.TrimStart('_'), null, false).transform);
		return map;
	}
}
