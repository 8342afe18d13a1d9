#region Using Directives

using System;

#endregion

namespace Input
{
	/// <summary>
	///     The action that triggered the event.
	/// </summary>
	public enum InputAction
	{
		/// <summary>
		///     Use this to fire on a key-down event.
		/// </summary>
		Pressed,

		/// <summary>
		///     Use this to fire on a key-up event.
		/// </summary>
		Released,

		/// <summary>
		///     Use this to fire while the key is pressed.
		/// </summary>
		Hold
	}

	/// <summary>
	///     Input layers for the input manager to respond to listeners.
	/// </summary>
	[Flags]
	public enum Layer
	{
		/// <summary>
		///     Used by Tippsie to take special inputs that map differently.
		/// </summary>
		TippsieTips			= 0x01,

		/// <summary>
		///     Normal gameplay input.
		/// </summary>
		Game				= 0x02,

		/// <summary>
		///     Input only read during the death sequence.
		/// </summary>
		DeathSequence		= 0x04,

		/// <summary>
		///     For when the player is browsing the map layer.
		/// </summary>
		Map					= 0x08,

		/// <summary>
		///     For navigating the pause menu / error menu.
		/// </summary>
		PauseMenu			= 0x10,

		/// <summary>
		///     For when the player is examining a chest or popular tips.
		/// </summary>
		Chest				= 0x20,

		/// <summary>
		///     For when the camera is attached to a cutscene.
		/// </summary>
		Cutscene			= 0x40,

		/// <summary>
		///     For when a cutscene is playing but the camera is attached to something else.
		/// </summary>
		PreCutscene			= 0x80,

		/// <summary>
		///     Reserved layer.
		/// </summary>
		Layer8				= 0x100,

		/// <summary>
		///     Reserved layer.
		/// </summary>
		Layer9				= 0x200,

		/// <summary>
		///     Reserved layer.
		/// </summary>
		Layer10				= 0x400,

		/// <summary>
		///     Reserved layer.
		/// </summary>
		Layer11				= 0x800,

		/// <summary>
		///     Reserved layer.
		/// </summary>
		Layer12				= 0x1000,

		/// <summary>
		///     Reserved layer.
		/// </summary>
		Layer13				= 0x2000,

		/// <summary>
		///     Reserved layer.
		/// </summary>
		Layer14				= 0x4000,

		/// <summary>
		///     Reserved layer.
		/// </summary>
		Layer15				= 0x8000,

		/// <summary>
		///     Reserved layer.
		/// </summary>
		Layer16				= 0x10000,

		/// <summary>
		///     Reserved layer.
		/// </summary>
		Layer17				= 0x20000,

		/// <summary>
		///     Reserved layer.
		/// </summary>
		Layer18				= 0x40000,

		/// <summary>
		///     Reserved layer.
		/// </summary>
		Layer19				= 0x80000,

		/// <summary>
		///     Reserved layer.
		/// </summary>
		Layer20				= 0x100000,

		/// <summary>
		///     Reserved layer.
		/// </summary>
		Layer21				= 0x200000,

		/// <summary>
		///     Reserved layer.
		/// </summary>
		Layer22				= 0x400000,

		/// <summary>
		///     Reserved layer.
		/// </summary>
		Layer23				= 0x800000,

		/// <summary>
		///     Reserved layer.
		/// </summary>
		Layer24				= 0x1000000,

		/// <summary>
		///     Reserved layer.
		/// </summary>
		Layer25				= 0x2000000,

		/// <summary>
		///     Reserved layer.
		/// </summary>
		Layer26				= 0x4000000,

		/// <summary>
		///     Reserved layer.
		/// </summary>
		Layer27				= 0x8000000,

		/// <summary>
		///     Reserved layer.
		/// </summary>
		Layer28				= 0x10000000,

		/// <summary>
		///     Reserved layer.
		/// </summary>
		Layer29				= 0x20000000,

		/// <summary>
		///     Reserved layer.
		/// </summary>
		Layer30				= 0x40000000,

		/// <summary>
		///     Reserved layer.
		/// </summary>
		Layer31				= unchecked((int)0x80000000),

		/// <summary>
		///     Dead input layer, for when the window is unfocused.
		/// </summary>
		None				= 0x0,

		/// <summary>
		///     Input layer that responds to all input policies.
		/// </summary>
		All					= -1,

		// Other spellings the game uses.
		CutScene = Cutscene, Dialog = Chest, Disabled = None, InChest = Chest, InGame = Game, InMenu = PauseMenu, InTippsie = TippsieTips, Menu = TippsieTips
	}
}
