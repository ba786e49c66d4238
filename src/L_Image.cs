/*
 * Sets the Image sprite for ID from LanguageController at start and again after each new language
 * load.
 */
using UnityEngine;
using UnityEngine.UI;

public class L_Image : MonoBehaviour
{
    public int ID;
    public Image Img;

    void Start()
    {
        LanguageController.Instance.OnNewLanguageLoaded.AddListener(Load);
        Load();
    }

    private void Load()
    {
        Img.sprite = LanguageController.Instance.GetImage(ID);
    }
}
