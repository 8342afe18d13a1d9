/*
 * Keeps a per-room grid of tile colours lit by registered light sources and shown through a
 * texture on this object, one texel per tile. Light sources and block transforms register
 * themselves, and any change to them sets a dirty flag. Tick recomputes each source's
 * visibility-limited intensity map only when that flag is set. It still redraws the colour grid
 * and uploads it on every tick, so colour and intensity changes appear at once. Setup must run
 * before anything else, and Activate and Deactivate, driven by room transitions, add the map to
 * and remove it from the update manager.
 */
using UnityEngine;
using System.Collections.Generic;
using static Core.ConstantTypes.Lightings;
using World.Interfaces;

public class LightMap : MonoBehaviour, Core.IUpdatable, World.Interfaces.IRoomObjectTransitions
{
    /// <summary>
    /// Pairs a light with its own cached intensity map, so Draw can re-tint without recomputing
    /// visibility.
    /// </summary>
    private struct Source
    {
        public LightSource Light;

        /// <summary>
        /// Per-tile falloff from 0 to 1. The struct holds only a reference to this array, so copies
        /// read out of the list clear and fill the same array.
        /// </summary>
        public float[] intensityMap;

        public Source(LightSource light, int width, int height)
        {
            Light = light;
            intensityMap = new float[width * height];
        }

        public void ClearIntensityMap()
        {
            for (int i = 0; i < intensityMap.Length; ++i)
            {
                intensityMap[i] = 0;
            }
        }
    }

    /// <summary>
    /// True for tiles that hold a registered block; rebuilt in every Compute.
    /// </summary>
    private bool[] collisionMap;
    /// <summary>
    /// Sum of all sources' coloured contributions, uploaded to the texture by Commit.
    /// </summary>
    private Color[] colorMap;

    private int width;
    private int height;

    [SerializeField]
    private Texture2D texture;

    private List<Source> sources;
    private List<Transform> blocks;

    /// <summary>
    /// Dirty flag set by registration and LightChanged, and cleared after Compute.
    /// </summary>
    private bool updateLightMap;

    #region Core.IUpdatable implementation

    public int UpdateOrder
    {
        get { return Core.Constants.UpdateOrder.LightMap; }
    }

    public int StartOrder
    {
        get { return Core.Constants.StartupOrder.LightMap; }
    }

    #endregion // Core.IUpdatable implementation

    public int LightingIndex
    {
        get { return lightingIndex; }
    }

    private int lightingIndex;

    public LightSettings Settings
    {
        get { return Core.Constants.Lightings.GetLighting(lightingIndex); }
    }

    /// <summary>
    /// Takes room-local tile coordinates and returns the most recently drawn colour.
    /// </summary>
    public Color GetColorAt(Core.Point tile)
    {
        return colorMap[Convert(tile.X, tile.Y)];
    }

    /// <summary>
    /// Only marks the map dirty; the recompute happens on the next Tick.
    /// </summary>
    public void LightChanged()
    {
        updateLightMap = true;
    }

    /** Start using the LightMap, including post-processing.

    	- Should be called before using a room.
    */
    public void Activate()
    {
        // Forces a full recompute on the first tick, then uploads an all-black texture so no stale
        // lighting shows before that tick.
        updateLightMap = true;

        Services.PostProcessCamera.Overlay.SetLighting(lightingIndex);
        Clear();

        Commit();

		Core.UpdateManager.Add(this);
    }

    /** Stop using the LightMap, including post-processing.

    	- Should be called after using a room.
    */
    public void Deactivate()
    {
		Core.UpdateManager.Remove(this);
    }

    public void Initialize()
    {
    }

    public void Cleanup()
    {
    }

    public void Setup(int width, int height, int lightingIndex)
    {
        Vector3 pos = gameObject.transform.localPosition;
        // Places the object at (width/2, −height/2), because tiles run toward +x and −y from the
        // room origin.
        pos.x = width / 2f;
        pos.y = -height / 2f;
        gameObject.transform.localPosition = pos;

        gameObject.transform.localRotation = Quaternion.Euler(-90, 0, 0);

        Vector3 size = gameObject.transform.localScale;
        // Scales x by width/10 and z by height/10; for example, width 20 doubles the x scale.
        size.x *= width * 0.1f;
        size.z *= height * 0.1f;
        gameObject.transform.localScale = size;

        this.width = width;
        this.height = height;
        this.lightingIndex = lightingIndex;

        blocks = new List<Transform>();
        sources = new List<Source>();
        colorMap = new Color[width * height];
        collisionMap = new bool[width * height];

        // One texel per tile; Clamp stops edge tiles from blending with the opposite edge.
        texture = new Texture2D(width, height, TextureFormat.ARGB32, false);
        texture.filterMode = FilterMode.Trilinear;
        texture.wrapMode = TextureWrapMode.Clamp;

        renderer.material.mainTexture = texture;
    }

    public void Destroy()
    {
        Destroy(texture);
        // Accessing renderer.material creates a per-renderer material instance, which is released
        // here along with the texture.
        Destroy(renderer.material);

        blocks.Clear();
        sources.Clear();
        colorMap = null;
        collisionMap = null;
        texture = null;
    }

    public void Register(LightSource source)
    {
        // The new map is sized from the current width and height, so Setup must have run first.
        sources.Add(new Source(source, width, height));
        updateLightMap = true;
	}

	public void Register(Transform block)
    {
        blocks.Add(block);
        updateLightMap = true;
    }

    public void Unregister(LightSource source)
    {
        // Removes only the first entry for this light.
        for (int i = 0; i < sources.Count; ++i)
        {
            if (sources[i].Light == source)
            {
                sources.RemoveAt(i);
                break;
            }
        }
        updateLightMap = true;
    }

    public void Unregister(Transform block)
    {
        blocks.Remove(block);
        updateLightMap = true;
    }


    public void Tick()
    {
        // After Destroy, colorMap is null and ticks do nothing.
        if (colorMap == null)
        {
            return;
        }

        if (updateLightMap)
        {
            Compute();
            updateLightMap = false;
        }

        // Drawn on every tick because Intensity and Color changes do not set the dirty flag.
        Draw();
        Commit();
    }

    public void LateTick()
    {
    }

    private void Compute()
    {
        ///////////////////////////////////////////////////////////////////////
        // Prepare CollisionMap for fast raytracing.
        ///////////////////////////////////////////////////////////////////////

        for (int i = 0; i < colorMap.Length; ++i)
        {
            collisionMap[i] = false;
        }

        for (int i = 0; i < blocks.Count; ++i)
        {
            Vector3 pos = blocks[i].localPosition;
            // Block y positions are negative locally, so they are negated; a block at (3, −2)
            // marks tile (3, 2).
            collisionMap[Convert((int)pos.x, -(int)pos.y)] = true;
        }

        for (int i = 0; i < sources.Count; ++i)
        {
            sources[i].ClearIntensityMap();
            // Inactive sources keep a cleared map and contribute black.
            if (sources[i].Light.IsActive)
            {
                ComputeSource(sources[i]);
            }
        }
    }

    private void Draw()
    {
        Clear();

        for (int i = 0; i < sources.Count; ++i)
        {
            // Contributions are added together, so overlapping lights can push channels above 1.
            Color color = sources[i].Light.Color * sources[i].Light.Intensity;

            for (int y = 0; y < height; ++y)
            {
                for (int x = 0; x < width; ++x)
                {
                    int index = Convert(x, y);
                    colorMap[index] += color * sources[i].intensityMap[index];
                }
            }
        }
    }

    private void Clear()
    {
        for (int i = 0; i < colorMap.Length; ++i)
        {
            colorMap[i] = Color.black;
        }
    }

    private void Commit()
    {
        texture.SetPixels(0, 0, width, height, colorMap);
        texture.Apply();
    }

    private void ComputeSource(Source source)
    {
        // Transform in rect region where a rounded filter will be applied.

        int mix = (int)Settings.Mix - 1;
        if (mix < 0)
        {
            mix = 0;
        }
        int radius = source.Light.Radius + mix;
        float fallOffRadius = radius;

        // Small lights fall off faster: a radius of 3 becomes a falloff radius of 2.4.
        if (fallOffRadius < 4)
        {
            fallOffRadius *= 0.8f;
        }


        // Rect
        Vector2 sourcePos = new Vector2(source.Light.X, source.Light.Y);

        int x0 = source.Light.X - radius;
        int x1 = source.Light.X + radius;
        int y0 = source.Light.Y - radius;

        // Filter region

        for (int x = x0; x < x1; ++x)
        {
            for (int y = y0; y < source.Light.Y + radius; ++y)
            {
                int index = Convert(x, y);

                if (x > -1 && x < width && y > -1 && y < height)
                {
                    Vector2 current = new Vector2(x, y);
                    // Linear falloff: a tile at distance 1 with falloff radius 4 gets 0.75, and
                    // the light's own tile gets 1.
                    float fallOff = 1 - (current - sourcePos).magnitude / fallOffRadius;

                    if (fallOff > 0)
                    {
                        bool centerIsInTile;
                        int collision = CountCollisionsBetween(source.Light.X, source.Light.Y, x, y, out centerIsInTile);
                        // A tile stays dark when two or more blocked tiles lie on the line,
                        // counting both ends. A single blocked tile, such as the first wall tile
                        // reached, is still lit.
                        if (collision == 2)
                        {
                            continue;
                        }



                        source.intensityMap[index] = fallOff;
                    }
                }
            }
        }
    }

    private int Convert(int x, int y)
    {
        // Maps (x, y) to (y+1)·width − (x+1). With width 10, (0,0) gives 9, (9,0) gives 0 and
        // (0,1) gives 19, so x runs backwards within each row.
        ++y;
        ++x;
        return y * width - x;
    }

    /** Counts blocked tiles on the line from A to B, stopping at two.
    	@onlyEndBlocked = Only true if the single blocked tile found is B.
    */
    private int CountCollisionsBetween(int x0, int y0, int x1, int y1, out bool onlyEndBlocked)
    {
        // Bresenham line walk from (x0, y0) to (x1, y1) that checks both end tiles.
        int dx = Mathf.Abs(x1 - x0);
        int dy = Mathf.Abs(y1 - y0);
        int sx = x0 < x1 ? 1 : -1;
        int sy = y0 < y1 ? 1 : -1;

        int error = dx - dy;

        bool endBlocked = false;
        int count = 0;

        while (true)
        {
            if (CheckTile(x0, y0))
            {
                ++count;
                if (count > 1)
                {
                    onlyEndBlocked = false;
                    return count;
                }
                else
                {
                    // endBlocked is set only when the first blocked tile found is the end tile
                    // itself.
                    if (x0 == x1 && y0 == y1)
                        endBlocked = true;
                }
            }

            if (x0 == x1 && y0 == y1)
            {
                onlyEndBlocked = endBlocked;
                return count;
            }

            // Doubling the error decides whether this step moves in x, in y, or diagonally in
            // both.
            int e2 = error * 2;

            if (e2 > -dy)
            {
                error -= dy;
                x0 += sx;
            }

            if (e2 < dx)
            {
                error += dx;
                y0 += sy;
            }
        }
    }




    private bool CheckTile(int x, int y)
    {
        return collisionMap[Convert(x, y)];
    }

    public void EnterTransitionBegin()
    {
        // The map is activated as a room starts entering and ticks through both enter and exit
        // transitions.
        Activate();
    }

    public void EnterTransitionTick(float f)
    {
        Tick();
    }

    public void EnterTransitionEnd()
    {
    }

    public void ExitTransitionBegin()
    {
    }

    public void ExitTransitionTick(float f)
    {
        Tick();
    }

    public void ExitTransitionEnd()
    {
        // Stops regular ticking once the exit transition has finished.
        Deactivate();
    }

    public void PreExitBegin()
    {
    }

    public void PreExitTick(float f)
    {
    }

    public void PreExitEnd()
    {
    }
}
