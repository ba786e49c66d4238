/*
 * Draws the play-area outline over a viewport image with a LineRenderer while enabled. Each new
 * set of corners replaces the old set and is drawn at once.
 */
using UnityEngine;
using UnityEngine.UI;

public class DepthDebug : MonoBehaviour
{
    public Image I_ViewPort;
    public LineRenderer Drawer;

    private Vector2[] corners = new Vector2[4];

    public void SetNewCorners(Vector2[] newCorners)
    {
        corners = newCorners;
        DrawPlayArea();
    }

    /// <summary>
    /// Each time the view opens, it passes state 3 to SetDSoftStatus and asks for the current play
    /// corners.
    /// </summary>
    private void OnEnable()
    {
        Drawer.enabled = true;
        MenuController.Instance.SetDSoftStatus(3);

        MenuController.Instance.GetPlayCorners();
    }

    private void OnDisable()
    {
        Drawer.enabled = false;
    }

    public void DrawPlayArea()
    {
        DetectionDebug.DrawPlayArea(corners, I_ViewPort, Drawer);
    }
}
