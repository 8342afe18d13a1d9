using System.Collections.Generic;
using System.Linq;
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
