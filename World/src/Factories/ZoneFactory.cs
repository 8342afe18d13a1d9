/*
 * Collects the floor files of one zone and builds them into a Zone. All AddFloor calls must come
 * before Build. Build creates one FloorFactory per file in the order added and builds every floor.
 * Only after that does it link stairs across all floor factories, so each floor exists before any
 * stair is linked. The indexer and enumeration read floorFactories, which is filled only by Build.
 */
namespace World.Factories
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using Construction;
	using Implementations;
	using Interfaces;
	using Parser = Construction.Parser;
	using Settings;
	using Zone = Implementations.Zone;
	using EnumException = Core.EnumException;

	internal class ZoneFactory : IEquatable<ZoneFactory>, IEnumerable<FloorFactory>
	{
		private WorldFactory				worldFactory;
		private Parser						levelParser;
		private PrefabList					prefabList;
		private WallShadowMap				wallShadowMap;
		private List<InternalCustomTextAsset>			floorFiles;
		private FloorFactory[]				floorFactories;
		private static readonly char[]		Numbers = new char[] { '0', '1', '2', '3', '4', '5', '6', '7', '8', '9' };

		internal ZoneFactory(string name, WorldFactory worldFactory, Parser levelParser, PrefabList prefabList, WallShadowMap wallShadowMap)
		{
			this.Name = name;
			this.worldFactory = worldFactory;
			this.levelParser = levelParser;
			this.prefabList = prefabList;
			this.wallShadowMap = wallShadowMap;
			this.floorFiles = new List<InternalCustomTextAsset>();
		}
		
		public string								Name { get; private set; }
		public FloorFactory		this[int floorIndex] { get { return this.floorFactories[floorIndex]; } }
		
		public void AddFloor(InternalCustomTextAsset floor) { this.floorFiles.Add(floor); }

		/// <remarks>
		/// Assumes the floorfiles all have the name format 'zonename_floor#'. (Case sensitive)
		/// </remarks>
		internal Zone Build(List<ITriggerUnlocked> listOfUnlockedTriggers, IProfile profile)
		{
			this.floorFactories = new FloorFactory[this.floorFiles.Count];
			Floor[] floors = new Floor[this.floorFactories.Length];

			// Finish building all floors, then do stairs
			for (int i = 0; i < this.floorFactories.Length; i++)
			{
				// The loop index goes to each FloorFactory, so the order of the AddFloor calls
				// fixes which index each file gets.
				this.floorFactories[i] = new FloorFactory(this.worldFactory, this, this.levelParser, this.prefabList, this.wallShadowMap, this.floorFiles[i], i);
				floors[i] = this.floorFactories[i].Build(listOfUnlockedTriggers, profile);
			}

			foreach (FloorFactory floor in this.floorFactories)
			{
				floor.LinkStairs(this.floorFactories);
			}

			return new Zone(Name, floors);
		}

		/// <summary>
		/// Equality and hashing use Name only, so two factories with the same zone name are equal.
		/// </summary>
		public override bool Equals(object obj)				{ return obj is ZoneFactory && Equals((ZoneFactory)obj); }
		public override int GetHashCode()					{ return Name.GetHashCode(); }
		public bool Equals(ZoneFactory other)				{ return other != null && Name == other.Name; }
		/// <summary>
		/// Yields the factories made by Build; before Build the array is null and enumeration
		/// throws once it starts.
		/// </summary>
		public IEnumerator<FloorFactory> GetEnumerator()	{ foreach(FloorFactory floor in this.floorFactories) { yield return floor; } }
		IEnumerator IEnumerable.GetEnumerator()				{ return GetEnumerator(); }
	}
}
