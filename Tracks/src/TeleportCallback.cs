/// <summary>
/// Raised by Character.Teleport once the feet are on the target tile.
/// </summary>
public delegate void TeleportCallback();
