using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One user PIN in the advanced panel; a tap selects it for removal.
/// </summary>
public class PinLabel : MonoBehaviour
{
    public Text          text;
    public GameObject    SelectedMark;
    public AdvancedPanel Panel;

    public void Clicked()
    {
        // Only a label that shows a PIN can be selected.
        if (!string.IsNullOrEmpty(text.text))
        {
            Panel.PinSelected(this);
            SelectedMark.SetActive(true);
        }
    }

    public void Deselect()
    {
        SelectedMark.SetActive(false);
    }
}
