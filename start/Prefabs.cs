using System.Collections.Generic;
using System.Linq;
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
			if(type.Name == "Torch")
			{
				Builder.Add<LightSource>(item.gameObject);
				Builder.Add<Animation>(item.gameObject);
			}
			if(type == typeof(PlayerSpawn))
				Builder.Set(item, "_playerPrefab", Player(b));
			b.Fill(item);
			Groups(item);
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

	static Player Player(Builder b)
	{
		var player = b.Obj("Player", null, false);
		Builder.Add<Position2D>(player);
		Groups(b.Fill(Builder.Add<Character>(player)));
		return b.Fill(Builder.Add<Player>(player, "_stick", Tool<Stick>(b, player, ETool.Stick), "_fireSword", Tool<MeleeWeapon>(b, player, ETool.FireSword),
			"_iceWand", Tool<Tool>(b, player, ETool.IceWand), "_teleportWand", Tool<Tool>(b, player, ETool.TeleportWand),
			"_teleportTarget", Tool<Tool>(b, player, ETool.TeleportWand)));
	}

	static T Tool<T>(Builder b, GameObject player, ETool tool) where T : Tool
	{
		return Groups(b.Fill(b.Child<T>(tool.ToString(), player, "_tool", tool)));
	}

	static CollisionGroups[] G(params CollisionGroups[] groups)
	{
		return groups;
	}

	/// <summary>
	/// The collision groups of the prefabs' colliders: the component, its collider field, the
	/// groups the collider is in and the groups it collides with.
	/// </summary>
	static readonly (System.Type type, string field, CollisionGroups[] groups, CollisionGroups[] with)[] Colliders =
	{
		(typeof(Character), "_bodyCollider", G(CollisionGroups.Player, CollisionGroups.PressurePadTriggerer), G(CollisionGroups.zSolidObjects)),
		(typeof(MeleeWeapon), "_attackCollider", G(CollisionGroups.PlayerAttacks), G(CollisionGroups.Enemy, CollisionGroups.Torch, CollisionGroups.FireBasin)),
		(typeof(Door), "_collider", G(CollisionGroups.Door), G(CollisionGroups.Player)),
		(typeof(Door), "_lockCollider", G(CollisionGroups.LockedDoor), G()),
		(typeof(NewStair), "_collider", G(CollisionGroups.Stair), G(CollisionGroups.Player)),
		(typeof(Chest), "_collider", G(CollisionGroups.Solid), G(CollisionGroups.PlayerAttacks)),
		(typeof(Gate), "_collider", G(CollisionGroups.Solid), G()),
		(typeof(Sign), "_collider", G(CollisionGroups.Solid), G()),
		(typeof(TriggerPad), "_collider", G(CollisionGroups.PressurePad), G(CollisionGroups.PressurePadTriggerer)),
		(typeof(FireBasin), "_triggerCollider", G(CollisionGroups.FireBasin), G(CollisionGroups.PlayerAttacks)),
		(Builder.Type("Torch"), "_triggerCollider", G(CollisionGroups.Torch), G(CollisionGroups.PlayerAttacks, CollisionGroups.IceBullet)),
		(typeof(Crystal), "_collider", G(CollisionGroups.Crystal), G(CollisionGroups.PlayerAttacks)),
		(typeof(CutTrigger), "_collider", G(), G(CollisionGroups.Player)),
		(typeof(Block), "_collider", G(CollisionGroups.Solid), G()),
		(typeof(Wall), "_collider", G(CollisionGroups.Wall), G()),
		(typeof(Statue), "_collider", G(CollisionGroups.Solid), G()),
		(typeof(Tree), "_collider", G(CollisionGroups.Solid), G()),
		(typeof(Mirror), "_collider", G(CollisionGroups.Mirror), G()),
		(typeof(Sand), "_collider", G(CollisionGroups.Sand), G()),
		(typeof(SpikeFloor), "_collider", G(CollisionGroups.SpikeFloor), G()),
	};

	static T Groups<T>(T c) where T : Component
	{
		foreach(var collider in Colliders.Where(e => e.type.IsInstanceOfType(c)))
			((RectCollider)Builder.Get(c, collider.field)).ChangeTags(collider.groups, collider.with);
		return c;
	}

	public static World.WallShadowMap WallShadows(Builder b)
	{
		var map = (World.WallShadowMap)Assets.Create(typeof(World.WallShadowMap), "WallShadowMap");
		foreach(var name in new[] { "_lShape", "_horizontalEdge", "_verticalEdge", "_box", "_horizontal", "_vertical" })
			Builder.Set(map, name, b.Obj(name.TrimStart('_'), null, false).transform);
		return map;
	}
}
