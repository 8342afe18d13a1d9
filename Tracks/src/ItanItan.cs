/*
 * Runs Itan the shopkeeper in the shop: a greeting when the shop opens, sales lines as items are
 * selected, and the response to a purchase attempt. Each line is a text key fetched through
 * TextFetcher and shown in the speech bubble by the ShowTextSequence coroutine. StartTextSequence
 * is the single entry point: it switches Itan to the talking animation and replaces any running
 * sequence. Tick, which must be called each frame, counts down talkTime and returns the sprite to
 * animation 0 when time runs out. Which item is selected is read from the owning ItansShoppe
 * passed to Initialize.
 */
using System.Collections;
using Core;
using Core.Utility;
using Coroutines;
using UnityEngine;
using World.Interfaces;

public class ItanItan : MonoBehaviour
{
    /// <summary>
    /// This is the pause between bubbles of one sequence. No pause follows the last bubble.
    /// </summary>
    private const float _timeForEachBubble = 3.6f;

    [SerializeField]
    private PackedSprite _packedSprite;
    [SerializeField]
    private SpeechBubble _speechBubble;

    /// <summary>
    /// Non-null while a sequence is running. ShowTextSequence clears it itself before its last two
    /// frames.
    /// </summary>
    private Coroutines.ICoroutineID textSequenceCoroutine;

    private ItansShoppe.EItemSelected SelectedItem
    {
        get { return shoppe.SelectedItem; }
    }

    public bool IsTextSequenceSequencing
    {
        get { return textSequenceCoroutine != null; }
    }

    /// <summary>
    /// Fire, Portal and Ice compare coins against 200, 300 and 400. Raft ignores coins and depends
    /// only on the artifact flag. None and any other value give false.
    /// </summary>
    public bool HasEnoughMoneyToBuySelectedItem
    {
        get
        {
            switch (SelectedItem)
            {
                case ItansShoppe.EItemSelected.Fire:
                    return Services.Player.Coins >= 200;
                case ItansShoppe.EItemSelected.Portal:
                    return Services.Player.Coins >= 300;
                case ItansShoppe.EItemSelected.Ice:
                    return Services.Player.Coins >= 400;
                case ItansShoppe.EItemSelected.Raft:
                    return Profile.GotArtifact.Value;
            }
            return false;
        }
    }

    private Profile Profile
    {
        get
        {
            return Services.ProfileManager.ActiveProfile;
        }
    }

    private ItansShoppe shoppe;
    private float talkTime;
    /// <summary>
    /// Must run before Tick or SelectItem, since both use shoppe through SelectedItem. The greeting
    /// checks run in priority order: artifact, then all weapons bought on a return visit, then any
    /// return visit. A first visit matches none of them, so no greeting is shown. The visit is then
    /// recorded, so the next Initialize takes a return-visit branch.
    /// </summary>
    public void Initialize(ItansShoppe shoppe)
    {
        this.shoppe = shoppe;
        _packedSprite.PlayAnim(0);
        
        _speechBubble.IsItan = true;


        if (Profile.GotArtifact.Value)
        {
            StartTextSequence(new string[] 
                { 
                    "ItanSaysHiWithArtifact",
                });
        }
        else if (Profile.VisitedItan.Value && Profile.AllWeaponsBought)
        {
            StartTextSequence(new string[] 
                { 
                    "ItanSaysHiWithAllItems",
                });
        }
        else if (Profile.VisitedItan.Value)
        {
            StartTextSequence(new string[]
                {
                    "ItanSaysHiAgain",
                });
        }

        Profile.VisitedItan = new Profile.Progress(true);
    }

    public void Cleanup()
    {
        _packedSprite.Delete();
        textSequenceCoroutine.Stop();
        textSequenceCoroutine = null;
        _speechBubble.Deactivate(true, true);
    }

    /// <summary>
    /// talkTime counts down by the frame's elapsed time. The idle animation is restored only on the
    /// tick it crosses zero, so a zero talkTime does nothing.
    /// </summary>
    public void Tick()
    {
        if (talkTime > 0f)
        {
            talkTime -= Constants.Elapsed;
            if (talkTime <= 0f)
                _packedSprite.PlayAnim(0);
        }
    }

    public void SelectItem(ItansShoppe.EItemSelected item)
    {
        switch (item)
        {
            case ItansShoppe.EItemSelected.None:
                Silence();
                break;
            case ItansShoppe.EItemSelected.Fire:
                StartTextSequence(new string[] 
                    { 
                        "ItanTriesToSellTheSword0",
                    });
                break;
            case ItansShoppe.EItemSelected.Portal:
                StartTextSequence(new string[] 
                    { 
                        "ItanTriesToSellThePortalWand0",
                    });
                break;
            case ItansShoppe.EItemSelected.Ice:
                StartTextSequence(new string[] 
                    { 
                        "ItanTriesToSellTheIceWand0",
                    });
                break;
            // For the Raft, "enough money" means holding the artifact, so the line depends on that
            // flag rather than on coins.
            case ItansShoppe.EItemSelected.Raft:
                if (HasEnoughMoneyToBuySelectedItem)
                    StartTextSequence(new string[] 
                        { 
                            "ItanTalksAboutTheRaftWithArtifact",
                        });
                else
                    StartTextSequence(new string[] 
                        { 
                            "ItanTalksAboutTheRaft",
                        });
                break;
        };
    }

    /// <summary>
    /// Returns true only when the selected item is affordable and has a case, after queuing the
    /// matching sale line. Not affording it queues a refusal line and returns false. For the Raft
    /// the refusal is a two-bubble sequence.
    /// </summary>
    public bool TryToBuySelectedItem()
    {
        if (SelectedItem == ItansShoppe.EItemSelected.None)
            return false;

        if (HasEnoughMoneyToBuySelectedItem)
        {
            switch (SelectedItem)
            {
                case ItansShoppe.EItemSelected.Fire:
                    StartTextSequence(new string[] 
                        { 
                            "ItanTriesToSellTheSword1",    // Fire
                        });
                    break;
                case ItansShoppe.EItemSelected.Portal:
                    StartTextSequence(new string[] 
                        { 
                            "ItanTriesToSellThePortalWand1",    // Portal
                        });
                    break;
                case ItansShoppe.EItemSelected.Ice:
                    StartTextSequence(new string[] 
                        { 
                            "ItanTriesToSellTheIceWand1",   // Ice
                        });
                    break;
                case ItansShoppe.EItemSelected.Raft:
                    StartTextSequence(new string[] 
                        { 
                            "ItanTriesToSellTheRaft",   // Raft
                        });
                    break;
                default:
                    return false;
            }
            return true;
        }
        else 
        {
            if (SelectedItem == ItansShoppe.EItemSelected.Raft) 
            {
                StartTextSequence(new string[] 
                    { 
                        "ItanTriesToSellTheRaftWithoutArtifact0",   // Raft
                        "ItanTriesToSellTheRaftWithoutArtifact1",
                    });
            }
            else
            {
                StartTextSequence(new string[] 
                    { 
                        "ItanNotEnoughMoney",
                    });
            }
        }
        return false;
    }

    /// <summary>
    /// talkTime is 4 seconds per bubble, so two keys give 8. Any running sequence is stopped first,
    /// so a new selection interrupts the previous speech instead of queuing behind it.
    /// </summary>
    private void StartTextSequence(string[] textVariables)
    {
        // Don't repeat talk if already talking
        if (_packedSprite.CurAnimIndex != 1)
            _packedSprite.PlayAnim(1);
        talkTime = textVariables.Length * 4f;
        if (IsTextSequenceSequencing)
        {
            textSequenceCoroutine.Stop();
            textSequenceCoroutine = null;
        }
        textSequenceCoroutine = Services.CoroutineManager.StartCoroutine(ShowTextSequence(textVariables));
    }

    /// <summary>
    /// Only acts when no sequence is running. Setting talkTime to 0.01 makes the next Tick cross
    /// zero and restore the idle animation.
    /// </summary>
    public void Silence()
    {
        if (!IsTextSequenceSequencing)
        {
            _speechBubble.Deactivate(false, false);
            talkTime = 0.01f;
        }
    }

    private IEnumerator ShowTextSequence(string[] textVariables)
    {
        int numBubbles = textVariables.Length;

        for (int i = 0; i < numBubbles; ++i)
        {
            // Each bubble first closes the previous one and waits two frames, then until the
            // bubble reports Ended, so the next Activate starts from a closed bubble.
            _speechBubble.Deactivate(false, false);

            yield return null;
            yield return null;

            while (!_speechBubble.Ended)
                yield return null;

            _speechBubble.Activate(Services.TextFetcher.Fetch(textVariables[i]));
            // The tail points at Itan's own transform.
            _speechBubble.SetTail(transform);

            if (i + 1 < numBubbles)
                yield return Core.Utility.Coroutines.WaitForTime(_timeForEachBubble);
        }

        // Cleared before the last bubble closes, so IsTextSequenceSequencing turns false while the
        // final bubble is still visible. That lets Silence close it.
        textSequenceCoroutine = null;

        yield return null;
        yield return null;
    }
}
