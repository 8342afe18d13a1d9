using Core;

/// <summary>
/// Raised by Pushable when a move has ended.
/// </summary>
public delegate void StoppedCallback(Direction direction);
