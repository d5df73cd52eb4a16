using TMPro;
using UnityEngine;

//Class for setting text with localization
[RequireComponent(typeof(TextMeshProUGUI))]
public class LocalizationText : MonoBehaviour
{
    #region Fields

    //Key for getting text
    public string key;
    #endregion

    #region System methods

    //Setting OnLanguageSet inner method
    private void Start()
    {
        // Subscribing here means the label refreshes on every later language switch; the
        // localization must already be set up by Start.
        GC.main.localization.onLanguageSet += SetText;

        // The first fill is done directly, because a language set before this Start does not raise
        // the event again.
        SetText();
    }

    //Removing OnLanguageSet inner method
    private void OnDestroy()
    {
        // Unsubscribing stops the event from calling into a destroyed label.
        GC.main.localization.onLanguageSet -= SetText;
    }
    #endregion

    #region Inner methods

    //Method for setting text
    private void SetText()
    {
        GetComponent<TextMeshProUGUI>().text = GC.main.localization.GetText(key);
    }
    #endregion
}
