/*
 * Handle to one coroutine: pause, resume or advance it one step.
 */
namespace Coroutines
{
    public interface ICoroutineID
    {
        bool Paused { get; }
        bool Active { get; }

        void Pause();
        void Resume();
        bool Step();
    }
}
