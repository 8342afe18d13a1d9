/*
 * Callback a coroutine runs when it stops, given that coroutine's handle.
 */
namespace Coroutines
{
    public delegate void Finalizer(ICoroutineID id);
}
