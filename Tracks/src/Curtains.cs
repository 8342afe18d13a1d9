/*
 * Two curtain transforms sit at the left and right viewport edges and are scaled on x from 0
 * (open) to targetWidth (closed). targetWidth is 0 until SetPosition runs. Until then, closing or
 * staging the curtains gives zero width.
 */
using UnityEngine;
using Core;

#region

#endregion

public class Curtains : MonoBehaviour {
    [SerializeField] private Transform _left;
    [SerializeField] private Transform _right;
    private                  float     targetWidth;

    public Transform Left {
        get { return _left; }
    }

    public Transform Right {
        get { return _right; }
    }

    private void Awake() {
        ForceClose();
    }

    public void SetCurtainStage(float stage) {
        // Mathf.SmoothStep clamps stage to 0..1 and eases it. For example, stage 0.5 gives half of
        // targetWidth.
        Vector3 currentScale = new Vector3(Mathf.SmoothStep(0, targetWidth, stage), Left.localScale.y, 0);
        Left.localScale = currentScale;
        Right.localScale = currentScale;
    }

    public void ForceClose() {
        Vector3 currentScale = new Vector3(targetWidth, Left.localScale.y, 0);
        Left.localScale = currentScale;
        Right.localScale = currentScale;
    }

    public void ForceOpen() {
        Vector3 currentScale = new Vector3(0, Left.localScale.y, 0);
        Left.localScale = currentScale;
        Right.localScale = currentScale;
    }

    public void SetPosition(Camera parentCamera) {
        // For a given camera, this z is the distance in front of it where ViewportToWorldPoint
        // places the curtains.
        float z = parentCamera.nearClipPlane + Constants.Camera.FloorCurtainsCameraOffset + 1f;
        Vector3 leftCurtainViewportPosition = new Vector3(0f, 0.5f, z);
        Left.position = parentCamera.ViewportToWorldPoint(leftCurtainViewportPosition);
        Vector3 rightCurtainViewportPosition = new Vector3(1f, 0.5f, z);
        Right.position = parentCamera.ViewportToWorldPoint(rightCurtainViewportPosition);
        // orthographicSize is half the view height, so this is the full view width. For example,
        // size 5 at aspect 16/9 gives about 17.78 units.
        targetWidth = parentCamera.orthographicSize * 2f * parentCamera.aspect;
        targetWidth *= 1.001f;
    }
}
