namespace Core.ConstantTypes
{
  /// <summary>
  /// Collection of constants relating to the Thorn class
  /// </summary>
  public class Thorn : Projectile
  {
  }
}
