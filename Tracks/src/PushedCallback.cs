using Core;

/// <summary>
/// Raised by Pushable when a push starts moving it one tile.
/// </summary>
public delegate void PushedCallback(Direction direction);
