/*
 * Central holder of UI references and prefabs, reached by other code through
 * SC.System.uiController. It creates and tracks one UI object per SpaceObject, creates building
 * slots, and switches info panels and dialogs. It also runs screen effects: a broken-glass flash,
 * a fade-in from black on Awake and the game-over sequence, which freezes time until NextGame
 * restores it. While the controller exists, SystemStatus.onSaved triggers the save animation.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Assets
{
    public class UIController : MonoBehaviour
    {
        [Header("Elements")]
        public BuildingSlotMenu buildingSlotMenu;
        public DynamicCursor cursor;
        public GameMenu gameMenu;
        public Image slowMotionPanel;
        public Prompt prompt;

        public QuickInfo quickInfo;
        public ObjectInfo objectInfo;
        public FadeStatusUI uniStatus;
        public MechStatusUI mechStatus;
        public AstronautStatusUI astronautStatus;

        public RadarIndicators radarUI;

        public ControlableMachineDialog machineDialog; 
        public RobotDialog robotDialog;


        public TextMeshProUGUI gameOver;
        public Tips tips;

        public Animator saveAnimator;
        public Image fadeOutImage;

        [Header("Transforms")]
        public Transform objectsUI_Transform;
        public Transform notifications_Transform;
        public Transform buildSlots;
        public Transform brokenGlass;
        public Transform damageTexts_Transform;
        public Transform area;

        [Header("Prefabs")]
        public HealthObjectUI healthObjectPrefab;
        public GameObject notificationPrefab;
        public GameObject slotPrefab;
        public GameObject damageText;
        public GameObject resourceText;

        [Header("Parts")]
        public Sprite unlockedSlot;
        public Sprite lockedSlot;
        public Sprite energySymbol;
        public Sprite XPSymbol;
        public Sprite partsSymbol;

        /// <summary>
        /// Maps each SpaceObject to at most one UI; the dictionary is created in Awake.
        /// </summary>
        public Dictionary<SpaceObject, ObjectUI> objectsUI { get; private set; }

        private void Awake()
        {
            objectsUI = new Dictionary<SpaceObject, ObjectUI>();
            // Subscribed here and removed in OnDestroy so the static event never calls a destroyed
            // controller.
            SystemStatus.onSaved += OnSaved;
            StartCoroutine(FadeOut());
        }

        private void OnDestroy()
        {
            SystemStatus.onSaved -= OnSaved;
        }

        public void AddHealthObject(SpaceObject spaceObject, float verticalOffset)
        {
            // A duplicate registration is only printed; the existing UI stays.
            if(objectsUI.ContainsKey(spaceObject))
            {
                print(spaceObject.name + " already has a objectUI");
            }
            else
            {
                // The new UI starts hidden; Init deactivates it until UpdateObjectUI runs.
                HealthObjectUI hUI = Instantiate(healthObjectPrefab);
                hUI.transform.SetParent(objectsUI_Transform);
                objectsUI_Transform.localScale = Vector3.one;
                hUI.Init(spaceObject, verticalOffset);
                objectsUI.Add(spaceObject, hUI);
            }
        }

        public void RemoveObjectUI(SpaceObject spaceObject)
        {
            // Missing keys are ignored; the UI is destroyed before its entry is removed, and a
            // null reference is passed on unchanged.
            try
            {
                if (objectsUI.ContainsKey(spaceObject))
                {
                    objectsUI[spaceObject].DestroyObjectUI();
                    objectsUI.Remove(spaceObject);
                }
            }
            catch(System.NullReferenceException)
            {
                throw;
            }
        }

        public BuildingSlotUI SetSlot(Vector2 position, float rotationZ, int id, bool unlocked, string descriptionKey = null)
        {
            GameObject go = Instantiate(slotPrefab);
            go.transform.SetParent(SC.System.uiController.buildSlots);
            BuildingSlotUI bUI = go.AddComponent<BuildingSlotUI>();

            // The second argument is the inverse of unlocked.
            bUI.SetSlot(id, !unlocked, descriptionKey);

            bUI.rectTransform.position = position;
            bUI.rectTransform.rotation = Quaternion.Euler(0f, 0f, rotationZ);

            bUI.rectTransform.localScale = Vector3.one;

            return bUI;
        }

        public void SetStatusUI(FadeStatusUI status)
        {
            // Disables every FadeStatusUI under this controller before enabling the given one.
            new List<FadeStatusUI>(GetComponentsInChildren<FadeStatusUI>()).ForEach(item => {
                item.enabled = false;
            });
            status.enabled = true;
        }

        public void TurnQuickInfo(bool on)
        {
            quickInfo.gameObject.SetActive(on);
            // Turning quick info on hides object info; turning it off leaves object info as it is.
            if (on)
                objectInfo.gameObject.SetActive(false);
        }

        public void EnableObjectInfo(SpaceObject spaceObject)
        {
            // Quick info is hidden before object info is shown for the chosen object.
            quickInfo.gameObject.SetActive(false);
            objectInfo.EnableInfo(spaceObject);
        }

        public void EnableMachineDialog(ControlableMachine machine)
        {
            machineDialog.EnableDialog(machine);
        }
        public void DisableMachineDialog(ControlableMachine machine)
        {
            machineDialog.DisableDialog(machine);
        }

        public void DisableMachineDialog()
        {
            machineDialog.DisableDialog();
        }

        public void EnableRobotDialog(Robot robot)
        {
            robotDialog.EnableDialog(robot);
        }
        public void DisableRobotDialog(Robot robot)
        {
            robotDialog.DisableDialog(robot);
        }

        public void DisableRobotDialog()
        {
            robotDialog.DisableDialog();
        }

        public void BrokenGlassEffect()
        {
            StopCoroutine(BrokenGlassEffectCoroutine());
            StartCoroutine(BrokenGlassEffectCoroutine());
        }

        /// <summary>
        /// Picks a random broken-glass child and moves it to a random point in the middle of the
        /// viewport (x 0.2–0.8, y 0.25–0.75). It then sets its alpha to 0.3 and fades it to 0 over
        /// one second, so at 0.5 seconds alpha is 0.15.
        /// </summary>
        internal static IEnumerator BrokenGlassEffectCoroutine()
        {
            int rnd = Random.Range(0, SC.System.uiController.brokenGlass.childCount);
            Image brokenGlassImage = SC.System.uiController.brokenGlass.GetChild(rnd).GetComponent<Image>();
            brokenGlassImage.GetComponent<RectTransform>().position = SC.System.mainCamera.ViewportToScreenPoint(new Vector3(Random.Range(0.2f, 0.8f), Random.Range(0.25f, 0.75f)));
            var brokenGlassDef = brokenGlassImage.color = new Color(brokenGlassImage.color.r, brokenGlassImage.color.g, brokenGlassImage.color.b, 0.3f);
            float counter = 0f;
            float duration = 1f;
            while(counter < duration)
            {
                counter += Time.deltaTime;
                brokenGlassImage.color = new Color(brokenGlassDef.r, brokenGlassDef.g, brokenGlassDef.b, brokenGlassDef.a - (counter / duration) * brokenGlassDef.a);
                yield return null;
            }

            // Ends exactly at zero, since the last frame can overshoot the duration.
            brokenGlassImage.color = new Color(brokenGlassImage.color.r, brokenGlassImage.color.g, brokenGlassImage.color.b, 0f);
        }

        public void EnableRadar(bool on)
        {
            // The radar shows only when requested and already built; otherwise it is hidden.
            if(on && SystemStatus.status.isRadarBuilded)
            {
                radarUI.gameObject.SetActive(true);
            }
            else
            {
                radarUI.gameObject.SetActive(false);
            }
        }

        public void OnSaved()
        {
            try
            {
                // Any exception is swallowed, so an animator problem does not propagate out of the
                // onSaved call.
                saveAnimator?.SetTrigger("Save");
            }
            catch (System.Exception)
            {
            }
        }

        /// <summary>
        /// Runs a local coroutine that shows the penalty message and removes value percent of
        /// energy, parts and XP at once. It waits one second, fades the message over three, then
        /// shows a tip and freezes time. With value 25, energy 200 loses 50 and parts 7 lose
        /// (int)1.75 = 1.
        /// </summary>
        public void GameOver(int value)
        {
            StartCoroutine(Cor());

            IEnumerator Cor ()
            {
                gameOver.color = new Color(1f, 1f, 1f, 1f);
                gameOver.text = GC.main.localization.GetText("REMOVE_RESOURCES") + " " + value.ToString() + "%";
                SystemStatus.RemoveEnergy(SystemStatus.status.energy*value/100f);
                SystemStatus.RemoveParts((int)(SystemStatus.status.parts * (float)value / 100f));
                SystemStatus.RemoveXP((int)(SystemStatus.status.xp * (float)value / 100f));
                // WaitForSeconds uses scaled time, so this relies on the time scale still being
                // nonzero here.
                yield return new WaitForSeconds(1f);

                float counter = 0f;
                float duration = 3f;

                while (counter < duration)
                {
                    counter += Time.deltaTime;
                    gameOver.color = new Color(1f, 1f, 1f, 1f - counter / duration);
                    yield return null;
                }

                gameOver.color = new Color(1f, 1f, 1f, 0f);

                tips.EnableTips();
                // Scaled time stays frozen until NextGame sets both values back.
                Time.timeScale = 0f;
                Time.fixedDeltaTime = 0f;
            }
            
        }

        public void NextGame ()
		{
            // Restores the normal time scale and physics step before the next game starts.
            Time.timeScale = 1f;
            Time.fixedDeltaTime = 0.02f;
            tips.DisableTips();
            SC.System.NextGame();
		}

        IEnumerator FadeOut ()
		{
            fadeOutImage.enabled = true;
            fadeOutImage.color = new Color(0f, 0f, 0f, 1f);
            float timer = 0f;
            float duration = 1f;
            while (timer < duration)
            {
                // Unscaled time keeps the fade running even when the time scale is zero.
                timer += Time.unscaledDeltaTime;
                fadeOutImage.color = new Color(0f, 0f, 0f, 1f - timer / duration);
                yield return null;
            }
            fadeOutImage.enabled = false;
		}
    }
}
