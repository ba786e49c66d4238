/*
 * Collects up to four keypad entries, shows them with spaces between them, and on submit parses
 * them as a short and asks MenuController to add that PIN. If parsing or adding fails, a feedback
 * object appears and hides itself after three seconds. Hide clears the entry and the display, and
 * turns the AddPin button back on.
 */
using UnityEngine;
using System;
using UnityEngine.UI;

public class AddPinPanel : MonoBehaviour
{
	public Text DisplayText;
	public GameObject Feedback;

	public Button AddPin;

	private string _EnteredPin = string.Empty;

	public void Show()
	{
		gameObject.SetActive(true);
	}

	public void Hide()
	{
		gameObject.SetActive(false);
		HideFeedbackText();
		_EnteredPin      = string.Empty;
		DisplayText.text = string.Empty;
		AddPin.interactable = true;
	}

	public void BT_Exit_Clicked()
	{
		Hide();
	}

	public void BT_KeypadNr_Click(string number)
	{
		HideFeedbackText();
		// Entry is capped at four characters. Further key presses are ignored, but they still
		// clear any feedback.
		if (_EnteredPin.Length < 4)
		{
			_EnteredPin += number;
			UpdateDisplay();
		}
	}

	public void BT_Del_Clicked()
	{
		HideFeedbackText();
		if (_EnteredPin.Length > 0)
		{
			_EnteredPin = _EnteredPin.Remove(_EnteredPin.Length-1);
			UpdateDisplay();
		}
	}

	public void BT_AddClicked()
	{
		HideFeedbackText();

		short pin;
		// TryParse fails on an empty entry, so submitting nothing shows the feedback. A four-digit
		// entry such as 1234 fits in a short. AddPin returns false for duplicates or a full list.
		if (Int16.TryParse(_EnteredPin, out pin) && MenuController.Instance.AddPin(pin))
		{
			_EnteredPin      = string.Empty;
			DisplayText.text = string.Empty;
		}
		else
		{
			ShowFeedbackText();
		}
	}

	private void ShowFeedbackText()
	{
		Feedback.SetActive(true);
		// Invoke looks up HideFeedbackText by name. That method checks activeSelf, so it does no
		// harm if the feedback was already hidden by a key press.
		Invoke("HideFeedbackText", 3f);

	}

	private void HideFeedbackText()
	{
		if (Feedback.activeSelf)
		{
			Feedback.SetActive(false);
		}
	}

	

	private void UpdateDisplay()
	{
		string displayText = String.Empty;
		foreach (char c in _EnteredPin)
		{
			// For example, "123" builds "1 2 3 ", and the Trim below turns it into "1 2 3".
			displayText += c;
			displayText += " ";
		}
		displayText = displayText.Trim();
		DisplayText.text = displayText;
	}
}
