/// <summary>
/// Called when the platform has handled an achievement request.
/// </summary>
public delegate void achivementSystemDone();
