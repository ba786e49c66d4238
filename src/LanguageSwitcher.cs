using UnityEngine;

/// <summary>
/// Loads the chosen language, keeps the choice in PlayerPrefs and tells the central about it.
/// </summary>
public class LanguageSwitcher : MonoBehaviour
{
    private string _Code;

    public void StartUp()
    {
        _Code = PlayerPrefs.GetString("Language", "en");
        LanguageController.Instance.LoadLanguage(_Code);
    }

    public void SendLanguageCode()
    {
        MenuController.Instance.SetLanguage(_Code);
    }

    public void SwitchLanguage(string code)
    {
        _Code = code;
        PlayerPrefs.SetString("Language", code);
        PlayerPrefs.Save();
        LanguageController.Instance.LoadLanguage(code);
        SendLanguageCode();
    }
}
