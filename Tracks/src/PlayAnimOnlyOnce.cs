/*
 * When this component is disabled, clears playAutomatically on the attached Animation so that its
 * default clip is not started automatically again.
 */
using UnityEngine;

public class PlayAnimOnlyOnce : MonoBehaviour 
{
	void OnDisable()
	{
		if(animation != null) animation.playAutomatically = false;
	}
}
