using System;
using System.Collections.Generic;
using System.Collections;

namespace Coroutines
{
    /// <summary>
    /// Provides controlled execution of coroutines
    /// </summary>
    public class Manager : Disposable
    {
        /// <summary>
        /// Pairs a coroutine with its layer. Entry has no Equals override, so the HashSet compares
        /// entries by reference.
        /// </summary>
        class Entry
        {
            public Coroutine Item;
            public CoroutineLayer Layer;

            public Entry(Coroutine item, CoroutineLayer layer)
            {
                this.Item = item;
                this.Layer = layer;
            }
        }

        static List<string> managerNames = new List<string>();

        HashSet<Entry> coroutines;

        /// <summary>
        /// Adds and removes are queued because Tick and StopAllCoroutines iterate the HashSet.
        /// Changing the set while enumerating it would throw.
        /// </summary>
        List<Entry> bufferedAdd;
        List<Entry> bufferedRemove;

        int nextID = 0;

        //state
        bool[] pausedLayers; //is the layer paused

        //getter
        public bool GetPause(CoroutineLayer layer) { return pausedLayers[(int)layer]; }

        //setter
        public void SetPause(CoroutineLayer layer, bool val) { pausedLayers[(int)layer] = val; }

        //helper to pause all except the desired layer
        public void PauseAllExcept(CoroutineLayer layer)
        {
            // Pauses every layer, then unpauses the given one. Layers that were paused before stay
            // paused too.
            for (int i = 0; i < (int)CoroutineLayer._NumLayers; ++i)
                pausedLayers[i] = true;
            pausedLayers[(int)layer] = false;
        }

        /// <summary>
        /// Creates a new manager
        /// </summary>
        /// <param name="name">The name of the manager</param>
        public Manager(string name)
        {
            //setting up the coroutine list
            coroutines = new HashSet<Entry>();
            bufferedAdd = new List<Entry>();
            bufferedRemove = new List<Entry>();

            //setting up identifier
            this.Name = name;
            nextID = 0;

            //state
            pausedLayers = new bool[(int)CoroutineLayer._NumLayers];
        }

        /// <summary>
        /// Returns the number of coroutines currently running in this manager
        /// </summary>
        public int RunningCount { get { return coroutines.Count; } }

        /// <summary>
        /// Returns the name of this manager
        /// </summary>
        public string Name { get; private set; }

        /// <summary>
        /// Starts running a coroutine on the given layer. It is added to execution on the next tick.
        /// </summary>
        /// <param name="coroutine">The coroutine to run</param>
        /// <param name="finalizer">An optional method to call when the coroutine completes</param>
        /// <param name="layer">The layer the coroutine runs on</param>
        /// <returns>An ID to control this coroutine</returns>
        public ICoroutineID StartCoroutine(IEnumerator coroutine, Finalizer finalizer = null, CoroutineLayer layer = CoroutineLayer.World)
        {
            // Ids start at 0 and grow with each start or CreateID, so they are unique within this
            // manager.
            Coroutine c = new Coroutine(coroutine, finalizer, nextID++, this);
            Entry e = new Entry(c, layer);
            bufferedAdd.Add(e);
            return c;
        }

        /// <summary>
        /// Reserves an id without scheduling anything. EnterID must be called later to attach an
        /// enumerator.
        /// </summary>
        public ICoroutineID CreateID()
        {
            return new Coroutine(nextID++);
        }

        public void EnterID(ICoroutineID id, IEnumerator coroutine, Finalizer finalizer = null, CoroutineLayer layer = CoroutineLayer.World)
        {
            (id as Coroutine).ManualInitialize(coroutine, finalizer, this);
            Entry e = new Entry(id as Coroutine, layer);
            bufferedAdd.Add(e);
        }

        /// <summary>
        /// Executes a coroutine all the way through, blocking until it has completed running.
        /// </summary>
        /// <param name="coroutine">The coroutine to run to completion</param>
        public void PlayThrough(IEnumerator coroutine)
        {
            ICoroutineID coroutineID = StartCoroutine(coroutine);
            // Moves the coroutine into the set so the Stop it triggers on completion finds and
            // removes it. This call also applies any other pending adds.
            ExecuteActions();

            // Layer pauses are ignored here. A wait condition that never passes, or a paused
            // coroutine, blocks forever.
            while (coroutineID.Step()) { }
        }

        /// <summary>
        /// Pauses the coroutine so that it will not execute
        /// </summary>
        /// <param name="id">The coroutine to pause</param>
        [System.Obsolete("Use ICoroutineID.Pause instead.")]
        public void PauseCoroutine(ICoroutineID id)
        {
            id.Pause();
        }

        /// <summary>
        /// Resumes the coroutine if it was previously paused
        /// </summary>
        /// <param name="id">The coroutine to resume execution</param>
        [System.Obsolete("Use ICoroutineID.Resume instead.")]
        public void ResumeCoroutine(ICoroutineID id)
        {
            id.Resume();
        }

        /// <summary>
        /// Stops the coroutine from running
        /// </summary>
        /// <param name="id">The coroutine to stop</param>
        [System.Obsolete("Use ICoroutineID.Stop instead.")]
        public void StopCoroutine(ICoroutineID id)
        {
            if (id != null)
                id.Stop();
        }

        /// <summary>
        /// Stops all coroutines currently executing
        /// </summary>
        public void StopAllCoroutines()
        {
            // Coroutines started since the last tick join the set first, so they are stopped too.
            // Stop only queues removals, so the set stays unchanged while it is enumerated. The
            // ExecuteActions after the loop then applies them.
            ExecuteActions();
            foreach (var e in coroutines)
                e.Item.Stop();
            ExecuteActions();
        }

        /// <summary>
        /// Steps all coroutines forward by 1 step
        /// </summary>
        public void Tick()
        {
            //apply any pending additions and removals
            ExecuteActions();

            //execute any unpaused coroutines
            foreach (var e in coroutines)
            {
                //helper for pausing
                if (GetPause(e.Layer)) continue;

                e.Item.Step();
            }

            // Applies removals from coroutines that finished this tick, and adds made by
            // finalizers or steps.
            ExecuteActions();
        }

        /// <summary>
        /// Manually invokes Step() on a coroutine in this manager.
        /// </summary>
        [System.Obsolete("Use ICoroutineID.Step instead")]
        public bool Step(ICoroutineID coroutineID)
        {
            return coroutineID.Step();
        }

        /// <summary>
        /// Removes a coroutine from execution, this happens automatically when a
        /// coroutine completes execution
        /// </summary>
        /// <param name="coroutine">Coroutine to remove</param>
        internal void Remove(Coroutine coroutine)
        {
            // coroutines is null after Dispose, so Stop on a coroutine after Dispose queues
            // nothing.
            if (coroutines != null)
            {
                // Linear search by reference. A coroutine that is still only in bufferedAdd is
                // dropped from there, so stopping it before the next tick never adds it.
                bufferedAdd.RemoveAll(e => e.Item == coroutine);
                foreach (var e in coroutines)
                {
                    if (e.Item == coroutine)
                    {
                        bufferedRemove.Add(e);
                        break;
                    }
                }
            }
        }

        private void ExecuteActions()
        {
            foreach (var item in bufferedAdd)
            {
                // Adds run before removes, so an entry added and stopped in the same batch is
                // removed as well.
                coroutines.Add(item);
            }
            foreach (var item in bufferedRemove)
            {
                coroutines.Remove(item);
            }

            bufferedRemove.Clear();
            bufferedAdd.Clear();
        }

        protected override void CleanUpManagedResources()
        {
            coroutines.Clear();
            coroutines = null;
        }

        protected override void CleanUpNativeResources()
        {
        }
    }
}
