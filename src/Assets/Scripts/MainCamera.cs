using System.Globalization;
using UnityEngine;

public class MainCamera : MonoBehaviour
{
    public float m_mouseSpeed;		            // speed camera moves around based on mouse drag, should be 1 with proper screen bounds
    public float m_touchSpeed;		            // speed finger touches affect camera, should be 1 with proper screen bounds    
    public float m_edgeBuffer;                  // scale applied to the camera bounds
    public float m_bottomOffset;                // extra offset used to fix 5:4 cameray bouynds

    // sizes
    public float m_5_4_Size;                    // Camera ortho size for 5:4 aspect ratio 
    public float m_4_3_Size;                    // Camera ortho size for 4:3 aspect ratio
    public float m_16_10_Size;                  // Camera ortho size for 16:10 aspect ratio
    public float m_16_9_Size;                   // Camera ortho size for 16:9 aspect ratio
    public float m_default_Size;                // Camera ortho size defualt 

    public Camera m_camera;

    // member variables	
    private bool m_dragging;
    private bool m_dragged;
    private Vector2 m_cameraMin;
    private Vector2 m_cameraMax;

    // ------------------------------------

    public void Initialize()
    {
        Bounds bounds = Level.Get().m_cameraBounds;

        // Uses the orthographic size at call time, so UpdateCameraSize must run before this for
        // the bounds to match.
        float orthographicSize = gameObject.GetComponent<Camera>().orthographicSize;
        // Example: size 5 at 1920x1080 gives 5 * 1920 / 1080 ≈ 8.89.
        float halfViewWidth = (orthographicSize * Screen.width) / Screen.height;

        if(m_edgeBuffer == 0) 
        { 
            // Replaces zero so the division below never divides by zero.
            m_edgeBuffer = 0.001f;
        }
        
        // compute camera bounds
        m_cameraMin.x = (halfViewWidth + bounds.center.x - bounds.extents.x) / m_edgeBuffer;
        // Min is divided by m_edgeBuffer and max is multiplied. Example: center (0,0), extents
        // (20,10), halfViewWidth 8.89, size 5, buffer 1 gives x in [-11.11, 11.11] and y in [-5 -
        // m_bottomOffset, 5].
        m_cameraMin.y = (orthographicSize + bounds.center.y - bounds.extents.y) / m_edgeBuffer - m_bottomOffset;
        m_cameraMax.x = (bounds.center.x + bounds.extents.x - halfViewWidth) * m_edgeBuffer;
        m_cameraMax.y = (bounds.center.y + bounds.extents.y - orthographicSize) * m_edgeBuffer;
    }

    private void LateUpdate()
    {
        GameSystem gs = GameSystem.Get();

        if (!gs.m_levelLoaded)
        {
            return;
        }

        // A drag starts only when no UI control holds input, nothing is being placed and the level
        // allows camera movement. Releasing the button always stops it.
        if (Input.GetMouseButtonDown(0) && UISystem.Get().m_currentInputControl == null && Player.Get().m_placementMode == PlacementMode.none && !Level.Get().m_cameraLocked)
        {
            StartDragging();
        }
        else if (Input.GetMouseButtonUp(0))
        {
            StopDragging();
        }

        if (m_dragging)
        {
            // When both report, touch input takes priority over the mouse.
            if (Input.touches.Length > 0)
            {
                DoDrag(Input.touches[0].deltaPosition * m_touchSpeed);
            }
            else if (Input.GetMouseButton(0))
            {
                DoDrag(new Vector2(Input.GetAxis("Mouse X"), Input.GetAxis("Mouse Y")) * m_mouseSpeed);
            }
        }
    }

    private void StartDragging()
    {
        m_dragging = true;
    }

    private void StopDragging()
    {
        m_dragging = false; 
        // Reset on release so the next press starts out as a click.
        m_dragged = false;
    }

    public bool IsDragging()
    {
        return m_dragging;
    }

    public bool HasDragged()
    {
        return m_dragged;
    }

    private void DoDrag(Vector2 delta)
    {
        // A zero delta does not count as movement, so a press without motion still reads as a
        // click through HasDragged.
        if (delta.x == 0 && delta.y == 0)
        {
            return;
        }
        else
        {
            m_dragged = true;
        }

        // Moves Camera.main, not m_camera.
        GameObject cameraObj = Camera.main.gameObject;

        // move camera
        Vector3 pos = cameraObj.transform.position;
        // Subtracting the delta moves the camera against the drag, so the scene follows the
        // pointer.
        Vector3 newPos = new Vector3(pos.x - delta.x, pos.y - delta.y, pos.z);

        // keep our camera's viewport within the camera bounds
        newPos.x = Mathf.Clamp(newPos.x, m_cameraMin.x, m_cameraMax.x);
        newPos.y = Mathf.Clamp(newPos.y, m_cameraMin.y, m_cameraMax.y);

        cameraObj.transform.position = newPos;
    }

    public void UpdateCameraSize()
    {
        // Invariant culture keeps '.' as the separator. Example: 1920/1080 = 1.777... gives
        // "1.78", and 1024/768 gives "1.33".
        string aspectRatio = ((float)Screen.width / (float)Screen.height).ToString("n2", CultureInfo.InvariantCulture);                    // two decimals

        // updatecamera with new size
        if(aspectRatio == "1.25")
        { 
            m_camera.orthographicSize = m_5_4_Size;
        }
        else if (aspectRatio == "1.33")
        {
            m_camera.orthographicSize = m_4_3_Size;
        }
        else if (aspectRatio == "1.60")
        {
            m_camera.orthographicSize = m_16_10_Size;
        }
        else if (aspectRatio == "1.78")
        {
            m_camera.orthographicSize = m_16_9_Size;
        }
        else
        {
            m_camera.orthographicSize = m_default_Size;
        }
    }

    public void SetDisplay(int display) 
	{
		m_camera.targetDisplay = display;
	}
}
