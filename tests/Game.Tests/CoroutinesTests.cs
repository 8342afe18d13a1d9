/*
 * Drives a Coroutines.Manager directly through Tick, with no engine frames, to check how
 * coroutines start, nest, wait, pause, stop and fail. Run is the common test coroutine: it logs
 * its step index before yielding each given value and logs the value count when done, so the log
 * shows how far it got. Nest, FailingStep and Wait supply a nested enumerator, a throwing step and
 * a wait condition to yield. RunningCount and ICoroutineID.Active are read after the ticks to
 * confirm that a finished or stopped coroutine is gone.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Coroutines;
using Xunit;

namespace Game.Tests
{
    public class CoroutinesTests
    {
        [Fact]
        public void StartedCoroutineRunsFromTheNextTickToItsEnd()
        {
            var manager = new Manager("job");
            var log = new List<int>();
            int finalized = 0;
            // Nothing runs inside StartCoroutine, so the log stays empty until the first Tick.
            ICoroutineID id = manager.StartCoroutine(Run(log, null, null), _ => finalized++);
            Assert.Empty(log);
            for (int i = 0; i < 5; ++i) manager.Tick();
            // 0 is logged at the first step, 1 after the first null and 2 at the end. The extra
            // ticks add nothing, and the finalizer runs once.
            Assert.Equal(new[] { 0, 1, 2 }, log);
            Assert.Equal(1, finalized);
            Assert.False(id.Active);
            Assert.Equal(0, manager.RunningCount);
        }

        /// <summary>
        /// A wait condition answering what its function returns.
        /// </summary>
        class Wait : IYieldAction
        {
            readonly Func<bool> answer;
            public Wait(Func<bool> answer) { this.answer = answer; }
            /// <summary>
            /// True lets the coroutine go past the yield, and false holds it for another tick.
            /// </summary>
            public bool ContinueExecute() { return answer(); }
        }

        /// <summary>
        /// Logs its step index before each yield of the given values, and their count at its end.
        /// </summary>
        static IEnumerator Run(List<int> log, params object[] yields)
        {
            for (int i = 0; i < yields.Length; ++i)
            {
                log.Add(i);
                yield return yields[i];
            }
            log.Add(yields.Length);
        }

        /// <summary>
        /// Logs depth on entry and 10 + depth on exit, yielding a nested level in between.
        /// </summary>
        static IEnumerator Nest(List<int> log, int depth)
        {
            log.Add(depth);
            // Yielding an enumerator makes it run as a nested level before this one continues.
            if (depth > 0) yield return Nest(log, depth - 1);
            yield return null;
            log.Add(10 + depth);
        }

        static IEnumerator FailingStep()
        {
            yield return null;
            throw new InvalidOperationException("step");
        }

        static void Tick(Manager manager, int times)
        {
            for (int i = 0; i < times; ++i) manager.Tick();
        }

        [Fact]
        public void YieldedEnumeratorRunsToItsEndBeforeItsParentResumes()
        {
            var manager = new Manager("nest");
            var log = new List<int>();
            manager.StartCoroutine(Nest(log, 2));
            Tick(manager, 20);
            // Entering logs 2, 1, 0. The innermost level finishes first, so the exits come as 10,
            // 11, 12.
            Assert.Equal(new[] { 2, 1, 0, 10, 11, 12 }, log);
        }

        [Fact]
        public void YieldActionHoldsTheCoroutineUntilItAnswersTrue()
        {
            var manager = new Manager("wait");
            var log = new List<int>();
            bool ready = false;
            int asked = 0;
            manager.StartCoroutine(Run(log, new Wait(() => { asked++; return ready; })));
            Tick(manager, 4);
            Assert.Equal(new[] { 0 }, log);
            // The first tick runs step 0 and yields the Wait. Each of the other three ticks asks
            // it once and gets false.
            Assert.Equal(3, asked);
            ready = true;
            manager.Tick();
            // Once it answers true, the coroutine goes on, logs 1 and ends within the same tick.
            Assert.Equal(new[] { 0, 1 }, log);
            Assert.Equal(0, manager.RunningCount);
        }

        [Fact]
        public void PausedLayerHoldsItsCoroutines()
        {
            var manager = new Manager("pause");
            var world = new List<int>();
            var player = new List<int>();
            manager.StartCoroutine(Run(world, null, null));
            manager.StartCoroutine(Run(player, null, null), null, CoroutineLayer.Player);
            // This holds the first coroutine, which was started without a layer; the test relies
            // on that being World.
            manager.PauseAllExcept(CoroutineLayer.Player);
            Tick(manager, 2);
            Assert.Empty(world);
            Assert.Equal(new[] { 0, 1 }, player);
            manager.SetPause(CoroutineLayer.Player, true);
            manager.SetPause(CoroutineLayer.World, false);
            manager.Tick();
            // Swapping the pauses lets World take its first step and log 0, while Player stays at
            // 0, 1.
            Assert.Equal(new[] { 0 }, world);
            Assert.Equal(new[] { 0, 1 }, player);
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)] // a throwing finalizer is cleared all the same
        public void StopRemovesTheCoroutineAndRunsItsFinalizerOnce(bool finalizerThrows)
        {
            var manager = new Manager("stop");
            var log = new List<int>();
            int finalized = 0;
            ICoroutineID seen = null;
            bool activeSeen = true;
            ICoroutineID id = manager.StartCoroutine(Run(log, null, null, null), c =>
            {
                finalized++;
                seen = c;
                // Active is read inside the finalizer, and the test expects it to be false
                // already.
                activeSeen = c.Active;
                if (finalizerThrows) throw new InvalidOperationException("finalizer");
            });
            manager.Tick();
            // A throwing finalizer makes Stop throw CoroutineException, yet the coroutine is still
            // removed. The second Stop does nothing, so finalized stays at 1.
            if (finalizerThrows) Assert.Throws<CoroutineException>(() => id.Stop());
            else id.Stop();
            id.Stop();
            Tick(manager, 5);
            Assert.Equal(new[] { 0 }, log);
            Assert.Equal(1, finalized);
            Assert.Same(id, seen);
            Assert.False(activeSeen);
            Assert.Equal(0, manager.RunningCount);
        }

        [Fact]
        public void PlayThroughRunsTheCoroutineToItsEndAtOnce()
        {
            var manager = new Manager("play");
            var log = new List<int>();
            // PlayThrough runs every step at once and passes the Wait because it answers true, so
            // the log is full before any Tick.
            manager.PlayThrough(Run(log, null, new Wait(() => true), null));
            Assert.Equal(new[] { 0, 1, 2, 3 }, log);
            manager.Tick();
            Assert.Equal(0, manager.RunningCount);
        }

        [Theory]
        [InlineData(0)] // a step throws
        [InlineData(1)] // a wait condition throws
        [InlineData(2)] // an unknown yield type
        public void FaultsComeOutAsCoroutineException(int fault)
        {
            var manager = new Manager("fault");
            // Each fault case yields a different value: a nested step that throws, a wait
            // condition that throws, or the int 5, which is not a yield type the manager handles.
            object yielded = fault == 0 ? FailingStep()
                : fault == 1 ? new Wait(() => throw new InvalidOperationException("wait"))
                : (object)5;
            manager.StartCoroutine(Run(new List<int>(), yielded));
            // Four ticks are enough to reach each fault, and every fault comes out of Tick as
            // CoroutineException.
            Assert.Throws<CoroutineException>(() => Tick(manager, 4));
        }
    }
}
