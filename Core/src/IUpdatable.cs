/*
 * Update layers, plus the lifecycle contract for ticked objects, which are ordered by UpdateOrder
 * and StartOrder.
 */
namespace Core
{
    public enum UpdateLayer
    {
        World,
        Map,
        PauseMenu,
        Chest,
        Player,
        Cutscene,
        Tippsie,
        GuiIngame,
        Layer8,
        Layer9,
        /// <summary>
        /// This is the last member, so its value, 10, is the layer count.
        /// </summary>
        _NumLayers,
    }

    public interface IUpdatable
    {
         int UpdateOrder { get; }
         int StartOrder { get; }

         void Initialize();
         void Cleanup();
         void Tick();
         void LateTick();
    }
}
