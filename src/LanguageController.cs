/*
 * Holds one language for the whole process. LoadLanguage reads the XML at the Resources path
 * Languages/code into a LanguageContainer and then fires OnNewLanguageLoaded. GetText returns the
 * text at a Lines index, while GetImage and GetAudio load the resource whose name is stored at
 * that index.
 */
using System.IO;
using System.Xml.Serialization;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// The texts, images and sounds of the loaded language, read from Resources/Languages/code.
/// </summary>
public class LanguageController
{
    private static LanguageController _Instance;

    private LanguageContainer _Language = new LanguageContainer();

    public UnityEvent OnNewLanguageLoaded = new UnityEvent();

    public static LanguageController Instance
    {
        get
        {
            // The instance is created on first use, so LanguageSwitcher and every reader share the
            // one it loads into.
            if (_Instance == null)
            {
                _Instance = new LanguageController();
            }
            return _Instance;
        }
    }

    public void LoadLanguage(string code)
    {
        TextAsset file = Resources.Load<TextAsset>("Languages/" + code);
        _Language = (LanguageContainer)new XmlSerializer(typeof(LanguageContainer)).Deserialize(new StringReader(file.text));
        OnNewLanguageLoaded.Invoke();
    }

    public string GetText(int id)
    {
        return _Language.Texts[id];
    }

    public Sprite GetImage(int id)
    {
        return Resources.Load<Sprite>(_Language.Images[id]);
    }

    public AudioClip GetAudio(int id)
    {
        return Resources.Load<AudioClip>(_Language.AudioFiles[id]);
    }
}
