/*
 * Contract for objects that can remove themselves through Remove.
 */
namespace Core
{
    public interface IDynamic
    {
        void Remove();
    }
}
