namespace Coroutines
{
    /// <summary>
    /// Interface that must be implemented by all wait conditions
    /// </summary>
    public interface IYieldAction
    {
        /// <summary>
        /// Return true if execution should continue
        /// </summary>
        bool ContinueExecute();
    }
}
