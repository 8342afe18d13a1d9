namespace Core
{
    /// <summary>
    /// _NumLayers gives the layer count and must stay last; add new layers before it.
    /// </summary>
    public enum UpdateLayer
    {
        World,
        Map,
        PauseMenu,
        Chest,
        Player,
        Cutscene,
        Tippsie,
        Layer7,
        Layer8,
        Layer9,
        _NumLayers,
        // Other spellings the game uses.
        GameLayers = World, Gameplay = World, Base = World, Camera = World, GuiIngame = Layer7, Top = Layer7,
        MapPlayerItem = Player, GuiDialog = Tippsie, GuiIngamePaused = PauseMenu, Dialog = Cutscene,
    }

    /// <summary>
    /// UpdateOrder and StartOrder are plain ints used to order updatables; Tick and LateTick are
    /// per-frame calls.
    /// </summary>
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
