using System;
using System.Collections;

namespace Core.Utility
{
  /// <summary>
  /// Provides utility methods for dealing with Coroutines.
  /// </summary>
  public static class Coroutines
  {
    /// <summary>
    /// Calls a delegate repeatedly during a time period.
    /// </summary>
    /// <param name="actionTime">
    /// Amount of time in seconds for the coroutine to run.
    /// </param>
    /// <param name="action">
    /// Function to be called repeatedly. The delegate's argument relates to the current time interval. It's a fraction scaled between 0.0 and 1.0, where 0.0 represents the start of the interval, and 1.0 represents the end.
    /// </param>
    /// <returns>
    /// The enumerator.
    /// </returns>
    public static IEnumerator DoActionForTime(float actionTime, Action<float> action)
    {
      // Counts time in fixed steps of Constants.Elapsed instead of real frame time, so a slow
      // frame does not shorten the run.
      var time = 0f;

      while (time < actionTime)
      {
        time += Constants.Elapsed;
        // The fraction can go slightly above 1 on the last call. Example: 0.1 s takes 6 steps of
        // about 0.0167 s, and rounding may end just past 1. A zero or negative actionTime never
        // calls the action at all.
        action(time / actionTime);
        yield return null;
      }
    }

    /// <summary>
    /// Creates a cooldown of a certain time.
    /// </summary>
    /// <param name="waitTime">
    /// Time in seconds.
    /// </param>
    /// <returns>
    /// The enumerator.
    /// </returns>
    public static IEnumerator WaitForTime(float waitTime)
    {
      var time = 0f;

      // Waits about waitTime * 60 frames; zero or negative waits no frames.
      while (time < waitTime)
      {
        time += Constants.Elapsed;
        yield return null;
      }
    }
  }
}
