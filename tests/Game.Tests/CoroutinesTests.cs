using System.Collections;
using System.Collections.Generic;
using Coroutines;
using Xunit;

namespace Game.Tests
{
    public class CoroutinesTests
    {
        static IEnumerator Count(List<int> log, int n)
        {
            for (int i = 0; i < n; ++i)
            {
                log.Add(i);
                yield return null;
            }
        }

        [Fact]
        public void StartedCoroutineRunsFromTheNextTickToItsEnd()
        {
            var manager = new Manager("job");
            var log = new List<int>();
            int finalized = 0;
            ICoroutineID id = manager.StartCoroutine(Count(log, 3), _ => finalized++);
            Assert.Empty(log);
            for (int i = 0; i < 5; ++i) manager.Tick();
            Assert.Equal(new[] { 0, 1, 2 }, log);
            Assert.Equal(1, finalized);
            Assert.False(id.Active);
            Assert.Equal(0, manager.RunningCount);
        }
    }
}
