/*
 * Each frame, fits this camera's viewport to the screen box spanned by two marker transforms, as
 * seen by a source camera (the main camera by default). It also scales the orthographic size with
 * the box height.
 */
using UnityEngine;

[ExecuteInEditMode]
[RequireComponent(typeof(Camera))]
[AddComponentMenu("NGUI/UI/Viewport Camera")]
public class UIViewport : MonoBehaviour
{
    public Camera sourceCamera;
    public Transform topLeft;
    public Transform bottomRight;
    public float fullSize = 1f;

    private Camera mCam;

    void Start()
    {
        mCam = GetComponent<Camera>();
        if (sourceCamera == null)
        {
            sourceCamera = Camera.main;
        }
    }

    void LateUpdate()
    {
        if (topLeft != null && bottomRight != null)
        {
            Vector3 off = this.sourceCamera.WorldToScreenPoint(topLeft.position);
            Vector3 rt = this.sourceCamera.WorldToScreenPoint(bottomRight.position);
            // Screen y grows upward, so the bottom-right y is the bottom edge. On a 1000x500
            // screen, corners at (100,400) and (600,150) give rect (0.1, 0.3, 0.5, 0.5).
            Rect rect = new Rect(off.x / Screen.width, rt.y / Screen.height, (rt.x - off.x) / Screen.width, (off.y - rt.y) / Screen.height);
            var adjustedFullSize = fullSize * rect.height;
            if (rect != mCam.rect) mCam.rect = rect;
            if (mCam.orthographicSize != adjustedFullSize) mCam.orthographicSize = adjustedFullSize;
        }
    }
}
