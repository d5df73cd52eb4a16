/*
 * Reusable yes/no dialog. Each ShowPrompt overload activates the object, rewires child 0 as the
 * confirm button and child 1 as the cancel button, and writes title and description into children
 * 2 and 3. Either button calls its callback and then hides the dialog. The overloads differ only
 * in what confirm passes back: nothing, one int or an int array given at show time.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace Assets
{
    public class Prompt : MonoBehaviour
    {
        /// <summary>
        /// Callback types for the cancel action and the three confirm forms.
        /// </summary>
        public delegate void Cancel();
        public delegate void Confirm();
        public delegate void ConfirmInt(int value);
        public delegate void ConfirmIntTab(int[] values);

        public void ShowPrompt(String title, String description, Cancel no, Confirm yes)
        {
            gameObject.SetActive(true);
            // Clearing listeners first keeps callbacks from an earlier prompt from firing again on
            // the reused buttons.
            transform.GetChild(0).GetComponent<Button>().onClick.RemoveAllListeners();
            transform.GetChild(0).GetComponent<Button>().onClick.AddListener(() => {
                // yes is called without a null check, so a confirm callback is required; no may be
                // null.
                yes();
                gameObject.SetActive(false);
            });

            transform.GetChild(1).GetComponent<Button>().onClick.RemoveAllListeners();
            transform.GetChild(1).GetComponent<Button>().onClick.AddListener(() => {
                if (no != null) no();
                gameObject.SetActive(false);
            });

            transform.GetChild(2).GetComponent<TextMeshProUGUI>().text = title;
            transform.GetChild(3).GetComponent<TextMeshProUGUI>().text = description;
        }

        public void ShowPrompt(String title, String description, Cancel no, ConfirmInt yes, int value)
        {
            gameObject.SetActive(true);

            transform.GetChild(0).GetComponent<Button>().onClick.RemoveAllListeners();
            transform.GetChild(0).GetComponent<Button>().onClick.AddListener(() => {
                // The lambda captures value, so the number given when the prompt opened is what
                // confirm receives.
                yes(value);
                gameObject.SetActive(false);
            });

            transform.GetChild(1).GetComponent<Button>().onClick.RemoveAllListeners();
            transform.GetChild(1).GetComponent<Button>().onClick.AddListener(() => {
                if (no != null) no();
                gameObject.SetActive(false);
            });

            transform.GetChild(2).GetComponent<TextMeshProUGUI>().text = title;
            transform.GetChild(3).GetComponent<TextMeshProUGUI>().text = description;
        }

        public void ShowPrompt(String title, String description, Cancel no, ConfirmIntTab yes, int[] values)
        {
            gameObject.SetActive(true);

            transform.GetChild(0).GetComponent<Button>().onClick.RemoveAllListeners();
            transform.GetChild(0).GetComponent<Button>().onClick.AddListener(() => {
                // Only the array reference is captured, so changes to its elements before the
                // click are seen by the callback.
                yes(values);
                gameObject.SetActive(false);
            });

            transform.GetChild(1).GetComponent<Button>().onClick.RemoveAllListeners();
            transform.GetChild(1).GetComponent<Button>().onClick.AddListener(() => {
                if (no != null) no();
                gameObject.SetActive(false);
            });

            transform.GetChild(2).GetComponent<TextMeshProUGUI>().text = title;
            transform.GetChild(3).GetComponent<TextMeshProUGUI>().text = description;
        }
    }
}
