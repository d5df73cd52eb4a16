/*
 * Fades a notification and all its child images and texts in over three seconds, holds it fully
 * visible for five, fades it out over three, then destroys it. The colour is forced to white and
 * only alpha changes.
 */
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Assets
{
    public class Notification : MonoBehaviour
    {
        /// <summary>
        /// The sequence starts as soon as the component is added, so Notifications.Add attaches it
        /// only after the text and position are set.
        /// </summary>
        void Awake()
        {
            StartCoroutine(NotificationCoroutine());
        }

        IEnumerator NotificationCoroutine ()
        {
            Image[] images = transform.GetComponentsInChildren<Image>();
            TextMeshProUGUI[] texts = transform.GetComponentsInChildren<TextMeshProUGUI>();
            float counter = 0f;
            float duration = 3f;

            while(counter < duration)
            {
                counter += Time.deltaTime;
                for (int i = 0; i < images.Length; i++)
                    images[i].color = new Color(1f, 1f, 1f, counter / duration);
                for (int i = 0; i < texts.Length; i++)
                    texts[i].color = new Color(1f, 1f, 1f, counter / duration);
                yield return null;
            }

            yield return new WaitForSeconds(5f);

            counter = 0f;
            while (counter < duration)
            {
                counter += Time.deltaTime;
                for (int i = 0; i < images.Length; i++)
                    images[i].color = new Color(1f, 1f, 1f, 1f - counter / duration);
                for (int i = 0; i < texts.Length; i++)
                    texts[i].color = new Color(1f, 1f, 1f, 1f - counter / duration);
                yield return null;
            }

            Destroy(gameObject);
        }

    }
}
