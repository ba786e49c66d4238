/*
 * Hub of the admin screen. It switches between its sub-panels and passes received play-area
 * corners to the calibration, detection and depth debug views. It passes the depth offset to the
 * depth view. Its buttons become MenuController calls for PINs, beamer keystone, focus and zoom,
 * and leaving the screen. OnEnable always opens the first panel.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class AdminView : View
{
	public PlayAreaCalibration  CalibrationView;
	public DepthCallibration    DepthView;
	public DetectionDebug       DetectView;
	public DepthDebug           DepthDebugView;
	public AdvancedPanel        AdvPanel;

	private Point[]     _Corners = new Point[4];
	public  List<Text>  Pins;

	public byte SelectedPinIndex = 5;
	public Text _SelectedPin;

	public GameObject[] Panels;

	/// <summary>
	/// Every panel is turned off, then the one at nr is turned on; nr must be a valid index into
	/// Panels.
	/// </summary>
	public void ChangePanel(int nr)
	{
		foreach (GameObject go in Panels)
		{
			go.SetActive(false);
		}
		Panels[nr].SetActive(true);
	}

	public void SetPlayArea(Vector2[] corners)
	{
		// The same array reference goes to all three views.
		CalibrationView.SetNewCorners(corners);
		DetectView.SetNewCorners(corners);
		DepthDebugView.SetNewCorners(corners);
	}

	public void SetOffsetNumber(short offset)
	{
		DepthView.SetOffsetText(offset);
	}

	private void OnEnable()
	{
		ChangePanel(0);
	}



	public void T_Pin_Clicked(GameObject sender)
	{
	}

	public void BT_PinClear_Click()
	{
		MenuController.Instance.ClearPins();
	}

	public void BT_PinRemove_Click()
	{
		if (_SelectedPin != null)
		{
			// RemovePin parses this label text with Int16.Parse.
			MenuController.Instance.RemovePin(_SelectedPin.text);
		}
	}
	
	public void BT_BeamKeyDown_Click()
	{
		 MenuController.Instance.BeamerKeystone(false);
	}

	public void BT_BeamKeyUp_Click()
	{
		 MenuController.Instance.BeamerKeystone(true);
	}

	public void BT_BeamFocusDown_Click()
	{
		MenuController.Instance.BeamerFocus(false);
	}

	public void BT_BeamFocusUp_Click()
	{
		MenuController.Instance.BeamerFocus(true);
	}

	public void BT_BeamZoomOut_Click()
	{
		MenuController.Instance.BeamerZoom(false);
	}

	public void BT_BeamZoomIn_Click()
	{
		MenuController.Instance.BeamerZoom(true);
	}

	public void BT_exit_Click()
	{
		// Index 0 in MenuController's view list is the main menu view.
		MenuController.Instance.ChangeView(this, 0);
	}
}
