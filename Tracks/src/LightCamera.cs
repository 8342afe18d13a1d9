/*
 * Keeps this camera's render texture and aspect ratio matched to the HUD camera, and feeds that
 * texture to the post-process overlay. Initialize subscribes to the HUD camera's aspect ratio
 * event and runs the handler once, so the texture exists before any change happens. Each later
 * change rebuilds the texture with the size, depth and format of the HUD texture.
 */
using Core;
using static Core.Constants;
using Core.Utility;
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class LightCamera : MonoBehaviour, IUpdatable 
{
	[SerializeField]
	HUDCamera _hudCamera;

    void  Awake()
	{
        UpdateManager.Add(this, UpdateLayer.World);
    }

    #region IUpdatable implementation

    public int UpdateOrder 
    {
        get 
        {
            return Core.Constants.UpdateOrder.WorldCamera;
        }
    }

    public int StartOrder
    {
        get
        {
            return StartupOrder.WorldCamera;
        }
    }

    /// The target texture.
    public RenderTexture Texture
    {
        get
        {
            // The texture is replaced on each aspect ratio change, so callers should not keep the
            // returned texture.
            return camera.targetTexture;
        }
    }
	
	public void Initialize()
	{
		_hudCamera.AspectRatioChanged += AspectRatioChanged;
		AspectRatioChanged(_hudCamera);
	}
	
	public void Cleanup()
	{
	}
	
	public void Tick()
	{
	}		
	
	public void LateTick()
	{	
	}
	
	void AspectRatioChanged(HUDCamera sender)
	{
		//Setup the aspect ratio
		camera.aspect = _hudCamera.CameraAspectRatio;
		//Setup the texture. The old one is released first, so its GPU memory is not kept.
		if (camera.targetTexture != null)
		{
			camera.targetTexture.Release();
		}
		camera.targetTexture = new RenderTexture(_hudCamera.RenderTexture.width, _hudCamera.RenderTexture.height, _hudCamera.RenderTexture.depth, _hudCamera.RenderTexture.format);
		camera.targetTexture.wrapMode = TextureWrapMode.Clamp;
		camera.targetTexture.Create();
		Services.PostProcessCamera.Overlay.Texture = camera.targetTexture;
		// u runs from 0 to 1 while v runs from 1 to 0, so the overlay samples the texture with its
		// vertical axis reversed.
		Services.PostProcessCamera.Overlay.TexCoordStart = new Vector2(0, 1);
		Services.PostProcessCamera.Overlay.TexCoordEnd = new Vector2(1, 0);
	}

    #endregion
}
