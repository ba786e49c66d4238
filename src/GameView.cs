using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

/// <summary>
/// Game launch screen. On enable it hides every setting button and shows the loading screen. The
/// settings string that follows either fills the buttons or, when empty, starts the game straight
/// away.
/// </summary>
public class GameView : View
{
	public string PathOfGame;

	public Image Icon;

	public GameObject[] SettingButtons;

	private void OnEnable()
	{
		foreach (GameObject go in SettingButtons)
		{
			go.SetActive(false);
		}

		MenuController.Instance.LoadingScreen(0);
	}

	public void ReceiveGameSettings(String settingData)
	{
		MenuController.Instance.StopLoading();
		if (settingData.Length > 0)
		{
			// Options are separated by '#', and fields within an option by '$'. Field 0 is the
			// label, field 1 the current value, field 2 is skipped, and the rest are the choices.
			// For example, "#Speed$Fast$x$Slow$Fast" gives the label Speed, the value Fast and the
			// choices Slow and Fast. Each option needs at least three fields. Options beyond the
			// number of buttons are dropped.
			string[] optionData = settingData.TrimStart('#').Split('#');
			for (int i = 0; i < SettingButtons.Length && i < optionData.Length; i++)
			{
				SettingButtons[i].SetActive(true);
				List<string> fields = new List<string> (optionData [i].Split ('$'));
				SettingButtons [i].GetComponent <GameOptionButton> ().Setup (fields [0], fields [1], fields.GetRange(3,fields.Count-3).ToArray());
			}
		} 
		else
		{
			StartGame();
		}
	}

	public void GameSettingChanged(string label, string currentValue)
	{
		// One changed setting is sent back in the same "#label$value" form.
		MenuController.Instance.SendGameSettings(PathOfGame, "#" + label + "$" + currentValue);
	}

	public void StartGame()
	{
		// The view returns to the main menu (index 0) before the game boots.
		MenuController.Instance.ChangeView(this, 0);
		MenuController.Instance.StartGame(PathOfGame);
	}

	public void BT_Back_Clicked()
    {
		MenuController.Instance.ChangeView(this, 0);
	}
}
