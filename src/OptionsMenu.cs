using System;
using UnityEngine;

/// <summary>
/// Popup with the choices of one game setting; it closes once one is chosen.
/// </summary>
public class OptionsMenu : MonoBehaviour
{
    public GameObject OptionBase;

    private Action<string> _Callback;

    public void Setup(string[] options, Action<string> callback)
    {
        _Callback = callback;
        foreach (string option in options)
        {
            GameObject optionObject = Instantiate(OptionBase, transform);
            optionObject.name = option;
            optionObject.GetComponent<OptionMenuOption>().Setup(option, this);
        }
    }

    public void Selected(string option)
    {
        _Callback(option);
        Destroy(gameObject);
    }
}
