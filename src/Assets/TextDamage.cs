/*
 * Floating damage number: Init places it near the given point, faces it like the camera and starts
 * Anim. Anim grows, lifts and fades the text for two seconds, then destroys it.
 */
using System.Collections;
using TMPro;
using UnityEngine;

namespace Assets
{
	public class TextDamage : MonoBehaviour
	{
        private TextMeshProUGUI textTMP;
        private RectTransform rectTransform;

		public void Init(Vector2 position, string value)
		{
            rectTransform = GetComponent<RectTransform>();
            // A random offset of up to one unit keeps simultaneous hits from stacking on one spot.
            rectTransform.position = position + Random.insideUnitCircle * 1f;
            rectTransform.localRotation = SC.System.mainCameraT.localRotation;

			textTMP = GetComponent<TextMeshProUGUI>();
            textTMP.text = value;

            StartCoroutine(Anim());
        }

        private IEnumerator Anim ()
		{
            float counter = 0f;
            float duration = 2f;
            var defColor = textTMP.color;
            while(counter < duration)
            {
                counter += Time.deltaTime;
                // Font size grows 5 points per second and is clamped to 10..40 each frame, so a
                // size of 36 reaches 40 after about 0.8 seconds.
                textTMP.fontSize = Mathf.Clamp(textTMP.fontSize + (5f*Time.deltaTime), 10f, 40f);
				textTMP.color = new Color(defColor.r, defColor.g, defColor.b, 1f - (counter / duration));
				rectTransform.Translate(0f, 2f * Time.deltaTime, 0f, Space.World);
				yield return null;
			}

			Destroy(gameObject);
        }
    }
}
