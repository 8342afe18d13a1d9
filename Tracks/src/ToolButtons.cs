/*
 * Shows and hides the HUD tool icons by toggling the MeshRenderers under four assigned objects.
 * Show enables every weapon mesh and then lets Set choose, per tool state, which wand and target
 * meshes appear; Hide turns all of them off. Visible reports which of the two ran last.
 */
using UnityEngine;

public class ToolButtons : MonoBehaviour
{
	[SerializeField] GameObject _weapon;
	[SerializeField] GameObject _icewand;
	[SerializeField] GameObject _teleportWand;
	[SerializeField] GameObject _teleportTarget;
	/// <summary>
	/// Starts true, so Visible reports shown before the first Show or Hide.
	/// </summary>
	bool isShowing = true;
	public void Tick()
	{
	}
	public void Hide()
	{
		foreach(MeshRenderer meshRenderer in _weapon.GetComponentsInChildren<MeshRenderer>())
		{
			meshRenderer.enabled = false;
		}
		foreach(MeshRenderer meshRenderer in _icewand.GetComponentsInChildren<MeshRenderer>())
		{
			meshRenderer.enabled = false;
		}
		foreach(MeshRenderer meshRenderer in _teleportWand.GetComponentsInChildren<MeshRenderer>())
		{
			meshRenderer.enabled = false;
		}
		foreach(MeshRenderer meshRenderer in _teleportTarget.GetComponentsInChildren<MeshRenderer>())
		{
			meshRenderer.enabled = false;
		}
		// The two lookups name Sword and Stick in opposite order, so both children end up hidden
		// whatever the unlock state.
		_weapon.transform.FindChild(Services.Player.FireSword.IsUnlocked ? "Sword" : "Stick").gameObject.renderer.enabled = false;
		_weapon.transform.FindChild(Services.Player.FireSword.IsUnlocked ? "Stick" : "Sword").gameObject.renderer.enabled = false;
		
		isShowing = false;
	}
	
	public void Show()
	{
		foreach(MeshRenderer meshRenderer in _weapon.GetComponentsInChildren<MeshRenderer>())
		{
			meshRenderer.enabled = true;
		}
		foreach(MeshRenderer meshRenderer in _icewand.GetComponentsInChildren<MeshRenderer>())
		{
			Set("IceWand", meshRenderer, Services.Player.IceWand);
		}
		foreach(MeshRenderer meshRenderer in _teleportWand.GetComponentsInChildren<MeshRenderer>())
		{
			Set("PortalWand", meshRenderer, Services.Player.TeleportWand);
		}
		foreach(MeshRenderer meshRenderer in _teleportTarget.GetComponentsInChildren<MeshRenderer>())
		{
			Set("PortalBlock", meshRenderer, Services.Player.TeleportTarget);
		}
		// Exactly one weapon child stays visible: Sword once FireSword is unlocked, Stick
		// otherwise.
		_weapon.transform.FindChild(Services.Player.FireSword.IsUnlocked ? "Sword" : "Stick").gameObject.renderer.enabled = true;
		_weapon.transform.FindChild(Services.Player.FireSword.IsUnlocked ? "Stick" : "Sword").gameObject.renderer.enabled = false;


		isShowing = true;
	}
	
	/// <summary>
	/// An unlocked tool shows the mesh named name plus Button, or name+Locked plus ButtonLocked
	/// while TemporaryBlock is set; a locked tool shows only Empty. Example: a blocked ice wand
	/// shows IceWandLocked and ButtonLocked.
	/// </summary>
	void Set(string name, MeshRenderer meshRenderer, Tool tool)
	{
		if (tool.Unlocked)
		{
			if (tool.TemporaryBlock)
			{
				meshRenderer.enabled = meshRenderer.name == name + "Locked" ||
					meshRenderer.name == "ButtonLocked";
			}
			else
			{
				meshRenderer.enabled = meshRenderer.name == name ||
					meshRenderer.name == "Button";
			}
		}
		else
		{
			meshRenderer.enabled = meshRenderer.gameObject.name == "Empty" ? true : false;
		}
	}
	
	public bool Visible
	{
		get
		{
			return isShowing;
		}
	}
}
