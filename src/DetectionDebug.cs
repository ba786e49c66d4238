/*
 * Draws the play-area outline over a viewport image with a LineRenderer. On enable it sets DSoft
 * status 2 and requests the corners. The corners arrive through SetNewCorners, by way of
 * AdminView.SetPlayArea, and are drawn at once. The static overload takes every input as a
 * parameter.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class DetectionDebug : MonoBehaviour
{
	private Vector2[] corners = new Vector2[4];

	public Image I_ViewPort;

	public LineRenderer Drawer;

	//Setters and getter
	public void SetNewCorners(Vector2[] newCorners)
	{
		// The caller's array is kept by reference, not copied.
		corners = newCorners;
		DrawPlayArea();
	}
	
	void OnEnable()
	{
	    Drawer.enabled = true;
        MenuController.Instance.SetDSoftStatus(2);
        MenuController.Instance.GetPlayCorners();
	}

    void OnDisable()
    {
        Drawer.enabled = false;
    }

	public void DrawPlayArea()
	{
		DrawPlayArea(corners, I_ViewPort, Drawer);
	}

	/// <summary>
	/// Corners are fractions of the viewport rect size. For example, (0.5, 0.25) on an 800x600 rect
	/// becomes (400, 150). The corners array needs at least four entries.
	/// </summary>
	public static void DrawPlayArea(Vector2[] corners, Image viewPort, LineRenderer drawer)
	{
		//Get dimensions of the screen in pixels
	    Vector2 imageDimensions = viewPort.gameObject.GetComponent<RectTransform>().rect.size;

		//Add the corners offset by their total position, but split for the unity order
		List<Vector3> points = new List<Vector3>();
		points.Add(new Vector3(corners[0].x * imageDimensions.x, corners[0].y * imageDimensions.y, 0));
		points.Add(new Vector3(corners[1].x * imageDimensions.x, corners[1].y * imageDimensions.y, 0));
		// Points are added in the order 0, 1, 3, 2 and then 0 again, so the fifth point closes the
		// outline.
		points.Add(new Vector3(corners[3].x * imageDimensions.x, corners[3].y * imageDimensions.y, 0));
		points.Add(new Vector3(corners[2].x * imageDimensions.x, corners[2].y * imageDimensions.y, 0));
		points.Add(new Vector3(corners[0].x * imageDimensions.x, corners[0].y * imageDimensions.y, 0));
		// positionCount is set first so that all five points are used.
		drawer.positionCount = points.Count;
		drawer.SetPositions(points.ToArray());
	}
}
