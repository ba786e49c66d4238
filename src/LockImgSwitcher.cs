/*
 * At Start only, shows the Lock sprite when user login is enabled, otherwise the ExitGame sprite.
 */
using UnityEngine;
using UnityEngine.UI;

public class LockImgSwitcher : MonoBehaviour
{
    public Sprite Lock;
    public Sprite ExitGame;
    public Image Img;

    void Start()
    {
        if (LockView.UserLoginEnabled)
        {
            Img.sprite = Lock;
        }
        else { Img.sprite = ExitGame; }
    }
}
