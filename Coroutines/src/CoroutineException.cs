using System;

namespace Coroutines
{
    /// <summary>
    /// An exception class for exceptions thrown during coroutines.
    /// </summary>
    public class CoroutineException : Exception
    {
        /// <summary>
        /// Internal constructor, so only this library throws this type.
        /// </summary>
        internal CoroutineException(string message) : base(message) { }
    }
}
