/*
 * The first instance is stored in a static field so that CreateOptionMenu can be called without a
 * reference. It instantiates MenuBase at a given position under the game view and hands the
 * options and the callback to the menu's OptionsMenu component.
 */
using UnityEngine;
using System;

public class OptionMenuCeator : MonoBehaviour
{
	public GameObject MenuBase;

	private static OptionMenuCeator _Instance;

	void Awake()
	{
		// Later instances are ignored. A static call made before any instance has run Awake finds
		// _Instance null.
		if (_Instance == null)
		{
			_Instance = this;
		}
	}

	public static void CreateOptionMenu(String[] options, Vector2 location, Action<String> choiceCallback)
	{
		_Instance._CreateOptionMenu(options, location,choiceCallback);
	}

	private void _CreateOptionMenu(String[] options, Vector2 location, Action<String> choiceCallback)
	{
		// The menu is parented to the GameView's transform at the given position with no rotation.
		GameObject menu = Instantiate(MenuBase,
		                            new Vector3(location.x, location.y, 0),
		                            Quaternion.identity,
		                            MenuController.Instance._GameView.gameObject.transform);

		OptionsMenu menuInstance = menu.GetComponent<OptionsMenu>();

		menuInstance.Setup(options,choiceCallback);

	}
	
}
