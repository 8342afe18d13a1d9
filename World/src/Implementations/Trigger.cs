using World.Interfaces;

namespace World.Implementations
{
	/// <summary>
	/// Represents a certain trigger which can be activated or deactivated:
	/// </summary>
	internal class Trigger : ITrigger
	{
		internal Trigger(TriggerGroup group)
		{
			this.Group = group;
			this.IsActivated = false;
			// Constructing a trigger always registers it with its group.
			group.AddTrigger(this);
		}

		/// <summary>
		/// Is this trigger (NOT the group) activated?
		/// </summary>
		public bool IsActivated { get; private set; }

		/// <summary>
		/// Is the complete group activated?
		/// </summary>
		public bool IsGroupActivated
		{
			get
			{
				return this.Group.IsAllTriggersOn;
			}
		}

		/// <summary>
		/// Are there any gates which have to be opened when the group is activated?
		/// </summary>
		public bool HaveLinkedGates
		{
			get
			{
				return this.Group.HaveLinkedGates;
			}
		}

		ITriggerGroup ITrigger.Group { get { return this.Group; } }
		internal TriggerGroup Group { get; private set; }

		public void Activate()
		{
			this.IsActivated = true;
			// The group is notified on every activation, even a repeated one. Deactivating does
			// not notify the group.
			this.Group.TriggerActivated();
		}

		public void Deactivate()
		{
			this.IsActivated = false;
		}
	}
}
