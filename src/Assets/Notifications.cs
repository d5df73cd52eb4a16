/*
 * When GameStatus enables notifications, instantiates the prefab under the notifications parent
 * with its body and localized title. It pushes every existing entry down, puts the new one at the
 * top and attaches Notification to fade and remove it. A sound plays unless sound is false.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Assets
{
    public class Notifications
    {
        public static int notificationsCount = 0;

        public static void Add(string text, bool sound = true)
        {
            if (GameStatus.status.enableNotifications)
            {
                try
                {
                    GameObject go = SC.System.CreatePrefab(SC.System.uiController.notificationPrefab);
                    go.transform.SetParent(SC.System.uiController.notifications_Transform);
                    go.GetComponent<TextMeshProUGUI>().text = text;
                    go.transform.GetChild(0).GetChild(0).GetComponent<TextMeshProUGUI>().text = GC.main.localization.GetText("NOTIFICATION_TITLE");
                    // Forces a layout pass so sizeDelta reflects the new text before it is
                    // measured.
                    Canvas.ForceUpdateCanvases();

                    for (int i = 0; i < SC.System.uiController.notifications_Transform.childCount; i++)
                    {
                        float height = go.GetComponent<RectTransform>().sizeDelta.y;
                        RectTransform rt = SC.System.uiController.notifications_Transform.GetChild(i).GetComponent<RectTransform>();
                        // Every child, the new one included, moves down by 100 plus the new
                        // entry's height, e.g. 150 for a height of 50; the new one is then reset
                        // to zero.
                        rt.localPosition += new Vector3(0, -(100 + height), 0f);
                    }

                    go.GetComponent<RectTransform>().localPosition = new Vector3(0, 0, 0);

                    go.AddComponent<Notification>();

                    if (sound)
                    {
                        AC.sound.Play(SC.System.mainCameraT.position, "Notification", 1f);
                    }
                }
                catch (System.NullReferenceException)
                {
                    Debug.Log("Notification Null");
                }
            }

        }
    }
}
