namespace World.Implementations
{
	using System;
	using System.Collections.Generic;
	using UnityEngine;
	using Core;
	using Interfaces;
	
	/// <summary>
	///   Class with functionality for the whole(all objects together) of a trigger group.
	///   Examples of trigger groups are: two torches A and B, B is part of trigger group 1, A is part of trigger group 1 and 2
	///   Trigger group 1 consists of locked doors 1 and 2, 2 consists of locked door 3
	/// </summary>
	public class TriggerGroup : ITriggerGroup
	{
		private List<ITriggerObject>	triggerObjects;
		private List<GameObject>		portalObjects;
		private List<Trigger>			triggers;
		private List<TriggerGroup>		connectedGroups;
		private bool					bomb;
		
		/// <summary>
		/// alreadyUnlocked only seeds IsAllTriggersOn; the group still starts with no triggers,
		/// objects or connected groups.
		/// </summary>
		internal TriggerGroup(int groupID, bool alreadyUnlocked, bool bomb = false)
		{
			this.triggers = new List<Trigger>();
			this.triggerObjects = new List<ITriggerObject>();
			this.portalObjects = new List<GameObject>();
			this.connectedGroups = new List<TriggerGroup>();
			
			this.GroupID = groupID;
			this.bomb = bomb;
			
			if (alreadyUnlocked)
			{
				this.IsAllTriggersOn = true;
			}
			else
			{
				this.IsAllTriggersOn = false;
			}
		}
		
		/// <summary>Gets the RoomID of the top-left most room this triggergroup is present in.</summary>
		public IRoomID				RoomID { get; internal set; }
		/// <summary>Gets a value indicating whether all triggers in this group are activated.</summary>
		public bool					IsAllTriggersOn { get; internal set; }
		/// <summary>Indicates whether this group has linked gates.</summary>
		public bool					HaveLinkedGates { get; internal set; }
		/// <summary>Indicates whether this trigger group is part of monster related dor.</summary>
		internal bool				IsMonsterGroup { get { return GroupID == Core.Constants.Triggers.MonsterDoor; } }
		/// <summary>Gets the group ID of this trigger group.</summary>
		/// <remarks>Trigger groups with the same group ID trigger eachother.</remarks>
		public int					GroupID { get; private set; }

		private AllTriggerEvent		allTriggersActivated;
		/// <summary>Event occurs when all triggers in this group are activated.</summary>
		public event AllTriggerEvent				AllTriggersActivated
		{
			add { this.allTriggersActivated += value; }
			remove { this.allTriggersActivated -= value; }
		}
		
		private AllTriggerEvent		resetTriggers;
		/// <summary>Event occurs when the triggers in this group are reset.</summary>
		public event AllTriggerEvent				AllTriggersDeactivated
		{
			add { this.resetTriggers += value; }
			remove { this.resetTriggers -= value; }
		}
		
		/// <summary>Gets a list of all the ITriggerObject is this group.</summary>
		public List<ITriggerObject>		TriggerObjects
		{
			get { return this.triggerObjects; }
		}

		/// <summary>Gets a list of GameObjects that are considered portals</summary>
		public List<GameObject>		PortalObjects
		{
			get { return this.portalObjects; }
		}
		
		// Crappy encapsulation in a triggergroup from this point on...

		internal void					AddConnectedGroup(TriggerGroup group)
		{
			this.connectedGroups.Add(group);
		}

		/// <summary>A list of all the trigger groups connected to this.</summary>
		public List<TriggerGroup>		ConnectedGroups
		{
			get { return this.connectedGroups; }
		}

		internal void					AddTrigger(Trigger trigger)
		{
			this.triggers.Add(trigger);
		}
		
		/// <summary>Use this when any triggerobject has been activated.</summary>
		internal void					TriggerActivated()
		{
			// Groups with linked gates or the monster group may be activated again after
			// completion; any other group throws on a repeat activation.
			if (IsAllTriggersOn && HaveLinkedGates == false && IsMonsterGroup == false)
			{
				throw new Exception("Trying to activate a trigger in a group where all triggers are already activated.");
			}
			
			// These fixed-state groups return before recomputing, so IsAllTriggersOn keeps its
			// constructor value and no event fires.
			if (this.GroupID == Constants.Triggers.AlwaysLocked   ||
			    this.GroupID == Constants.Triggers.AlwaysLockedAlt ||
			    this.GroupID == Constants.Triggers.AlwaysOpen ||
			    this.GroupID == Constants.Triggers.FireBasinAlwaysLocked)
			{
				// Do not react to state changes in these groups
				return;
			}

			// Recomputed from scratch on each call: one inactive trigger makes it false. A group
			// with no triggers counts as all on.
			IsAllTriggersOn = true;
			foreach (Trigger trigger in this.triggers)
			{
				if (!trigger.IsActivated)
				{
					IsAllTriggersOn = false;
					break;
				}
			}
			if (IsAllTriggersOn)
			{
				if (this.allTriggersActivated != null)
				{
					this.allTriggersActivated(this);
				}
				
				// Connected groups only get the flag set; their own AllTriggersActivated handlers
				// are not raised here.
				foreach (TriggerGroup item in this.connectedGroups)
				{
					item.IsAllTriggersOn = true;
				}
			}
		}
		
		/// <summary>Use this to deactivate every trigger in this group.</summary>
		public void						Reset()
		{
			// Reset clears the flag on this group and every connected group before raising
			// AllTriggersDeactivated, so handlers see the cleared state.
			IsAllTriggersOn = false;
			
			foreach (TriggerGroup item in this.connectedGroups)
			{
				item.IsAllTriggersOn = false;
			}
			
			if (this.resetTriggers != null)
			{
				this.resetTriggers(this);
			}
		}

		/// <summary>Use this when a bomb has hit the tiles assigned to this trigger group.</summary>
		public void						ActivateByBomb()
		{
			// Only groups built with bomb = true react; any other group logs an error and its
			// state is left unchanged.
			if (this.bomb)
			{
				TriggerActivated();
			}
			else
			{
				Debug.LogError("Trying to activate a bomb trigger group, but the group is not set to be a bomb group.");
			}
		}

		/// <summary>Use this when a jenny ghost has reached the monster gate in your room. Only works on one specific trigger group.</summary>
		public void						ActivateByJennycide()
		{
			// Only the group whose ID is the monster door constant reacts; any other logs an error
			// and stays unchanged.
			if (IsMonsterGroup)
			{
				TriggerActivated();
			}
			else
			{
				Debug.LogError("Trying to activate a monster trigger group, but the group is not set to be a monster group.");
			}
		}
	}
}
