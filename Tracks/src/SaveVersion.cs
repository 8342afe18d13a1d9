/// <summary>
/// Save file versions, stored by name; a save of another version is refused.
/// </summary>
public enum SaveVersion
{
	Version19,
}
