/*
 * Language holds a list of texts and a list of image paths. LanguageManager keeps a private list
 * of languages that no member reads.
 */
using System.Collections.Generic;
using UnityEngine;

public class Language
{
    public List<string> Texts = new List<string>();
    public List<string> ImagePaths = new List<string>();
}

public class LanguageManager : MonoBehaviour
{
    private List<Language> languages = new List<Language>();

}
