using System.Collections.Generic;

namespace Core
{
  /// <summary>
  /// Compares two UpdateOrders, returning an integer indicating their relative position in a given sort order.
  /// </summary>
  internal class UpdateOrderComparer : IComparer<UpdateManager.Entry>
  {
    /// <summary>
    /// Stateless, so one shared instance serves every sort.
    /// </summary>
    public static readonly UpdateOrderComparer Default = new UpdateOrderComparer();

    /// <summary>
    /// Compares two entries by their UpdateOrder.
    /// </summary>
    /// <returns>
    /// A signed integer that indicates the relative values of x and y, as shown in the following table.Less than zero : x is less than y.Zero : x equals y.Greater than zero : x is greater than y.
    /// </returns>
    /// <param name="x">The first object to compare.</param><param name="y">The second object to compare.</param>
    public int Compare(UpdateManager.Entry x, UpdateManager.Entry y)
    {
      // Never returns 0 for two distinct entries, even with equal UpdateOrder. This breaks the
      // usual comparer contract, and entries with the same order are left in no defined sequence.
      if (x == y) return 0;
      if (x.UpdateOrder < y.UpdateOrder) return -1;
      return 1;
    }
  }
}
