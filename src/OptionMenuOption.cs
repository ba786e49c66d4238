/*
 * One entry in an option menu. It shows its text and, when selected, reports that label text to
 * the owning OptionsMenu.
 */
using UnityEngine;
using UnityEngine.UI;

public class OptionMenuOption : MonoBehaviour
{
	public Text label;
	private OptionsMenu menuImIn;

	public void Setup(string text, OptionsMenu menu)
	{
		menuImIn = menu;
		label.text = text;
	}

	public void Selected()
	{
		menuImIn.Selected(label.text);
	}
}
