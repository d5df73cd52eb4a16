/*
 * Floating resource label: Init places it with the camera's local rotation, picks the mode's icon
 * sprite and starts Anim. Anim lifts and fades text and icon together for two seconds, then
 * destroys it.
 */
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using GeneralNameSpace;

namespace Assets
{
    public class ResourceText : MonoBehaviour
    {
        private TextMeshProUGUI textTMP;
        private RectTransform rectTransform;
        private Image symbol;

        public void Init(Vector2 position, string value, ResourceInfoMode mode)
        {
            rectTransform = GetComponent<RectTransform>();
            rectTransform.position = position;
            rectTransform.localRotation = SC.System.mainCameraT.localRotation;

            textTMP = GetComponent<TextMeshProUGUI>();
            symbol = GetComponentInChildren<Image>();

            switch (mode)
            {
                case ResourceInfoMode.Energy:
                    symbol.sprite = SC.System.uiController.energySymbol;
                    break;
                case ResourceInfoMode.XP:
                    symbol.sprite = SC.System.uiController.XPSymbol;
                    break;
                case ResourceInfoMode.Parts:
                    symbol.sprite = SC.System.uiController.partsSymbol;
                    break;
            }
            textTMP.text = value;

            StartCoroutine(Anim());
        }

        private IEnumerator Anim()
        {
            float counter = 0f;
            float duration = 2f;
            var defColor = textTMP.color;
            while(counter < duration)
            {
                counter += Time.deltaTime;
                // Only alpha changes, from 1 toward 0, keeping the text's starting RGB; the icon
                // copies the same colour.
                textTMP.color = new Color(defColor.r, defColor.g, defColor.b, 1f - (counter / duration));
                symbol.color = textTMP.color;
                // Moves up 2 world units per second, about 4 units over the whole animation.
                rectTransform.Translate(0f, 2f * Time.deltaTime, 0f, Space.World);
                yield return null;
            }

            Destroy(gameObject);
        }
    }
}
