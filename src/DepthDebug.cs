using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Draws the play-area outline over I_ViewPort, scaling the normalized corners to the viewport's
/// size.
/// </summary>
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

    private void OnEnable()
    {
        Drawer.enabled = true;
        MenuController.Instance.SetDSoftStatus(3);

        // Asks for the corners each time the view is enabled; the reply updates the outline via
        // SetNewCorners.
        MenuController.Instance.GetPlayCorners();
    }

    private void OnDisable()
    {
        Drawer.enabled = false;
    }

    public void DrawPlayArea()
    {
        // Corners are 0–1 fractions of the viewport. For example, (0.5, 0.5) in an 800×600 rect
        // maps to (400, 300).
        Vector2 ViewPortSize = I_ViewPort.gameObject.GetComponent<RectTransform>().rect.size;

        List<Vector3> pos = new List<Vector3>();

        // The order is 0, 1, 3, 2, 0, so the line runs around the edge and closes, instead of
        // crossing. This needs at least 4 corners.
        pos.Add(new Vector3(corners[0].x * ViewPortSize.x, corners[0].y * ViewPortSize.y, 0));
        pos.Add(new Vector3(corners[1].x * ViewPortSize.x, corners[1].y * ViewPortSize.y, 0));
        pos.Add(new Vector3(corners[3].x * ViewPortSize.x, corners[3].y * ViewPortSize.y, 0));
        pos.Add(new Vector3(corners[2].x * ViewPortSize.x, corners[2].y * ViewPortSize.y, 0));
        pos.Add(new Vector3(corners[0].x * ViewPortSize.x, corners[0].y * ViewPortSize.y, 0));

        Drawer.positionCount = pos.Count;
        Drawer.SetPositions(pos.ToArray());
    }
}
