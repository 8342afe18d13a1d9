namespace World
{
	/// <summary>
	/// The wall shadow shapes, one for each prefab of the WallShadowMap.
	/// </summary>
	public enum ShadowShape
	{
		LShape,
		HorizontalEdge,
		VerticalEdge,
		Box,
		Horizontal,
		Vertical
	}
}
