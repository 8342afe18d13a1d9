/*
 * Each frame, shows or hides this object's renderer to match a profile flag; only DisplayText maps
 * to one, DisplayTime.
 */
using UnityEngine;

public class PauseMenuCheckmark : PauseMenuObject
{
	public enum Type
	{
		DisplayText
	}
	
	[SerializeField] Type _type;
	
	public bool Checked
	{
		get
		{
			switch(_type)
			{
			case Type.DisplayText: return GlobalProfile.Instance.DisplayTime;
			}
			return false;
		}
	}
	
	void Awake()
	{
	}
	
	void Update()
	{
		gameObject.renderer.enabled = Checked;
	}
}
