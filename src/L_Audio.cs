/*
 * Fills the AudioSource clip for ID from LanguageController, once at start and again whenever a
 * new language loads.
 */
using UnityEngine;
using UnityEngine.UI;

public class L_Audio : MonoBehaviour
{
    public int ID;
    public AudioSource Source;

    void Start()
    {
        LanguageController.Instance.OnNewLanguageLoaded.AddListener(Load);
        Load();
    }

    private void Load()
    {
        Source.clip = LanguageController.Instance.GetAudio(ID);
    }
}
