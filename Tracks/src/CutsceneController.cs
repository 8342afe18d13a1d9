/*
 * Plays a two-sided dialogue cutscene from a list of steps. Awake hides every sprite, records the
 * start and end poses, and switches the pauser to cutscene mode. Initialize hides the HUD and
 * starts Intro, which fades in the backdrop, text panel and grey heads, then reruns step 0. After
 * that, each step runs FocusChanged, which slides, scales and tints any side whose focus changed,
 * then sets the text, animations and pointer. Tick advances on input only when no coroutine is
 * running and a short cooldown has passed. Past the last step, Outro fades everything out. Cleanup
 * destroys the objects and returns the camera.
 */
#region

using System;
using System.Collections;
using Coroutines;
using Core;
using Core.Utility;
using World;
using UnityEngine;
using Random = UnityEngine.Random;

#endregion

public class CutsceneController : MonoBehaviour, IUpdatable {
    [SerializeField] private CutsceneSteps _cutsceneSteps;
    [SerializeField] private CutsceneText  _cutsceneText;
    [SerializeField] private GameObject    _textBackground;

    [SerializeField] private PackedSprite _leftSprite;
    [SerializeField] private PackedSprite _leftBackSprite;
    [SerializeField] private PackedSprite _rightSprite;
    [SerializeField] private PackedSprite _rightBackSprite;

    /// <summary>
    /// This is tinted from transparent to black at 0.4 alpha by Intro, and back by Outro.
    /// </summary>
    [SerializeField] private GameObject _faderObject;
    [SerializeField] private GameObject _pointer;

    /// <summary>
    /// It is -1 before the first Progress. Once it reaches Steps.Length, CurrentStep turns null and
    /// the cutscene ends.
    /// </summary>
    private int   _stepIndex;
    /// <summary>
    /// Seconds Tick waits after a focus change before it reads input again.
    /// </summary>
    private float cooldownTime;

    /// <summary>
    /// These coroutine ids double as running flags: non-null means the coroutine is still playing,
    /// and it clears its own id at the end.
    /// </summary>
    private ICoroutineID introCoroutine;
    private ICoroutineID outroCoroutine;
    private ICoroutineID focusCoroutine;

    /// <summary>
    /// This grey tint marks an unfocused head. A focused head is tinted white.
    /// </summary>
    private Color fadeOutColor = new Color(0.6f ,0.6f, 0.6f, 1f);

    private CutsceneSteps.Step CurrentStep {
        get {
            if (_stepIndex < _cutsceneSteps.Steps.Length) {
                return _cutsceneSteps.Steps[_stepIndex];
            }

            return null;
        }
    }

    /// <summary>
    /// True only when left goes from unfocused on the previous step to focused on this one. Before
    /// step 0 the previous state counts as unfocused, as Intro leaves both sides grey at their start
    /// pose, so at step 0 a focused left side slides in.
    /// </summary>
    private bool LeftFocused {
        get {
            int stepIndex = _stepIndex - 1;

            bool oldStateFocused = false;
            bool newStateFocused = false;

            if (stepIndex < 0) {
                oldStateFocused = false;
            }
            else {
                oldStateFocused = _cutsceneSteps.Steps[stepIndex].LeftFocused;
            }

            if (_stepIndex < 0) {
                newStateFocused = false;
            }
            else {
                newStateFocused = _cutsceneSteps.Steps[_stepIndex].LeftFocused;
            }


            return !oldStateFocused && newStateFocused;
        }
    }
    /// <summary>
    /// Same rule as LeftFocused, for the right side.
    /// </summary>
    private bool RightFocused {
        get {
            int stepIndex = _stepIndex - 1;

            bool oldStateFocused = false;
            bool newStateFocused = false;

            if (stepIndex < 0) {
                oldStateFocused = false;
            }
            else {
                oldStateFocused = _cutsceneSteps.Steps[stepIndex].RightFocused;
            }

            if (_stepIndex < 0) {
                newStateFocused = false;
            }
            else {
                newStateFocused = _cutsceneSteps.Steps[_stepIndex].RightFocused;
            }


            return !oldStateFocused && newStateFocused;
        }
    }
    /// <summary>
    /// True only when left was focused on the previous step and is not on this one. For example,
    /// with LeftFocused true then false, it is true at step 1. At step 0 it is never true.
    /// </summary>
    private bool LeftUnfocused {
        get {
            int stepIndex = _stepIndex - 1;

            bool oldStateFocused = false;
            bool newStateFocused = false;

            if (stepIndex < 0) {
                oldStateFocused = false;
            }
            else {
                oldStateFocused = _cutsceneSteps.Steps[stepIndex].LeftFocused;
            }

            if (_stepIndex < 0) {
                newStateFocused = false;
            }
            else {
                newStateFocused = _cutsceneSteps.Steps[_stepIndex].LeftFocused;
            }


            return oldStateFocused && !newStateFocused;
        }
    }
    /// <summary>
    /// Same rule as LeftUnfocused, for the right side.
    /// </summary>
    private bool RightUnfocused {
        get {
            int stepIndex = _stepIndex - 1;

            bool oldStateFocused = false;
            bool newStateFocused = false;

            if (stepIndex < 0) {
                oldStateFocused = false;
            }
            else {
                oldStateFocused = _cutsceneSteps.Steps[stepIndex].RightFocused;
            }

            if (_stepIndex < 0) {
                newStateFocused = false;
            }
            else {
                newStateFocused = _cutsceneSteps.Steps[_stepIndex].RightFocused;
            }


            return oldStateFocused && !newStateFocused;
        }
    }

    public int UpdateOrder {
        get { return 0; }
    }

    public int StartOrder {
        get { return 0; }
    }
    
    private bool IsIntroing {
        get { return introCoroutine != null; }
    }

    private bool IsOutroing {
        get { return outroCoroutine != null; }
    }

    /// <summary>
    /// Start poses are read from the scene in Awake. End poses are derived from them, shifted
    /// toward the centre.
    /// </summary>
    Vector3 leftBackStartPosition;
    Vector3 rightBackStartPosition;
    Vector3 leftStartPosition;
    Vector3 rightStartPosition;
    Vector3 leftBackEndPosition;
    Vector3 rightBackEndPosition;
    Vector3 leftEndPosition;
    Vector3 rightEndPosition;
    
    /// <summary>
    /// Taken from the left sprites only. The right sprites reuse them with x negated, which mirrors
    /// them.
    /// </summary>
    Vector3 startScale;
    Vector3 endScale;
    
    Vector3 startBackScale;
    Vector3 endBackScale;

    HUD.HUDShowState hudState;

    void Awake() {
        // Starting at -1 makes the first Progress land on step 0.
        _stepIndex = -1;
        UpdateManager.Add(this, UpdateLayer.Cutscene);

        // Cleanup's camera callback switches this back with Pauser.Game.
        Pauser.Cutscene();

        // Everything starts fully transparent, so nothing shows until Intro fades it in. Reading
        // renderer.material gives each renderer its own instance, which Cleanup destroys.
        _faderObject.renderer.material.color = new Color(0, 0, 0, 0);
        _textBackground.renderer.material.color = new Color(0, 0, 0, 0);
        _leftSprite.renderer.material.color = new Color(0, 0, 0, 0);
        _leftBackSprite.renderer.material.color = new Color(0, 0, 0, 0);
        _rightSprite.renderer.material.color = new Color(0, 0, 0, 0);
        _rightBackSprite.renderer.material.color = new Color(0, 0, 0, 0);
        _pointer.renderer.material.color = new Color(0, 0, 0, 0);

        leftBackStartPosition = _leftBackSprite.transform.position;
        rightBackStartPosition = _rightBackSprite.transform.position;
        leftStartPosition = _leftSprite.transform.position;
        rightStartPosition = _rightSprite.transform.position;
        
        // Left moves +2 on x and right moves -2. The back sprites move 2.2. For example, a left
        // head at x = -5 ends at -3.
        var offset = new Vector3(2, 0, 0);
        leftEndPosition = leftStartPosition + offset;
        rightEndPosition = rightStartPosition - offset;
        
        leftBackEndPosition = leftBackStartPosition + offset * 1.1f;
        rightBackEndPosition = rightBackStartPosition - offset * 1.1f;
        
        startScale = _leftSprite.transform.localScale;
        float size = 0.05f;
        // For example, a start scale of (1, 1, 1) gives (0.95, 1.05, 1.05): slightly narrower and
        // taller when focused.
        endScale = startScale + new Vector3(-size, size, size);
        
        startBackScale = _leftBackSprite.transform.localScale;
        endBackScale = startBackScale + new Vector3(-size, size, size);
    }
    
    /// <summary>
    /// Progress runs while introCoroutine is set, so step 0 only sets the animations. Its text and
    /// focus animation wait for the end of Intro.
    /// </summary>
    public void Initialize() {
        // HideAll returns the previous show state. Cleanup's callback restores it.
        hudState = Services.HUD.HideAll();
        introCoroutine = Services.CoroutineManager.StartCoroutine(Intro(), layer: CoroutineLayer.Cutscene);
        Progress();
    }

    /// <summary>
    /// Each phase adds Constants.Elapsed every frame and divides by its duration to get progress.
    /// The phases run in sequence, with a 0.15 wait after the backdrop.
    /// </summary>
    IEnumerator Intro() {
        // fade in background
        {
            float time = 0.3f;
            float counter = 0f;
            // For example, with 0.0167 per frame the 0.3 fade takes about 18 frames. The last
            // frame can push nextPercent slightly past 1.
            while (counter < time) {
                counter += Constants.Elapsed;
                float nextPercent = counter / time;
                _faderObject.renderer.material.color = Misc.SmoothStep(new Color(0, 0, 0, 0), new Color(0, 0, 0, 0.4f),
                    nextPercent);
                yield return null;
            }
            _faderObject.renderer.material.color = new Color(0, 0, 0, 0.4f);
        }
        
        yield return Core.Utility.Coroutines.WaitForTime(0.15f);

        // fade in text background
        {
            float time = 0.2f;
            float counter = 0f;
            while (counter < time) {
                counter += Constants.Elapsed;
                float nextPercent = counter / time;
                _textBackground.renderer.material.color = Misc.SmoothStep(
                    new Color(1f, 1f, 1f, 0f),
                    new Color(1f, 1f, 1f, 1f),
                    nextPercent);
                yield return null;
            }
        }

        // fade in CatDog heads
        {
            float time = 0.2f;
            float counter = 0f;
            while (counter < time) {
                counter += Constants.Elapsed;
                float nextPercent = counter / time;

                // The heads fade in to grey, not white, so no side looks focused until
                // FocusChanged runs.
                _leftSprite.renderer.material.color = Misc.SmoothStep(new Color(fadeOutColor.r, fadeOutColor.g, fadeOutColor.b, 0f), fadeOutColor, nextPercent);
                _leftBackSprite.renderer.material.color = Misc.SmoothStep(new Color(fadeOutColor.r, fadeOutColor.g, fadeOutColor.b, 0f), fadeOutColor, nextPercent);
                _rightSprite.renderer.material.color = Misc.SmoothStep(new Color(fadeOutColor.r, fadeOutColor.g, fadeOutColor.b, 0f), fadeOutColor, nextPercent);
                _rightBackSprite.renderer.material.color = Misc.SmoothStep(new Color(fadeOutColor.r, fadeOutColor.g, fadeOutColor.b, 0f), fadeOutColor, nextPercent);

                yield return null;
            }
        }

        // Clear this before calling Progress. Otherwise Progress would take the intro branch again
        // and skip FocusChanged. Step 0 was only posed so far, so Progress comes back to it.
        introCoroutine = null;
        _stepIndex--;
        Progress();
    }

    /// <summary>
    /// The head colours are read at the start because the focused side may be white while the other
    /// is grey. Each back sprite fades from its front sprite's colour. The text and pointer vanish
    /// at once, and the rest fade over 0.3.
    /// </summary>
    IEnumerator Outro() {
        _cutsceneText.SetText(string.Empty);
        var finalColor = new Color(0, 0, 0, 0.4f);
        
        float time = 0.3f;
        float counter = 0f;

        Color leftStartColor = _leftSprite.renderer.material.color;
        Color rightStartColor = _rightSprite.renderer.material.color;

        _pointer.renderer.material.color = new Color(0, 0, 0, 0);
        
        while (counter < time) {
            counter += Constants.Elapsed;
            
            float nextPercent = counter / time;
            _faderObject.renderer.material.color = Misc.SmoothStep(finalColor, 
                new Color(0, 0, 0, 0), 
                nextPercent);

            _textBackground.renderer.material.color = Misc.SmoothStep(new Color(1f, 1f, 1f, 1f), 
                new Color(1f, 1f, 1f, 0f), 
                nextPercent);

            _leftSprite.renderer.material.color = Misc.SmoothStep(leftStartColor, 
                new Color(leftStartColor.r, leftStartColor.g,  leftStartColor.b,  0f),
                nextPercent);
            _leftBackSprite.renderer.material.color =  Misc.SmoothStep(leftStartColor, 
                new Color(leftStartColor.r, leftStartColor.g,  leftStartColor.b,  0f),
                nextPercent);

            _rightSprite.renderer.material.color = Misc.SmoothStep(rightStartColor, 
                new Color(rightStartColor.r, rightStartColor.g,  rightStartColor.b,  0f),
                nextPercent);
            _rightBackSprite.renderer.material.color =  Misc.SmoothStep(rightStartColor, 
                new Color(rightStartColor.r, rightStartColor.g,  rightStartColor.b,  0f),
                nextPercent);

            yield return null;
        }

        yield return null;

        // Once removed from the update manager, Tick is no longer called. Clearing outroCoroutine
        // afterwards does not re-enable input.
        UpdateManager.Remove(this, UpdateLayer.Cutscene);
        outroCoroutine = null;
    }

    /// <summary>
    /// The material instances are destroyed first, then the objects. The steps object is found by
    /// the name "Steps". Once the camera has returned over 2, the HUD state and game pause mode
    /// come back.
    /// </summary>
    public void Cleanup() {
        Destroy(_faderObject.renderer.material);

        Destroy(_leftSprite.renderer.material);
        Destroy(_rightSprite.renderer.material);
        Destroy(_leftBackSprite.renderer.material);
        Destroy(_rightBackSprite.renderer.material);
        Destroy(_pointer.renderer.material);
        
        Destroy(_textBackground.renderer.material);
        
        Destroy(_faderObject.gameObject);
        Destroy(_leftSprite.gameObject);
        Destroy(_leftBackSprite.gameObject);
        Destroy(_rightSprite.gameObject);
        Destroy(_rightBackSprite.gameObject);
        Destroy(_cutsceneText.gameObject);
        Destroy(gameObject);
        
        Destroy(GameObject.Find("Steps"));

        Services.WorldCamera.ReturnFromCutscene(2f, () => {
            Services.HUD.Show(hudState);
            Pauser.Game();
        });
    }

    /// <summary>
    /// The gates run in order: intro or outro, then a focus change, then cooldown. Cooldown only
    /// counts down on frames when nothing else is playing. A press on a cooldown frame is not seen,
    /// because GetButtonDown is true only on that frame.
    /// </summary>
    public void Tick() {
        if (IsIntroing || IsOutroing) {
            return;
        }

        if (focusCoroutine != null) {
            return;
        }

        if (cooldownTime > 0f) {
            cooldownTime -= Constants.Elapsed;
            return;
        }

        if (UnityEngine.Input.GetButtonDown("MenuAccept") || UnityEngine.Input.GetButtonDown("Attack")) {
            Progress();
        }
    }
    
    public void LateTick() {}

    /// <summary>
    /// For example, with 3 steps, the call after step 2 raises the index to 3, CurrentStep is null,
    /// and End starts the outro. During the intro only the animations are set, and FocusChanged
    /// waits for the rerun.
    /// </summary>
    public void Progress() {
        _stepIndex++;

        if (CurrentStep == null) {
            End();
        }
        else if (IsIntroing) {
            _leftSprite.PlayAnim(CurrentStep.LeftAnimation);
            _leftBackSprite.PlayAnim(CurrentStep.LeftBackAnimation);
            
            _rightSprite.PlayAnim(CurrentStep.RightAnimation);
            _rightBackSprite.PlayAnim(CurrentStep.RightBackAnimation);
        }
        else {
            // While this id is set, Tick ignores input. FocusChanged clears it when it finishes.
            focusCoroutine = Services.CoroutineManager.StartCoroutine(FocusChanged(), layer: CoroutineLayer.Cutscene);
        }
    }

    /// <summary>
    /// Over 0.45 each side eases toward its focused or unfocused pose, or is left alone. _stepIndex
    /// cannot change while this runs, so the focus checks give the same answer every frame.
    /// </summary>
    IEnumerator FocusChanged() {
        {
            float time = 0.45f;
            float counter = 0f;
            while (counter < time) {
                
                bool leftUnchanged = false;
                
                counter += Constants.Elapsed;
                float nextPercent = counter / time;

                if (LeftFocused) {
                    _leftSprite.transform.localScale = Misc.SmoothStep(startScale, endScale, nextPercent);
                    _leftSprite.transform.position = Misc.SmoothStep(leftStartPosition, leftEndPosition, nextPercent);
                    _leftSprite.renderer.material.color = Misc.SmoothStep(fadeOutColor, Color.white, nextPercent);
                    
                    _leftBackSprite.transform.localScale = Misc.SmoothStep(startBackScale, endBackScale, nextPercent);
                    _leftBackSprite.transform.position = Misc.SmoothStep(leftBackStartPosition, leftBackEndPosition, nextPercent);
                    _leftBackSprite.renderer.material.color = Misc.SmoothStep(fadeOutColor, Color.white, nextPercent);
                }
                else if (LeftUnfocused) {
                    _leftSprite.transform.localScale = Misc.SmoothStep(endScale, startScale, nextPercent);
                    _leftSprite.transform.position = Misc.SmoothStep(leftEndPosition, leftStartPosition, nextPercent);    
                    _leftSprite.renderer.material.color = Misc.SmoothStep(Color.white, fadeOutColor, nextPercent);

                    _leftBackSprite.transform.localScale = Misc.SmoothStep(endBackScale, startBackScale, nextPercent);
                    _leftBackSprite.transform.position = Misc.SmoothStep(leftBackEndPosition, leftBackStartPosition, nextPercent);    
                    _leftBackSprite.renderer.material.color = Misc.SmoothStep(Color.white, fadeOutColor, nextPercent);
                }
                else {
                    leftUnchanged = true;
                }

                if (RightFocused) {
                    var scale = Misc.SmoothStep(startScale, endScale, nextPercent);
                    // Negating x keeps the right sprites mirrored while they share the left
                    // sprites' scales.
                    _rightSprite.transform.localScale = new Vector3(-scale.x, scale.y, scale.z);
                    _rightSprite.transform.position = Misc.SmoothStep(rightStartPosition, rightEndPosition, nextPercent);
                    _rightSprite.renderer.material.color = Misc.SmoothStep(fadeOutColor, Color.white, nextPercent);
                    
                    scale = Misc.SmoothStep(startBackScale, endBackScale, nextPercent);
                    _rightBackSprite.transform.localScale = new Vector3(-scale.x, scale.y, scale.z);
                    _rightBackSprite.transform.position = Misc.SmoothStep(rightBackStartPosition, rightBackEndPosition, nextPercent);
                    _rightBackSprite.renderer.material.color = Misc.SmoothStep(fadeOutColor, Color.white, nextPercent);
                }
                else if (RightUnfocused) {
                    var scale = Misc.SmoothStep( endScale, startScale, nextPercent);
                    _rightSprite.transform.localScale = new Vector3(-scale.x, scale.y, scale.z);
                    _rightSprite.transform.position = Misc.SmoothStep(rightEndPosition, rightStartPosition, nextPercent);
                    _rightSprite.renderer.material.color = Misc.SmoothStep(Color.white, fadeOutColor, nextPercent);

                    scale = Misc.SmoothStep( endBackScale, startBackScale, nextPercent);
                    _rightBackSprite.transform.localScale = new Vector3(-scale.x, scale.y, scale.z);
                    _rightBackSprite.transform.position = Misc.SmoothStep(rightBackEndPosition, rightBackStartPosition, nextPercent);
                    _rightBackSprite.renderer.material.color = Misc.SmoothStep(Color.white, fadeOutColor, nextPercent);
                }
                else if (leftUnchanged) {
                    // If neither side changes, the loop breaks on its first pass without yielding,
                    // and the text shows at once.
                    break;
                }

                yield return null;
            }
        }

        // The text is fetched through Services.TextFetcher and appears only after the slide
        // finishes.
        _cutsceneText.SetText(Services.TextFetcher.Fetch(CurrentStep.Text, null));

        _leftSprite.PlayAnim(CurrentStep.LeftAnimation);
        _leftBackSprite.PlayAnim(CurrentStep.LeftBackAnimation);

        _rightSprite.PlayAnim(CurrentStep.RightAnimation);
        _rightBackSprite.PlayAnim(CurrentStep.RightBackAnimation);

        // The pointer shows at x = -50 when only left is focused and at 50 when only right is.
        // With both or neither focused it is hidden.
        if (CurrentStep.LeftFocused && !CurrentStep.RightFocused) {
            _pointer.renderer.material.color = new Color(1, 1, 1, 1);
            var pos = _pointer.gameObject.transform.localPosition;
            pos.x = -50;
            _pointer.gameObject.transform.localPosition = pos;
        }
        else if (CurrentStep.RightFocused && !CurrentStep.LeftFocused) {
            _pointer.renderer.material.color = new Color(1, 1, 1, 1);
            var pos = _pointer.gameObject.transform.localPosition;
            pos.x = 50;
            _pointer.gameObject.transform.localPosition = pos;
        } else {
            _pointer.renderer.material.color = new Color(0,0,0, 0);
        }

        // Clearing the id lets Tick run again. The 0.1 cooldown then blocks input briefly.
        focusCoroutine = null;
        cooldownTime = 0.1f;
    }

    void End() {
        // Setting outroCoroutine makes IsOutroing true, which stops Tick from progressing.
        outroCoroutine = Services.CoroutineManager.StartCoroutine(Outro(), layer: CoroutineLayer.Cutscene);
    }
}
