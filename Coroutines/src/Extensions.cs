/*
 * Stops a coroutine through its handle by casting it to the concrete coroutine; a null handle is
 * ignored.
 */
namespace Coroutines
{
    public static class Extensions
    {
        public static void Stop(this ICoroutineID coroutine)
        {
            if (coroutine != null)
            {
                (coroutine as Coroutine).Stop();
            }
        }
    }
}
