/*
 * Tip panel: EnableTips shows it with a random localized tip and its matching sprite, and
 * DisableTips hides it.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Assets
{
    public class Tips : MonoBehaviour
    {
        public TextMeshProUGUI tip;
        public Image tipImage;
        public Sprite[] tipsImages;

        public static int tipsCount = 21;

        public void EnableTips()
        {
            gameObject.SetActive(true);
            // With tipsCount 21 the index runs 0 to 20, so keys TIP_0 to TIP_20 and at least 21
            // sprites are needed.
            int rnd = Random.Range(0, tipsCount);
            tip.text = GC.main.localization.GetText("TIP_" + rnd);
            tipImage.sprite = tipsImages[rnd];
        }

        public void DisableTips()
        {
            gameObject.SetActive(false);
        }
    }
}
