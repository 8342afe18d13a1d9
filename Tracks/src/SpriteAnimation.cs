using System;
using UnityEngine;
using Core;

/// <summary>
/// The game's wrapper of a PackedSprite: plays its named animations and shows, tints and moves it
/// through Core.IAnimatedObject.
/// </summary>
public class SpriteAnimation : IAnimatedObject
{
	/// <summary>
	/// The settings of one named animation of the sprite; its frame is the sprite's while it is
	/// the one playing, else 0.
	/// </summary>
	class Settings : IAnimationSettings
	{
		readonly PackedSprite sprite;
		readonly UVAnimation anim;

		public Settings(PackedSprite sprite, UVAnimation anim)
		{
			this.sprite = sprite;
			this.anim = anim;
		}

		public float FPS { get { return anim.framerate; } set { anim.framerate = value; } }
		public bool Loop { get { return anim.loop; } set { anim.loop = value; } }
		/// <summary>
		/// The sprite plays an animation once or without end, so -1 loops and 0 plays once.
		/// </summary>
		public int LoopCycles { get { return anim.loop ? -1 : 0; } set { anim.loop = value != 0; } }
		public bool PingPong
		{
			get { return false; }
			set { throw new NotSupportedException("The sprite plays no animation back and forth."); }
		}
		public int CurrentFrame
		{
			get { return sprite.CurAnimIndex == anim.index ? sprite.CurFrame : 0; }
			set { if (sprite.CurAnimIndex == anim.index) sprite.CurFrame = value; }
		}
		public int FrameCount { get { return anim.frameCount; } }
		public float Length { get { return FrameCount / FPS; } }
	}

	Vector3 basePosition;
	Vector3 offset;
	bool paused;

	public SpriteAnimation(PackedSprite packedSprite)
	{
		PackedSprite = packedSprite;
		basePosition = packedSprite.transform.localPosition;
		packedSprite.SetAnimCompleteDelegate(s => { if (ReachedEnd != null) ReachedEnd(this); });
	}

	public PackedSprite PackedSprite { get; private set; }

	public GameObject GameObject { get { return PackedSprite.gameObject; } }

	public Transform Transform { get { return PackedSprite.transform; } }

	public bool Visible
	{
		get { return PackedSprite.renderer.enabled; }
		set { PackedSprite.renderer.enabled = value; }
	}

	public Color Color
	{
		get { return PackedSprite.renderer.material.color; }
		set { PackedSprite.renderer.material.color = value; }
	}

	public float Alpha
	{
		get { return Color.a; }
		set { Color c = Color; c.a = value; Color = c; }
	}

	/// <summary>
	/// Moves the sprite away from the place it had under its container when it was wrapped.
	/// </summary>
	public Vector3 Offset
	{
		get { return offset; }
		set { offset = value; Transform.localPosition = basePosition + value; }
	}

	public float Width { get { return PackedSprite.width; } }

	public float Height { get { return PackedSprite.height; } }

	/// <summary>
	/// True once the animation has stopped, at its last frame or paused.
	/// </summary>
	public bool IsDone { get { return !PackedSprite.IsAnimating(); } }

	public bool Paused
	{
		get { return paused; }
		set
		{
			paused = value;
			if (value)
				PackedSprite.PauseAnim();
			else
				PackedSprite.UnpauseAnim();
		}
	}

	public event Action<IAnimatedObject> ReachedEnd;

	public IAnimationSettings GetAnimation(string id)
	{
		return new Settings(PackedSprite, PackedSprite.GetAnim(id));
	}

	public void PlayLoop(string id)
	{
		GetAnimation(id).Loop = true;
		Restart(id);
	}

	public void PlayCycles(string id, int nr)
	{
		GetAnimation(id).LoopCycles = nr - 1;
		Restart(id);
	}

	/// <summary>
	/// Starts the animation unless it is already running, so it may be called every frame.
	/// </summary>
	public void Play(string id)
	{
		if (PackedSprite.IsAnimating() && PackedSprite.CurAnimIndex == PackedSprite.GetAnim(id).index)
			return;
		Restart(id);
	}

	public void Restart(string id)
	{
		paused = false;
		PackedSprite.PlayAnim(id);
	}

	public void PlaySingleFrame(string id, int frame)
	{
		Restart(id);
		PackedSprite.CurFrame = frame;
		Paused = true;
	}

	public void Destroy()
	{
		UnityEngine.Object.Destroy(PackedSprite.gameObject);
	}
}
