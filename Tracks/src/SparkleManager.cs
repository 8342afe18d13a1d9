/*
 * Creates and tracks sparkle effects that fly from trigger objects toward portals, positions or
 * targets, grouping each launch in a SparkleCollection. New launches first force-remove any
 * earlier collection aimed at the same group, target or position. LateTick ticks every collection,
 * which fires its end callback once all of its sparkles have ended, then drops finished ones. Room
 * and zone transitions clear everything.
 */
using UnityEngine;
using System.Collections;
using World.Interfaces;
using System.Collections.Generic;

public class SparkleManager : MonoBehaviour, Core.IUpdatable, IWorldObject
{
    [SerializeField]
    Sparkle _triggerSparklePrefab;

    [SerializeField]
    Sparkle _enemySparklePrefab;

    delegate void OnSparkleCollectionEnd(object[] data);

    /// <summary>
    /// One launch: its sparkles, an optional callback run with userData once every sparkle has
    /// ended, and the trigger group for grouped launches. userData[0] is also the key the
    /// RemoveIfAlreadySparkling overloads match against.
    /// </summary>
    class SparkleCollection
    {
        public List<Sparkle> sparkles;
        public OnSparkleCollectionEnd endFunc;
        public object[] userData;
        public World.Interfaces.ITriggerGroup triggerGroup;
        public bool Done { get; private set; }

        public SparkleCollection()
        {
            sparkles = new List<Sparkle>();
            Done = false;
        }


        /// <summary>
        /// Waits until every sparkle reports HasEnded, then calls endFunc once if it is set, and
        /// marks the collection Done either way so LateTick drops it. A collection with no sparkles
        /// finishes on its first tick.
        /// </summary>
        public void Tick()
        {
            if (Done)
            {
                return;
            }
            foreach (Sparkle sparkle in sparkles)
            {
                if (!sparkle.HasEnded)
                {
                    return;
                }
            }

            if (!Done && endFunc != null)
            {
                endFunc(userData);
                Done = true;
            }
            else if (endFunc == null)
            {
                Done = true;
            }
        }

        /// <summary>
        /// Marks the collection Done without calling endFunc and removes only the sparkles still
        /// running.
        /// </summary>
        public void ForceRemove()
        {
            if (Done)
            {
                return;
            }

            Done = true;
            foreach (Sparkle sparkle in sparkles)
            {
                if (!sparkle.HasEnded)
                {
                    sparkle.Remove();
                }
            }
        }
    }
    List<SparkleCollection> sparkleCollections;

    /// <summary>
    /// StartCoroutine runs Starting only up to its first yield, which comes before any other step,
    /// so registration happens a frame later, after the list below exists.
    /// </summary>
    public void Start()
    {
        StartCoroutine(Starting());
        sparkleCollections = new List<SparkleCollection>(30);
    }

    IEnumerator Starting()
    {
        yield return null;
        Services.World.AddObject(this);
        Core.UpdateManager.Add(this);
    }

    /// <summary>
    /// A group that already has a collection, even a finished one not yet removed, is ignored.
    /// </summary>
    public void TriggerUnlocked(ITriggerGroup triggerGroup)
    {
        foreach (SparkleCollection sc in sparkleCollections)
        {
            if (sc.triggerGroup == triggerGroup)
            {
                return;
            }
        }
        // With a single trigger object no meeting point is needed: one sparkle flies from it to
        // each portal, aimed at the portal position offset by (0.5, -0.5).
        if (triggerGroup.TriggerObjects.Count == 1)
        {
            for (int i = 0; i < triggerGroup.PortalObjects.Count; i++)
            {
                RemoveIfAlreadySparkling(triggerGroup);
                Services.SparkleManager.CreateSingle(triggerGroup.TriggerObjects[0].SparklePosition, triggerGroup.PortalObjects[i].transform.position + new Vector3(0.5f, -0.5f), false);
            }
            return;
        }

        RemoveIfAlreadySparkling(triggerGroup);
        SparkleCollection collection = new SparkleCollection();
        collection.triggerGroup = triggerGroup;
        Vector3 meetPosition = Vector3.zero;
        // The meeting point is the average trigger position: for triggers at (0,0), (2,0) and
        // (4,3), share is 1/3 and the point is (2,1).
        float share = 1.0f / triggerGroup.TriggerObjects.Count;
        foreach (ITriggerObject trig in triggerGroup.TriggerObjects)
        {
            meetPosition += trig.SparklePosition * share;
        }

        foreach (ITriggerObject trig in triggerGroup.TriggerObjects)
        {
            Sparkle clone = Instantiate(_triggerSparklePrefab, trig.SparklePosition, Quaternion.identity) as Sparkle;
            clone.Begin(trig.SparklePosition, meetPosition);
            clone.Life = 0.0f;
            collection.sparkles.Add(clone);
        }

        object[] portals = triggerGroup.PortalObjects.ToArray();

        for (int i = 0; i < triggerGroup.PortalObjects.Count; i++)
        {
            portals[i] = triggerGroup.PortalObjects[i];
        }
        // The portals travel as userData, so the end callback can reach them once the trigger
        // sparkles have met.
        collection.userData = portals;

        // Once every trigger sparkle has ended, one new sparkle goes from the captured meeting
        // point to each portal, cast to GameObject and offset by (0.5, -0.5).
        collection.endFunc = delegate(object[] data)
        {
            for (int i = 0; i < data.Length; i++)

            {
                Services.SparkleManager.CreateSingle(meetPosition, (data[i] as GameObject).transform.position + new Vector3(0.5f, -0.5f), false);
            }
        };
        sparkleCollections.Add(collection);
    }

    /// <summary>
    /// Replaces any collection keyed by this same end position, then launches one sparkle; red
    /// picks the enemy prefab. With no end callback set, the collection is dropped once its sparkle
    /// ends.
    /// </summary>
    public void CreateSingle(Vector3 startingPosition, Vector3 endPosition, bool red = false)
    {
        RemoveIfAlreadySparkling(endPosition);

        SparkleCollection collection = new SparkleCollection();
        collection.userData = new object[] { endPosition };
        
        Sparkle clone = Instantiate(red ? _enemySparklePrefab : _triggerSparklePrefab, startingPosition, Quaternion.identity) as Sparkle;
        clone.Begin(startingPosition, endPosition);
        collection.sparkles.Add(clone);
        sparkleCollections.Add(collection);
    }

    /// <summary>
    /// Works like the position overload, but the sparkle follows endTarget and duplicates are
    /// matched by target reference.
    /// </summary>
    public void CreateSingle(Vector3 startingPosition, ISparkleObject endTarget, bool red = false)
    {
        RemoveIfAlreadySparkling(endTarget);

        SparkleCollection collection = new SparkleCollection();
        collection.userData = new object[] { endTarget };

        Sparkle clone = Instantiate(red ? _enemySparklePrefab : _triggerSparklePrefab, startingPosition, Quaternion.identity) as Sparkle;
        clone.Begin(startingPosition, endTarget);
        collection.sparkles.Add(clone);
        sparkleCollections.Add(collection);
    }


    private void RemoveIfAlreadySparkling(ITriggerGroup triggerGroup)
    {
        foreach (SparkleCollection sc in sparkleCollections)
        {
            if (sc.triggerGroup == triggerGroup)
            {
                sc.ForceRemove();
            }
        }
    }

    private void RemoveIfAlreadySparkling(ISparkleObject endTarget)
    {
        foreach (SparkleCollection sc in sparkleCollections)
        {
            // Only collections whose first userData item is an ISparkleObject can match.
            ISparkleObject target = sc.userData[0] as ISparkleObject;
            if (target != null && target == endTarget)
            {
                sc.ForceRemove();
            }
        }
    }

    private void RemoveIfAlreadySparkling(Vector3 targetPosition)
    {
        foreach (SparkleCollection sc in sparkleCollections)
        {
            // A boxed Vector3 casts to a Vector3? with a value, and anything else gives none, so
            // only position-keyed collections match, using Unity's approximate Vector3 equality.
            Vector3? position = sc.userData[0] as Vector3?;
            if (position.HasValue && position.Value == targetPosition)
            {
                sc.ForceRemove();
            }
        }
    }

    /// <summary>
    /// Removes every sparkle, ended or not, and drops all collections without running their end
    /// callbacks.
    /// </summary>
    private void Clear()
    {
        foreach (SparkleCollection collection in sparkleCollections)
        {
            foreach (Sparkle sparkle in collection.sparkles)
            {
                sparkle.Remove();
            }
        }
        sparkleCollections.Clear();
    }

    #region IWorldObject methods
    public void PreRoomTransitionBegin(ITransportationObject triggeredObject, bool restartingRoom)
    {
    }

    public void PreRoomTransitionTick(float f)
    {
    }
    public void PreRoomTransitionEnd()
    {
    }
    public void RoomTransitionBegin(ITransportationObject triggeredObject)
    {
        Clear();
    }

    public void RoomTransitionTick(float f)
    {
    }

    public void RoomTransitionEnd()
    {
    }

    public void ZoneTransitionBegin(ITransportationObject triggeredObject, bool restartingRoom)
    {
        Clear();
    }

    public void ZoneTransitionFadeOutTick(float f)
    {
    }

    public void ZoneTransitionFadeOutEnd()
    {
    }

    public void ZoneTransitionFadeInBegin()
    {
    }

    public void ZoneTransitionFadeInTick(float f)
    {
    }

    public void ZoneTransitionEnd()
    {
    }
    #endregion

    #region Core.IUpdatable implementation
    public int UpdateOrder
    {
        get { return Core.Constants.UpdateOrder.Sparks; }
    }

    public int StartOrder
    {
        get { return Core.Constants.StartupOrder.Sparks; }
    }

    public void Initialize()
    {

    }

    public void Cleanup()
    {

    }

    public void Tick()
    {
    }

    /// <summary>
    /// Ticking comes first, so a collection that finishes this frame is removed in the same call;
    /// the index steps back after RemoveAt so the next item is not skipped.
    /// </summary>
    public void LateTick()
    {
        for (int i = 0; i < sparkleCollections.Count; i++)
        {
            sparkleCollections[i].Tick();
        }

        for (int i = 0; i < sparkleCollections.Count; i++)
        {
            if (sparkleCollections[i].Done)
            {
                sparkleCollections.RemoveAt(i--);
            }
        }
    }
    #endregion

}
