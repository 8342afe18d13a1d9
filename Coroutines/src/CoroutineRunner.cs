using System;
using System.Collections.Generic;
using System.Collections;

namespace Coroutines
{
    /// <summary>
    /// One coroutine and its handle. Nested iterators are kept on a stack so that a yielded
    /// IEnumerator runs to its end before its parent resumes.
    /// </summary>
    internal class Coroutine : ICoroutineID, IEquatable<Coroutine>
    {
        private Stack<IEnumerator> stack; //used for nested coroutines
        private IEnumerator current; //the current coroutine level
        private Finalizer finalizer; //invoked on coroutine completion
        private int id = 0;
        private Manager manager;

        /// <summary>
        /// Creates only an id. ManualInitialize must run before Step, ShouldRun or ToString,
        /// because stack and current are still null here.
        /// </summary>
        public Coroutine(int id)
        {
            this.id = id;
        }

        public Coroutine(IEnumerator enumerator, Finalizer finalizer, int id, Manager manager)
        {
            this.id = id;

            ManualInitialize(enumerator, finalizer, manager);
        }

        /// <summary>
        /// Resets the nested stack and clears Paused, so an id given to EnterID starts over at its
        /// new enumerator.
        /// </summary>
        public void ManualInitialize(IEnumerator enumerator, Finalizer finalizer, Manager manager)
        {
            this.finalizer = finalizer;
            this.manager = manager;

            //inital corotuine creation
            stack = new Stack<IEnumerator>();
            current = enumerator;
            Active = true;
            Paused = false;
        }

        public bool Paused { get; private set; }
        public bool Active { get; private set; }

        /// <summary>
        /// Decides whether to advance this frame. A null yield always runs, an IYieldAction runs
        /// only when ContinueExecute returns true, and a nested IEnumerator always runs. Any other
        /// yield type throws.
        /// </summary>
        private bool ShouldRun()
        {
            if (Paused || !Active)
                return false;

            // current.Current is null before the first MoveNext, so a fresh coroutine or a resumed
            // parent also runs here.
            if (current.Current == null)
            {
                return true; //always run while waiting for the next frame
            }

            IYieldAction ya = current.Current as IYieldAction;
            if (ya != null)
            {
                bool ret;

                try
                {
                    ret = ya.ContinueExecute();
                }
                catch (Exception e)
                {
                    // Wraps the failure with the coroutine id. The coroutine stays Active and its
                    // finalizer does not run.
                    throw new CoroutineException(String.Format(
                        "An exception was thrown during a wait condition ({0}) returned from coroutine {1}.\n{2}",
                           ya, id, e));
                }

                return ret;
            }

            if (current.Current is IEnumerator)
            {
                return true;
            }

            throw new CoroutineException(String.Format(
                "Unknown return value from coroutine {0}. Return type was {1}",
                    id, current.Current.GetType().FullName));
        }

        //running the current coroutine level
        private bool RunCurrent()
        {
            bool ret;

            try
            {
                //running a step in a coroutine (which will *always* be an iterator)
                if (current.MoveNext())
                {
                    //this coroutine returned a nested coroutine, so create a new instance and continue executing it
                    IEnumerator nested = current.Current as IEnumerator;
                    if (nested != null)
                    {
                        stack.Push(current);
                        current = nested;
                    }

                    ret = true;
                }
                else //this coroutine completed or a nested coroutine completed
                {
                    //there's more levels left pop off the stack and continue executing
                    if (stack.Count > 0)
                    {
                        // The parent's Current is still the finished child enumerator, so
                        // ShouldRun lets the parent run on the next step.
                        current = stack.Pop();
                        ret = true;
                    }
                    else //no more levels so mark the coroutine as completed
                        ret = false;
                }
            }
            catch (Exception e)
            {
                throw new CoroutineException(String.Format(
                    "An exception was thrown during the execution of the coroutine {0}.\n{1}",
                        id, e));
            }

            return ret;
        }

        public override string ToString()
        {
            return String.Format("{0}, Stack size {1}, Finalizer {2}",
                id.ToString(), stack.Count.ToString(), (finalizer != null) ? "true" : "false");
        }

        /// <summary>
        /// Active is cleared before removal and before the finalizer runs, so the finalizer sees an
        /// inactive id. Removal is only queued in the manager and takes effect at its next
        /// ExecuteActions.
        /// </summary>
        public void Stop()
        {
            this.Active = false;
            // An id from CreateID has no manager until EnterID.
            if (manager != null)
                manager.Remove(this);

            //calling the finalizer if set
            if (finalizer != null)
            {
                try
                {
                    finalizer(this);
                }
                catch (Exception e)
                {
                    throw new CoroutineException(String.Format(
                        "An exception was thrown during the finalizer for coroutine {0}.\n{1}",
                            id, e));
                }
                finally
                {
                    // Cleared even when the finalizer throws, so calling Stop again never runs it
                    // twice.
                    finalizer = null; //clear the finalizer
                }
            }
        }

        public void Pause()
        {
            Paused = true;
        }

        public void Resume()
        {
            Paused = false;
        }

        /// <summary>
        /// Returns false only on the step that finishes the coroutine. When paused, inactive or
        /// waiting it returns true, so a loop on Step never ends for a paused coroutine.
        /// </summary>
        public bool Step()
        {
            //checking if the coroutine should be executed this frame
            if (ShouldRun())
            {
                //running a step in the coroutine
                bool ret = RunCurrent();

                //the coroutine has completed so ..
                if (!ret)
                {
                    this.Stop();
                }

                return ret;
            }

            //carry on like nothing is wrong
            return true;
        }

        /// <summary>
        /// Equality needs both the id and the owning manager, because ids are only unique within
        /// one manager. GetHashCode is not overridden.
        /// </summary>
        public bool Equals(Coroutine other)
        {
            return this.id == other.id && this.manager == other.manager;
        }
    }

    /// <summary>
    /// Class that is garbage collected *and* allows the user to release the resource
    /// at a deterministic time. To use this class, override CleanUpNativeResources
    /// and CleanUpManagedResources to free unmanaged resources such as graphics memory.
    /// CleanUpManagedResources is called before CleanUpNativeResources.
    /// </summary>
    public abstract class Disposable : IDisposable
    {
        /// <summary>
        /// Called from Dispose, you should release all of your managed resources (any objects
        /// that implement IDisposable) in this method.
        /// </summary>
        protected abstract void CleanUpManagedResources();

        /// <summary>
        /// Called from Dispose and the GC's finalizer. You should release all your unmanaged
        /// resources in this method.
        /// </summary>
        protected abstract void CleanUpNativeResources();

        /// <summary>
        /// Called by the GC when it finalizes the object. This is done automatically when the
        /// object is no longer referenced and the GC runs.
        /// Do not override.
        /// </summary>
        ~Disposable()
        {
            // The finalizer thread only frees native resources, because managed objects may
            // already be collected at that point.
            CleanUpNativeResources();
        }

        /// <summary>
        /// Called by the user to release resources at a deterministic time.
        /// Do not override.
        /// </summary>
        public void Dispose()
        {
            CleanUpManagedResources();
            CleanUpNativeResources();
            GC.SuppressFinalize(this); //CleanUpNativeResources already done, we don't need to finalize too
        }
    }
}
