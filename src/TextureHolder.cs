/*
 * Holds the button icon sprites; MenuController.ShowGameOptions picks one by icon id.
 */
using System.Collections.Generic;
using UnityEngine;

public class TextureHolder : MonoBehaviour
{
    public List<Sprite> ButtonIcons = new List<Sprite>();
}
