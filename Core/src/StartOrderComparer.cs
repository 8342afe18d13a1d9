using System.Collections.Generic;

namespace Core
{
  /// <summary>
  /// Compares two StartOrders, returning an integer indicating their relative position in a given sort order. Used in combination with the built-in C# List.Sort function.
  /// </summary>
  internal class StartOrderComparer : IComparer<UpdateManager.Entry>
  {
    /// <summary>
    /// Stateless, so one shared instance serves every sort.
    /// </summary>
    public static readonly StartOrderComparer Default = new StartOrderComparer();

    /// <summary>
    /// Compares two entries by their StartOrder.
    /// </summary>
    /// <returns>
    /// A signed integer that indicates the relative values of x and y, as shown in the following table.Less than zero : x is less than y.Zero : x equals y.Greater than zero : x is greater than y.
    /// </returns>
    /// <param name="x">The first object to compare.</param><param name="y">The second object to compare.</param>
    public int Compare(UpdateManager.Entry x, UpdateManager.Entry y)
    {
      // Entries with the same StartOrder compare equal, so they end up in no defined sequence
      // after List.Sort.
      if (x == y) return 0;
      if (x.StartOrder < y.StartOrder) return -1;
      if (x.StartOrder > y.StartOrder) return 1;
      return 0;
    }

  }
}
