/// <summary>
/// Game languages; Num comes last, so it equals the count, which is 1.
/// </summary>
public enum Languages
{
    English,
    Num
}
