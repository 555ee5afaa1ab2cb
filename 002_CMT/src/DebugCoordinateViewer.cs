/*
 * Debug overlay that reads the first touch each frame and converts its screen position through the
 * map camera into coordinates relative to the map characters transform. It shows those coordinates
 * and also the point mirrored across the screen's vertical middle, along with the camera's
 * orthographic size. Hide and the two Show methods choose which panels are visible and set the
 * camera controller's marker flags to match. Awake destroys the object as soon as it loads.
 */
using UnityEngine;
using UnityEngine.UI;
using MapControl;

public class DebugCoordinateViewer : MonoBehaviour
{
    [SerializeField] private GameObject m_SinglePointer = null;
    [SerializeField] private Text m_SinglePointerText = null;
    [SerializeField] private GameObject m_CameraScaleViewer = null;
    [SerializeField] private Text m_CameraScaleViewerText = null;
    [SerializeField] private GameObject m_SymmetryPointer = null;
    [SerializeField] private Text m_SymmetryPointerText = null;

    [SerializeField] private Transform m_MapCharacters = null;
    [SerializeField] private MapCameraController m_MapCameraController = null;

    protected void Awake()
    {
        Destroy(this.gameObject);
    }

	void Start ()
    {
        // Runs one update at the screen origin so the labels hold values before any touch arrives.
        this.UpdateCoordinateView(Vector2.zero);
	}

    void Update()
    {
        // Only the first touch is read; with no touches the coordinate labels keep their last
        // values, while the scale label still refreshes every frame.
        if (Input.touchCount > 0)
        {
            this.UpdateCoordinateView(Input.touches[0].position);
        }

        this.UpdateCameraScaleView();
    }

    private void UpdateCoordinateView(Vector2 screenPos)
    {
        if (this.m_MapCharacters == null)
        {
            return;
        }
        if (this.m_MapCameraController == null)
        {
            return;
        }
        if (this.m_MapCameraController.CameraViewSize == null)
        {
            return;
        }

        // The screen point is turned into camera world space and then passed through
        // TransformPoint of the characters transform; only x and y are kept.
        var mapPos = (Vector2)this.m_MapCameraController.CameraViewSize.Camera.ScreenToWorldPoint(screenPos);
        var charaPos = (Vector2)this.m_MapCharacters.TransformPoint(mapPos);
        this.m_SinglePointerText.text = string.Format("{0}, {1}", charaPos.x.ToString("0.00"), charaPos.y.ToString("0.00"));

        // Distance from the screen middle; Screen.width / 2 is integer division, so on a 1080-wide
        // screen a touch at x 300 gives 240 and a mirrored x of 780.
        float width = Screen.width / 2 - screenPos.x;
        var symmetryScreenPos = new Vector2(screenPos.x + (width * 2), screenPos.y);
        var symmetryMapPos = (Vector2)this.m_MapCameraController.CameraViewSize.Camera.ScreenToWorldPoint(symmetryScreenPos);
        var symmetryCharaPos = (Vector2)this.m_MapCharacters.TransformPoint(symmetryMapPos);
        this.m_SymmetryPointerText.text = string.Format("{0}, {1}", symmetryCharaPos.x.ToString("0.00"), symmetryCharaPos.y.ToString("0.00"));
    }

    private void UpdateCameraScaleView()
    {
        if (this.m_MapCameraController == null)
        {
            return;
        }
        if (this.m_MapCameraController.CameraViewSize == null)
        {
            return;
        }

        this.m_CameraScaleViewerText.text = "scale : " + this.m_MapCameraController.CameraViewSize.orthographicSize.ToString("0.00");
    }

    public void Hide()
    {
        this.gameObject.SetActive(false);

        if (this.m_MapCameraController != null)
        {
            // Both marker flags are cleared so the camera controller's debug state matches the
            // hidden overlay.
            this.m_MapCameraController.IsMarkDebugMode = false;
            this.m_MapCameraController.IsEnableSymmetryMark = false;
        }
    }
    public void ShowSinglePointer()
    {
        this.gameObject.SetActive(true);
        this.m_SinglePointer.SetActive(true);
        this.m_CameraScaleViewer.SetActive(true);
        this.m_SymmetryPointer.SetActive(false);

        if (this.m_MapCameraController != null)
        {
            this.m_MapCameraController.IsMarkDebugMode = true;
            this.m_MapCameraController.IsEnableSymmetryMark = false;
        }
    }
    public void ShowSymmetryPointer()
    {
        this.gameObject.SetActive(true);
        this.m_SinglePointer.SetActive(true);
        // Symmetry mode swaps the scale readout for the mirrored pointer and also turns on the
        // symmetry mark flag.
        this.m_CameraScaleViewer.SetActive(false);
        this.m_SymmetryPointer.SetActive(true);

        if (this.m_MapCameraController != null)
        {
            this.m_MapCameraController.IsMarkDebugMode = true;
            this.m_MapCameraController.IsEnableSymmetryMark = true;
        }
    }
}
