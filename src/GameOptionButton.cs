using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One game-setting row. It shows the setting name and current value, and opens an option menu at
/// the button's position with the stored choices. When a choice is made, it updates its label and
/// reports the name and value to its GameView.
/// </summary>
public class GameOptionButton : MonoBehaviour {
	public Text Label;

	public RectTransform BT_ChangeSetting;
	public Text ButtonLabel;

	public GameView ViewImIn;

	private string[] _Options;

	public void Setup(string name, string currentValue, string[] options)
	{
		Label.text = name;
		ButtonLabel.text = currentValue;
		_Options = options;
	}

	public void BT_ChangeSetting_Clicked()
	{
		// ChangeSetting is passed as the callback that the created OptionsMenu calls with the
		// chosen string.
		OptionMenuCeator.CreateOptionMenu(_Options,
		                                  new Vector2(BT_ChangeSetting.position.x, BT_ChangeSetting.position.y),
		                                  ChangeSetting);
	}

	public void ChangeSetting(string value)
	{
		ButtonLabel.text = value;
		ViewImIn.GameSettingChanged(Label.text, value);
	}
}
