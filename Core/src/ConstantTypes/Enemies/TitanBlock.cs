namespace Core.ConstantTypes.Enemies
{
  /// <summary>
  /// Collection of constants relating to the TitanBlock class
  /// </summary>
  public class TitanBlock : Pushable
  {
  }
}
