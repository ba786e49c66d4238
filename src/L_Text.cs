/*
 * Sets the label text for ID from LanguageController at start and again after each new language
 * load.
 */
using UnityEngine;
using UnityEngine.UI;

public class L_Text : MonoBehaviour
{
    public int ID;
    public Text Label;

    void Start()
    {
        LanguageController.Instance.OnNewLanguageLoaded.AddListener(Load);
        Load();
    }

    private void Load()
    {
        Label.text = LanguageController.Instance.GetText(ID);
    }
}
