namespace Coroutines
{
    //how to use coroutine layers
    //startcoroutine(x, layer = enum.self)
    //some method in some class runs at some point -> pause manager->PauseAllExcept(layer)
    public enum CoroutineLayer
    {
        World,
        Map,
        PauseMenu,
        Chest,
        Player,
        Cutscene,
        Audio,
        Tippsie,

        GuiIngame,
        Layer9,

        /// <summary>
        /// Must stay last. Its value is the layer count and sizes the manager's paused array.
        /// </summary>
        _NumLayers,
    }

}
