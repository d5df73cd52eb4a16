/*
 * Shows a floating health bar and name label for one SpaceObject at a rotated offset from it.
 * UIController creates it, and Init stores the target and hides it. Each UpdateObjectUI call shows
 * it at full opacity, refreshes the fill and name, and restarts the coroutine. The coroutine
 * tracks the object for one second, fades over four more, then deactivates the bar, stopping early
 * if the object is destroyed.
 */
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Assets
{
    public class HealthObjectUI : ObjectUI
    {
        public Image healthImage;
        public TextMeshProUGUI nameObject;
        public SpaceObject spaceObject { get; private set; }

        private float verticalOffset;
        private bool isLocalName;

        private Image[] images;
        private RectTransform rect;

        private const float DURATION = 4f;

        /// <summary>
        /// Zeroes the alpha of every child image and of the name label so the bar stays invisible
        /// until the first update.
        /// </summary>
        private void Awake()
        {
            images = GetComponentsInChildren<Image>();
            rect = GetComponent<RectTransform>();
            foreach (Image image in images)
                image.color = new Color(1f, 1f, 1f, 0f);
            nameObject.color = new Color(1f, 1f, 1f, 0f);
        }

        public override void UpdateObjectUI()
        {
            if (Vector2.Distance(spaceObject.transform.position, SC.System.mainCameraT.position) > SC.System.AspectDistance() * 1.5f)
                gameObject.SetActive(false);


            gameObject.SetActive(true);
            foreach (var image in images)
                image.color = Color.white;
            nameObject.color = Color.white;
            healthImage.fillAmount = spaceObject.GetPercentHealth();
            nameObject.text = isLocalName ? GC.main.localization.GetText(spaceObject.type.ToString().ToUpperInvariant()) : spaceObject.gameObject.name.ToUpper();

            // Stopping first means each new call restarts the full one-second hold and four-second
            // fade instead of running two fades at once.
            StopAllCoroutines();
            StartCoroutine(HealthUI());
        }

        public void Init(SpaceObject spaceObject, float verticalOffset)
        {
            this.spaceObject = spaceObject;
            this.verticalOffset = verticalOffset;
            // Robots show their GameObject name in upper case; every other object shows the
            // localized text keyed by its type name in upper invariant case.
            isLocalName = !(spaceObject is Robot);
            nameObject.text = isLocalName ? GC.main.localization.GetText(spaceObject.type.ToString().ToUpperInvariant()) : spaceObject.gameObject.name.ToUpper();
            gameObject.SetActive(false);
        }

        private IEnumerator HealthUI()
        {
            float timeCounter = 0f;
            while (timeCounter < 1f && spaceObject != null)
            {
                timeCounter += Time.deltaTime;

                // Rotates the offset (0, verticalOffset) by the object's z angle minus 90 degrees;
                // with verticalOffset 2 and z 90 the bar sits 2 units above the object on world y.
                rect.position = Quaternion.Euler(0f, 0f, spaceObject.elysiumRotation.eulerAngles.z - 90f) * new Vector3(0f, verticalOffset, 0f);
                rect.position += spaceObject.transform.position;
                rect.localScale = Vector3.one;
                rect.localRotation = Quaternion.Euler(0f, 0f, SC.System.controledObject.elysiumRotation.eulerAngles.z - 90f);
                yield return null;
            }

            timeCounter = 0f;
            while (timeCounter < DURATION && spaceObject != null)
            {
                timeCounter += Time.deltaTime;
                rect.position = Quaternion.Euler(0f, 0f, spaceObject.elysiumRotation.eulerAngles.z - 90f) * new Vector3(0f, verticalOffset, 0f);
                rect.position += spaceObject.transform.position;
                rect.localScale = Vector3.one;
                rect.localRotation = Quaternion.Euler(0f, 0f, SC.System.controledObject.elysiumRotation.eulerAngles.z - 90f);

                foreach (Image image in images)
                    image.color = new Color(1f, 1f, 1f, 1f - timeCounter / DURATION);
                nameObject.color = new Color(1f, 1f, 1f, 1f - timeCounter / DURATION);

                yield return null;
            }
            gameObject.SetActive(false);
        }
    }
}
