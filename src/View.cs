using UnityEngine;

/// <summary>
/// One screen of the menu. MenuController switches screens by hiding one view and showing another.
/// </summary>
public class View : MonoBehaviour
{
    public virtual void Show()
    {
        gameObject.SetActive(true);
    }

    public virtual void Hide()
    {
        gameObject.SetActive(false);
    }
}
