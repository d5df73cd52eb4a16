using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Xml.Linq;

//Class for Localization system
public class Localization : MonoBehaviour
{
    #region Delegate

    //LanguageSet delegate
    public delegate void LanguageSet();

    //LanguageSet event
    public event LanguageSet onLanguageSet;
    #endregion

    #region Enums

    //Enum for Language
    public enum LanguageMode
    {
        english,
        polish
    };
    #endregion

    #region Fields

    //Current language in game
    public LanguageMode currentLanguage;

    //Array of XML files with losaclization text
    public TextAsset[] languages;

    //Dictionary with localization text
    Dictionary<string, string> languageDictionary;
    #endregion

    #region System methods

    #endregion

    #region Inner methods
    //Method for setting current language
    public void SetLanguage(int mode)
    {
        //Getting text from xml file and saving language
        XDocument languageFile = XDocument.Parse(languages[mode].text);

        // The mode is used both as an index into languages and as the enum value, so the order of
        // languages must match the enum order.
        currentLanguage = (LanguageMode)mode;

        //Getting xml elements from xml file
        IEnumerable<XElement> elements = languageFile.Element("language").Elements();

        //Creating language dictionary
        languageDictionary = new Dictionary<string, string>();
        // Each call builds a fresh dictionary, so keys from the previous language never survive a
        // switch.
        languageDictionary.Clear();

        foreach (XElement e in elements)
        {
            string key = e.Attribute("key").Value;
            string value = e.Value;

            // Add throws on a repeated key, so every key in a language file must be unique and
            // every element needs a key attribute.
            languageDictionary.Add(key, value);
        }

        //Calling onLanguageSet event
        onLanguageSet?.Invoke();
    }

    //Method for getting text from dictionary
    public string GetText(string key)
    {
        // Calling this before any SetLanguage call throws, because the dictionary is still null.
        if (languageDictionary.ContainsKey(key))
        {
            return languageDictionary[key];
        }
        else
        {
            Debug.LogWarning("Unknown dictionary key " + key);
            // A missing key shows the word unknown on screen instead of throwing, so missing
            // translations surface visibly.
            return "unknown";
        }
    }
    #endregion
}
