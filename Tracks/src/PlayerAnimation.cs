/// <summary>
/// The player's animation states. The first four have one animation per direction.
/// </summary>
public enum PlayerAnimation
{
	Standing,
	Walk,
	Attack,
	Push,
	Die,
	GainItem,
}
