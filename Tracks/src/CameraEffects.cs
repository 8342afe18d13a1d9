/*
 * Gives access to four cameras and drives the world camera's curtains through a zone transition.
 * Zone transition begin opens the curtains, fade-out ticks close them as f rises, and fade-out end
 * snaps them shut. Fade-in begin keeps them shut, fade-in ticks reopen them, and the end snaps
 * them open. Room, pre-room and fade calls do nothing.
 */
#region

using Core;
using World.Interfaces;

#endregion

public class CameraEffects : IWorldObject {
    private WorldCamera    worldCamera;
    private PlayerCamera   playerCamera;
    private PostProcessCamera postProcessCamera;
    private HUDCamera      hudCamera;

    public CameraEffects(WorldCamera worldCamera, PlayerCamera playerCamera, PostProcessCamera postProcessCamera, HUDCamera hudCamera) {
        this.worldCamera = worldCamera;
        this.playerCamera = playerCamera;
        this.postProcessCamera = postProcessCamera;
        this.hudCamera = hudCamera;
    }

    public WorldCamera WorldCamera {
        get { return worldCamera; }
    }

    public PlayerCamera PlayerCamera {
        get { return playerCamera; }
    }

    public PostProcessCamera PostProcessCamera {
        get { return postProcessCamera; }
    }

    public HUDCamera HUDCamera {
        get { return hudCamera; }
    }

    private Curtains Curtains {
        get { return worldCamera.Curtains; }
    }

    public bool AreCurtainsOpen { get; private set; }

    public void Impact(float strength, float negation) {
        // This uses Services.WorldCamera, not the worldCamera field, so it reaches whichever
        // camera the service holds.
        Services.WorldCamera.Impact(strength, negation);
    }

    public void FadeOut(float fadeTime) {}

    public void FadeIn(float fadeTime) {}

    public void RoomTransitionBegin(ITransportationObject triggeredObject) {}

    public void RoomTransitionTick(float f) {}

    public void RoomTransitionEnd() {}

    public void ZoneTransitionBegin(ITransportationObject triggeredObject, bool restartingRoom) {
        Curtains.ForceOpen();
    }

    public void ZoneTransitionFadeOutTick(float f) {
        // The stage rises with f, so the curtains close as f grows toward 1.
        Curtains.SetCurtainStage(f);
    }

    public void ZoneTransitionFadeOutEnd() {
        Curtains.ForceClose();
    }

    public void ZoneTransitionFadeInBegin() {
        Curtains.ForceClose();
    }

    public void ZoneTransitionFadeInTick(float f) {
        // The stage falls as f rises. For example, f = 0.25 gives stage 0.75, which is still
        // mostly closed.
        Curtains.SetCurtainStage(1 - f);
    }

    public void ZoneTransitionEnd() {
        Curtains.ForceOpen();
    }

    public void PreRoomTransitionBegin(ITransportationObject triggeredObject, bool restartingRoom) {}

    public void PreRoomTransitionTick(float f) {}

    public void PreRoomTransitionEnd() {}
}
