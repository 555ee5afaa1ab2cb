/*
 * Debug button that moves a coordinate viewer through three modes on each click (off, single
 * pointer, mirrored pointer) and writes the current mode into its own label. Its Awake destroys
 * its own game object as soon as it loads.
 */
using UnityEngine;

public class DebugCoordinateViewButton : ExclusionButton
{
    private enum ViewMode
    {
        Disable = 0,
        Single = 1,
        Symmetry = 2,
        Max = 3,
    }
    private ViewMode m_ViewMode;

    [SerializeField] private DebugCoordinateViewer m_CoordinateViewer = null;

    protected override void Awake()
    {
        Destroy(this.gameObject);
    }

    void Start()
    {
        this.SetViewMode(ViewMode.Disable);
    }

    public void OnClicked()
    {
        // Advances modulo Max, so Disable(0) goes to Single(1), Single goes to Symmetry(2), and
        // Symmetry wraps back to Disable.
        this.SetViewMode((ViewMode)(((int)this.m_ViewMode + 1) % (int)ViewMode.Max));
    }

    private void SetViewMode(ViewMode viewMode)
    {
        this.m_ViewMode = viewMode;
        // Max is a count, not a mode, so a caller that passes it is folded back to Disable.
        if (this.m_ViewMode == ViewMode.Max)
        {
            this.m_ViewMode = ViewMode.Disable;
        }

        string text = "座標表示 ";
        switch (this.m_ViewMode)
        {
        case ViewMode.Disable:
            text += "OFF";
            // The viewer reference is optional; with none assigned only the label text changes.
            if (this.m_CoordinateViewer != null)
            {
                this.m_CoordinateViewer.Hide();
            }
            break;
        case ViewMode.Single:
            text += "ON";
            if (this.m_CoordinateViewer != null)
            {
                this.m_CoordinateViewer.ShowSinglePointer();
            }
            break;
        case ViewMode.Symmetry:
            text += "Symmetry";
            if (this.m_CoordinateViewer != null)
            {
                this.m_CoordinateViewer.ShowSymmetryPointer();
            }
            break;
        }

        this.SetText(text);
    }
}
