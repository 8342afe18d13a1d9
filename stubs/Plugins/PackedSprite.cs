// Stands in for the sprite plug-in (SpriteManager 2 style): PackedSprite, its animations
// (UVAnimation), SpriteAnimationPump with the game's pause layers (SpriteLayer). Nothing is drawn:
// a sprite plays the named animations its prefab gives it frame by frame on Time.deltaTime, unless
// its layer is paused.
using System;
using UnityEngine;

public enum SpriteLayer { GameLayers, GuiIngame, GuiIngamePaused, GuiDialog, Map, MapPlayerItem, Cutscene }

/// <summary>Pauses and resumes the sprite animations of whole layers.</summary>
public static class SpriteAnimationPump
{
    private static readonly bool[] paused = new bool[Enum.GetValues(typeof(SpriteLayer)).Length];

    public static void SetPause(SpriteLayer layer, bool pause) { paused[(int)layer] = pause; }

    public static void PauseAllExcept(SpriteLayer layer)
    {
        for (int i = 0; i < paused.Length; i++) paused[i] = i != (int)layer;
    }

    internal static bool IsPaused(SpriteLayer layer) { return paused[(int)layer]; }
}

/// <summary>One named animation of a sprite; index is its place in the sprite's list.</summary>
[Serializable]
public class UVAnimation
{
    public string name;
    public int frameCount = 1;
    public float framerate = 15f;
    public bool loop;
    [NonSerialized] public int index;
}

public class PackedSprite : MonoBehaviour
{
    public UVAnimation[] animations = new UVAnimation[0];
    public SpriteLayer layer = SpriteLayer.GameLayers;
    public float width = 1f, height = 1f;

    private int curAnimIndex;
    private int curFrame;
    private float frameTimer;
    private bool animating;
    private Action<PackedSprite> animComplete;

    public int CurAnimIndex { get { return curAnimIndex; } }

    /// <summary>The frame of the current animation; setting it restarts that frame's time.</summary>
    public int CurFrame { get { return curFrame; } set { curFrame = value; frameTimer = 0f; } }

    /// <summary>Called when a non-looping animation reaches its last frame.</summary>
    public void SetAnimCompleteDelegate(Action<PackedSprite> del) { animComplete = del; }

    public UVAnimation GetAnim(string name)
    {
        for (int i = 0; i < animations.Length; i++)
        {
            if (animations[i].name == name)
            {
                animations[i].index = i;
                return animations[i];
            }
        }
        return null;
    }

    public void PlayAnim(string name)
    {
        UVAnimation anim = GetAnim(name);
        if (anim != null) PlayAnim(anim.index);
    }

    public void PlayAnim(int index)
    {
        if (index < 0 || index >= animations.Length) return;
        curAnimIndex = index;
        curFrame = 0;
        frameTimer = 0f;
        animating = true;
    }

    public void PauseAnim() { animating = false; }

    public void UnpauseAnim() { animating = true; }

    public bool IsAnimating() { return animating; }

    /// <summary>Frees the sprite's mesh; headless there is none, so it only stops.</summary>
    public void Delete() { animating = false; }

    void Update()
    {
        if (!animating || SpriteAnimationPump.IsPaused(layer)) return;
        UVAnimation anim = animations[curAnimIndex];
        float frameTime = 1f / anim.framerate;
        frameTimer += Time.deltaTime;
        while (animating && frameTimer >= frameTime)
        {
            frameTimer -= frameTime;
            if (++curFrame < anim.frameCount) continue;
            if (anim.loop) curFrame = 0;
            else { curFrame = anim.frameCount - 1; animating = false; if (animComplete != null) animComplete(this); }
        }
    }
}
