using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Shows the play area's corners over the viewport; an admin drags them into place and sends them.
/// </summary>
public class PlayAreaCalibration : MonoBehaviour, IDragHandler
{
    public Image        I_ViewPort;
    public LineRenderer Drawer;

    private Vector2[] _Corners = new Vector2[4];

    private void OnEnable()
    {
        MenuController.Instance.GetPlayCorners();
    }

    public void SetNewCorners(Vector2[] newCorners)
    {
        // A copy, so dragging does not move the corners the other panels draw.
        _Corners = (Vector2[])newCorners.Clone();
        DetectionDebug.DrawPlayArea(_Corners, I_ViewPort, Drawer);
    }

    /// <summary>
    /// Moves the corner nearest to the pointer onto it, in 0 to 1 of the viewport.
    /// </summary>
    public void OnDrag(PointerEventData eventData)
    {
        RectTransform viewPort = I_ViewPort.gameObject.GetComponent<RectTransform>();
        Vector2 size = viewPort.rect.size;
        Vector2 point = new Vector2(Mathf.Clamp01((eventData.position.x - viewPort.position.x) / size.x),
                                    Mathf.Clamp01((eventData.position.y - viewPort.position.y) / size.y));
        int nearest = 0;
        for (int i = 1; i < _Corners.Length; i++)
        {
            if (Vector2.Distance(_Corners[i], point) < Vector2.Distance(_Corners[nearest], point))
            {
                nearest = i;
            }
        }
        _Corners[nearest] = point;
        DetectionDebug.DrawPlayArea(_Corners, I_ViewPort, Drawer);
    }

    public void BT_Send_Clicked()
    {
        MenuController.Instance.SendNewPlayarea(_Corners);
    }
}
