/*
 * Shows or hides its own object, so its label appears on the screen or disappears from it.
 */
using UnityEngine;

public class WarningPopup : MonoBehaviour
{
    public void SetState(bool show)
    {
        gameObject.SetActive(show);
    }
}
