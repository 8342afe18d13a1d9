/*
 * Contract for a playable animated object. Callers start an animation by string id to play once,
 * loop, run a set number of cycles or hold one frame, and can tint, fade, offset, pause or hide
 * the object. ReachedEnd passes the object itself to its handlers.
 */
using UnityEngine;
using System;

namespace Core
{
    public interface IAnimatedObject
    {
        Transform Transform { get; }
        bool Visible { get; set; }
        Color Color { get; set; }
        float Alpha{ get; set; }
        Vector3 Offset { get; set; }
        float Width { get; }
        float Height { get; }
        bool IsDone { get; }
        bool Paused { get; set; }

        event Action<IAnimatedObject> ReachedEnd;

        IAnimationSettings GetAnimation(string id);

        void PlayLoop(string id);
        void PlayCycles(string id, int nr);
        void Play(string id);
        void Restart(string id);
        void PlaySingleFrame(string id, int frame);
        void Destroy();
    }

    /// <summary>
    /// Playback settings for one animation, as returned by GetAnimation.
    /// </summary>
    public interface IAnimationSettings
    {
        float FPS { get; set; }
        bool Loop { get; set; }
        bool PingPong { get; set; }
        int LoopCycles { get; set; }
        int CurrentFrame { get; set; }
        int FrameCount { get; }
        float Length { get; }
    }
}
