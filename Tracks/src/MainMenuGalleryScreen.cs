/*
 * Shows gallery pictures one at a time and lets horizontal input browse them with wrap-around.
 * Browse arrows fade along a curve over _arrowTime after each change, then hide. Any of four
 * buttons closes the screen and fires the done callback once. The picture list is built on first
 * activation, and currentPic is kept, so reopening returns to the last picture viewed.
 */
using System.Collections.Generic;
using UnityEngine;

public class MainMenuGalleryScreen : MonoBehaviour
{
	public delegate void OnDoneFunc();

	[SerializeField]
	GalleryViewer _viewer;
	[SerializeField]
	GameObject _arrowRoot;
	[SerializeField]
	float _arrowTime = 3;
	
	[SerializeField]
	GalleryHolder _holder;
	[SerializeField]
	AnimationCurve _arrowFade;

	List<GalleryItem> allPics;
	GalleryItem currentPic;

	OnDoneFunc onDone;

	int oldV;

	/// <summary>
	/// Finds current by reference and steps dir places; with wrap, stepping past either end jumps
	/// to the other, so with 5 pictures index 4 plus 1 gives 0 and index 0 minus 1 gives 4. Returns
	/// null when current is not in the list, or at an end when wrap is false.
	/// </summary>
	static GalleryItem GetNextPic(GalleryItem current, List<GalleryItem> allPics, int dir, bool wrap = true)
	{
		for(int i = 0; i < allPics.Count; i++)
		{
			if(allPics[i] == current)
			{
				int newI = i + dir;
				if(newI < 0 || newI >= allPics.Count)
				{
					if(!wrap)
						return null;
					if(newI < 0)
						newI = allPics.Count - 1;
					else
						newI = 0;
				}
				return allPics[newI];
			}
		}
		return null;
	}

	float changeTimer;

	List<Material> arrowMats = new List<Material>();

	void ShowPic(GalleryItem pic)
	{
		currentPic = pic;
		_viewer.ShowPicture(pic);
		changeTimer = 0;
		Core.Utility.Misc.SetActiveRecursively(_arrowRoot, true);
	}

	public void Activate(OnDoneFunc onDone)
	{
		this.onDone = onDone;
		Core.Utility.Misc.SetActiveRecursively(gameObject, true);

		// Reading material gives each renderer its own copy, so fading does not touch shared
		// materials; the copies are collected once and destroyed in OnDestroy.
		if(arrowMats.Count == 0)
		{
			var meshRenderers = _arrowRoot.GetComponentsInChildren<MeshRenderer>();
			foreach(var mr in meshRenderers)
			{
				var mat = mr.material;
				arrowMats.Add(mat);
			}
		}

		if(allPics == null)
		{
			allPics = new List<GalleryItem>();
			for(int i = 0; i < _holder.NumPictures; ++i)
			{
				var pic = _holder.GetPictureForIndex(i);
				if(pic != null)
					allPics.Add(pic);
			}
		}

		if(currentPic == null)
			currentPic = allPics[0];

		ShowPic(currentPic);
	}

	public void Deactivate()
	{
		_viewer.Cleanup();
		Core.Utility.Misc.SetActiveRecursively(gameObject, false);
		OnDoneFunc callback = onDone;
		onDone = null;
		if(callback != null)
			callback();
	}

	void Update()
	{
		if(allPics != null)
		{
			// Scaling by 1.1 and truncating makes only near-full deflection count: 1.0 gives 1,
			// but 0.9 gives 0.99 and so 0. Browsing happens only when this value changes, so
			// holding the stick moves one picture.
			int v = (int)(UnityEngine.Input.GetAxisRaw("Horizontal") * 1.1f);
			if(v != oldV)
			{
				oldV = v;
				if(v != 0)
				{
					var newPic = GetNextPic(currentPic, allPics, v < 0 ? -1 : 1);
					if(newPic != null)
					{
						MenuSounds.Play(MenuSounds.BrowseSound);
						ShowPic(newPic);
					}
				}
			}
		}


		if(changeTimer < _arrowTime)
		{
			changeTimer += Time.deltaTime;
			float t = Mathf.Min(1.0f, changeTimer / _arrowTime);
			float f = _arrowFade.Evaluate(t);

			foreach(var mat in arrowMats)
			{
				var col = mat.color;
				col.a = f;
				mat.color = col;
			}

			if(changeTimer >= _arrowTime)
			{
				Core.Utility.Misc.SetActiveRecursively(_arrowRoot, false);
			}
		}

		if(UnityEngine.Input.GetButtonDown("MenuAccept") || UnityEngine.Input.GetButtonDown("MenuBack") || UnityEngine.Input.GetButtonDown("Attack") || UnityEngine.Input.GetButtonDown("IceWand"))
		{
			MenuSounds.Play(MenuSounds.ProgressSound);
			Deactivate();
		}

	}


	void OnDestroy()
	{
		foreach(var mat in arrowMats)
		{
			Destroy(mat);
		}
		arrowMats.Clear();
	}
}
