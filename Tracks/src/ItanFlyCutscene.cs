/*
 * Plays the animated flight from Itan's spot on the world map to the Forest, Temple or Volcano.
 * DoCutscene stores the destination and starts Behaviour, which drives the camera zoom and
 * launches helper coroutines: ScaleIttle grows and later shrinks the two sprites, Move carries
 * camera and sprites along the route, and RotateIttle spins them. All of these read the shared
 * destination field, and Behaviour staggers them by elapsed time rather than waiting for each to
 * finish. Callers poll Done to learn when the whole sequence is over, and Hide turns the map and
 * sprites off again.
 */
using System.Collections;
using Core;
using Core.Utility;
using Coroutines;
using UnityEngine;
using World.Interfaces;

public class ItanFlyCutscene : MonoBehaviour
{
    [SerializeField]
    private MeshRenderer _worldGraphic;
    [SerializeField]
    private PackedSprite _ittleDew;
    [SerializeField]
    private PackedSprite _tippsie;
    [SerializeField]
    private Camera _camera;

    [SerializeField]
    private AudioSource _flyToForest;
    [SerializeField]
    private AudioSource _flyToTemple;
    [SerializeField]
    private AudioSource _flyToVolcano;

    /// <summary>
    /// Nullable and set only by DoCutscene. Behaviour, Move and ScaleIttle each switch on it. Only
    /// Forest, Temple and Volcano have cases, so any other value plays no sound, leaves the camera
    /// and sprites at the Itan position and spawns no landing particles.
    /// </summary>
    private ETeleportDestinations? destination;

    /// <summary>
    /// Cleared at the start of DoCutscene and set only as the last step of Behaviour, so it stays
    /// false for the whole run.
    /// </summary>
    public bool Done { get; private set; }

    /// <summary>
    /// Deactivates the whole hierarchy under each object. This mirrors the activation Behaviour
    /// does at its start.
    /// </summary>
    public void Hide()
    {        
        _worldGraphic.gameObject.SetActiveRecursively(false);
        _ittleDew.gameObject.SetActiveRecursively(false);
        _tippsie.gameObject.SetActiveRecursively(false);
    }

    /// <summary>
    /// Pausing is locked under the "fly" key before anything moves. The destination must be stored
    /// before the coroutine starts, because Behaviour reads it on its first resume.
    /// </summary>
    public void DoCutscene(ETeleportDestinations destination)
    {
        PauseMenuController.LockPausing("fly");
        Done                = false;
        this.destination    = destination;
        Services.CoroutineManager.StartCoroutine(Behaviour());
    }

    private IEnumerator Behaviour()
    {
        // Only x and y change during the cutscene. The camera's current z is reused so its depth
        // is kept.
        float camDepth = _camera.transform.localPosition.z;

        // Static positions
        Vector3 camItanPos = new Vector3(1.07f, -2.25f, camDepth);
        Vector3 ittleItanPos = new Vector3(1.1f, -2.34f, -0.1f);

        // Camera sizes
        float cameraSizeStart = _camera.orthographicSize;
        // The target size is twice the starting orthographicSize, so a size of 5 grows to 10 over
        // the first loop and returns to 5 in the second.
        float cameraSizeEnd = _camera.orthographicSize * 2f;

        // Set the starting positions
        _camera.transform.localPosition     = camItanPos;
        _ittleDew.transform.localPosition   = ittleItanPos;
        _tippsie.transform.localPosition    = ittleItanPos;

        // The HUD camera is switched off here and is not switched back on anywhere in this class.
        Services.HUDCamera.gameObject.active = false;
        _worldGraphic.gameObject.SetActiveRecursively(true);
        _ittleDew.gameObject.SetActiveRecursively(true);
        _tippsie.gameObject.SetActiveRecursively(true);
        _ittleDew.PlayAnim("Fly");
        _tippsie.PlayAnim("Fly");

        switch (this.destination) 
        {
            case ETeleportDestinations.Forest:
                Services.AudioManager.PlayOneShot(_flyToForest, AudioManager.AudioLayer.World);
                break;
            case ETeleportDestinations.Temple:
                Services.AudioManager.PlayOneShot(_flyToTemple, AudioManager.AudioLayer.World);
                break;
            case ETeleportDestinations.Volcano:
                Services.AudioManager.PlayOneShot(_flyToVolcano, AudioManager.AudioLayer.World);
                break;
        };

        // Runs alongside the zoom. Its 3 second growth matches the 3 second zoom loop below.
        Services.CoroutineManager.StartCoroutine(ScaleIttle(true, 3f));

        // Only this coroutine's ID is kept, because RotateIttle never ends on its own and must be
        // stopped at the end.
        Coroutines.ICoroutineID rotations = Services.CoroutineManager.StartCoroutine(RotateIttle());

        float counter   = 0f;
        float time      = 3f;
        bool hasStartedMove = false;

        // Zoom in from normal position
        while (counter < time)
        {
            // The counter advances by the fixed timestep once per resumed frame, and f runs from
            // about 0 up to 1.
            counter += Time.fixedDeltaTime;
            float f = counter / time;

            _camera.orthographicSize = Misc.SmoothStep(cameraSizeStart, cameraSizeEnd, f);

            // Move is delayed until just past one second into the zoom and is started once.
            // Without the flag it would start again every later frame.
            if (!hasStartedMove && counter > 1f) 
            {
                Services.CoroutineManager.StartCoroutine(Move());
                hasStartedMove = true;
            }

            yield return null;
        }
        // Timeline: the zoom ends at about 3s and the shrink runs from 3s to 7s. The wait below
        // ends at 4s, and the zoom-back then runs to 7s. Move, started near 1s, lasts 6s and also
        // ends near 7s, so the sprites shrink to nothing around their arrival and landing
        // particles spawn there.
        Services.CoroutineManager.StartCoroutine(ScaleIttle(false, 4f));

        yield return Core.Utility.Coroutines.WaitForTime(1f);

        // Reset camera
        counter = 0f;
        time    = 3f;

        while (counter < time)
        {
            counter += Time.fixedDeltaTime;
            float f = counter / time;

            _camera.orthographicSize = Misc.SmoothStep(cameraSizeEnd, cameraSizeStart, f);

            yield return null;
        }

        yield return Core.Utility.Coroutines.WaitForTime(2f);

        // Stops the endless spin. Done follows at about 9s, after the final 2 second wait.
        rotations.Stop();

        Done = true;
    }

    private IEnumerator Move()
    {
        float camDepth = _camera.transform.localPosition.z;

        // Destination camera positions
        Vector3 camItanPos      = new Vector3(1.07f, -2.25f, camDepth);
        // These are per-destination camera targets. The start position matches camItanPos in
        // Behaviour, so the path begins where Behaviour placed the camera.
        Vector3 camVolcanoPos   = new Vector3(-8.04f, 2.20f, camDepth);
        Vector3 camForestPos    = new Vector3(7.55f, 3.48f, camDepth);
        Vector3 camTemplePos    = new Vector3(8.61f, -4.10f, camDepth);

        // Destination ittle positions
        Vector3 ittleItanPos     = new Vector3(1.1f, -2.34f, -0.1f);
        Vector3 ittleVolcanoPos = new Vector3(-7.84f, 4.55f, -0.1f);
        Vector3 ittleForestPos  = new Vector3(7.76f, 4.47f, -0.1f);
        Vector3 ittleTemplePos  = new Vector3(8.56f, -3.21f, -0.1f);

        float counter = 0f;
        float time = 6f;

        // The destination is re-checked every frame. Camera and Ittle follow the same SmoothStep
        // timing, so both arrive together after 6 seconds.
        while (counter < time)
        {
            counter += Time.fixedDeltaTime;
            float f = counter / time;

            switch (this.destination) 
            {
                case ETeleportDestinations.Forest:
                    _camera.transform.localPosition     = Misc.SmoothStep(camItanPos, camForestPos, f);
                    _ittleDew.transform.localPosition   = Misc.SmoothStep(ittleItanPos, ittleForestPos, f);
                    // Tippsie's control point is the midpoint of Ittle's path shifted by (-3, 3).
                    // For Forest, the midpoint (4.43, 1.065) becomes (1.43, 4.065), so Tippsie
                    // bows up and to the left of Ittle's route while sharing its ends.
                    _tippsie.transform.localPosition    = Misc.QuadraticBezierCurve(ittleItanPos, ((ittleItanPos + ittleForestPos) * 0.5f) + new Vector3(-3f, 3f, 0f), ittleForestPos, f);
                    break;
                case ETeleportDestinations.Volcano:
                    _camera.transform.localPosition     = Misc.SmoothStep(camItanPos, camVolcanoPos, f);
                    _ittleDew.transform.localPosition   = Misc.SmoothStep(ittleItanPos, ittleVolcanoPos, f);
                    _tippsie.transform.localPosition    = Misc.QuadraticBezierCurve(ittleItanPos, ((ittleItanPos + ittleVolcanoPos) * 0.5f) + new Vector3(-3f, 3f, 0f), ittleVolcanoPos, f);
                    break;
                case ETeleportDestinations.Temple:
                    _camera.transform.localPosition     = Misc.SmoothStep(camItanPos, camTemplePos, f);
                    _ittleDew.transform.localPosition   = Misc.SmoothStep(ittleItanPos, ittleTemplePos, f);
                    _tippsie.transform.localPosition    = Misc.QuadraticBezierCurve(ittleItanPos, ((ittleItanPos + ittleTemplePos) * 0.5f) + new Vector3(-3f, 3f, 0f), ittleTemplePos, f);
                    break;
            };

            yield return null;
        }
    }

    private IEnumerator ScaleIttle(bool up, float time)
    {
        // z scale is 0 at both ends, so only x and y grow, from 0.2 to 3.5.
        Vector3 startScale  = new Vector3(0.2f, 0.2f, 0f);
        Vector3 topScale    = new Vector3(3.5f, 3.5f, 0f);

        if (up) 
        {
            // The eject effect is placed once, at launch, at Ittle's current position.
            Transform ejectParticle = Services.ParticleSystemManager.CreateParticleSystem("ItanFlyCutsceneEject");
            ejectParticle.transform.position = _ittleDew.transform.position;
            // Each spawned particle object is destroyed after 5 seconds.
            Destroy(ejectParticle.gameObject, 5f);
        }

        float counter = 0f;

        while (counter < time)
        {
            counter += Time.fixedDeltaTime;

            float f = counter / time;
            if (up) 
            {
                _ittleDew.transform.localScale = Misc.SmoothStep(startScale, topScale, f);
                _tippsie.transform.localScale = Misc.SmoothStep(startScale, topScale, f);
            } 
            else 
            {
                _ittleDew.transform.localScale = Misc.SmoothStep(topScale, startScale, f);
                _tippsie.transform.localScale = Misc.SmoothStep(topScale, startScale, f);
            }

            yield return null;
        }

        if (!up) 
        {
            // Forces scale to exactly zero once the loop ends, whatever value the last SmoothStep
            // step reached.
            _ittleDew.transform.localScale = Vector3.zero;
            _tippsie.transform.localScale = Vector3.zero;

            Transform ittleDewParticle = null;
            Transform tippsieParticle = null;

            // Landing particles appear only after shrinking. They use the sprites' positions at
            // that moment, which by then are near the destination.
            switch (this.destination) 
            {
                case ETeleportDestinations.Forest:
                    ittleDewParticle = Services.ParticleSystemManager.CreateParticleSystem("ItanFlyCutsceneLandForest");
                    ittleDewParticle.transform.position = _ittleDew.transform.position;
                    tippsieParticle = Services.ParticleSystemManager.CreateParticleSystem("ItanFlyCutsceneLandForest");
                    tippsieParticle.transform.position = _tippsie.transform.position;
                    Destroy(ittleDewParticle.gameObject, 5f);
                    Destroy(tippsieParticle.gameObject, 5f);
                    break;
                case ETeleportDestinations.Volcano:
                    ittleDewParticle = Services.ParticleSystemManager.CreateParticleSystem("ItanFlyCutsceneLandVolcano");
                    ittleDewParticle.transform.position = _ittleDew.transform.position;
                    tippsieParticle = Services.ParticleSystemManager.CreateParticleSystem("ItanFlyCutsceneLandVolcano");
                    tippsieParticle.transform.position = _tippsie.transform.position;
                    Destroy(ittleDewParticle.gameObject, 5f);
                    Destroy(tippsieParticle.gameObject, 5f);
                    break;
                case ETeleportDestinations.Temple:
                    ittleDewParticle = Services.ParticleSystemManager.CreateParticleSystem("ItanFlyCutsceneLandTemple");
                    ittleDewParticle.transform.position = _ittleDew.transform.position;
                    tippsieParticle = Services.ParticleSystemManager.CreateParticleSystem("ItanFlyCutsceneLandTemple");
                    tippsieParticle.transform.position = _tippsie.transform.position;
                    Destroy(ittleDewParticle.gameObject, 5f);
                    Destroy(tippsieParticle.gameObject, 5f);
                    break;
            };
            
        }        
    }

    private IEnumerator RotateIttle() 
    {
        // Loops forever with no exit condition. Per frame Ittle turns 5 degrees and Tippsie turns
        // -1.5 degrees, so they spin in opposite directions at different rates. Only Behaviour's
        // rotations.Stop() ends it.
        while (true)
        {
            _ittleDew.transform.Rotate(0f, 0f, 5f);
            _tippsie.transform.Rotate(0f, 0f, -1.5f);
            yield return null;
        }
    }
}
