/*
 * Drives the mech's heads-up display. Bar setters light segments by percent, icon setters dim
 * icons to 10% alpha, and an info window shows a selected object's name, text and health. Each
 * LateUpdate spins the radar sweep and a rocket-target marker. Every quarter second it also
 * rebuilds radar blips for aliens within aspect distance of the controlled object, growing or
 * shrinking the blip children to match the count before placing them. The controlled object must
 * be a Mech for the radar step, and AutoRocketTarget sets the world point the marker tracks.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class MechStatusUI : StatusUI
{
	[Header("Status Panel")]
    public TextMeshProUGUI rocketsAmount;
    public Transform healthT;
    public Transform shieldT;
    public Transform energyT;
    public RectTransform actual;
    private Vector2 autoRocketTarget;

    [Header("Info Window")]
    public Transform infoWindow;
    public Transform objectHealthT;
    public TextMeshProUGUI objectName;
    public TextMeshProUGUI objectInfo;

    [Header("Icons")]
    public Image statusIcon;
    public Image shieldIcon;
    public Image fuelIcon;
    public Image shotIcon;

    [Header("Radar")]
    public Transform contentRadar;
    public Transform panelRadar;

    private float timer;

    private void LateUpdate()
	{
        AutoRocket();

        // Turns the sweep clockwise at 100 degrees per second of scaled game time.
        panelRadar.Rotate(new Vector3(0, 0, -100 * Time.deltaTime));

        timer += Time.deltaTime;
        // Radar work runs at most every 0.25 s rather than every frame; resetting timer to zero
        // drops any overshoot.
        if (timer > 0.25f)
        {
            timer = 0;

            // Copies the alien list, so culling leaves the mech's own collection untouched. The
            // cast yields null, and the call throws, if the controlled object is not a Mech.
            List<SpaceObject> aliens = new List<SpaceObject>((SC.System.controledObject as Mech).GetAliens());
            // Walks backwards so RemoveAt does not shift entries still to be checked.
            for (int i = aliens.Count - 1; i >= 0; i--)
            {
                if (Vector2.Distance(aliens[i].transform.position, SC.System.controledObject.transform.position) > SC.System.AspectDistance())
                {
                    aliens.RemoveAt(i);
                }
            }
            if (aliens.Count > contentRadar.childCount)
            {
                int n = aliens.Count - contentRadar.childCount;
                for (int i = 0; i < n; i++)
                {
                    // Each new blip copies the container's own sprite at native size.
                    GameObject go = new GameObject();
                    go.transform.SetParent(contentRadar);
                    go.AddComponent<RectTransform>();
                    go.AddComponent<Image>().sprite = contentRadar.GetComponent<Image>().sprite;
                    go.GetComponent<Image>().SetNativeSize();
                }
            }
            else if (aliens.Count < contentRadar.childCount)
            {
                int n = contentRadar.childCount - aliens.Count;
                for (int i = 0; i < n; i++)
                {
                    // Destroy is deferred to frame end, so childCount does not drop inside this
                    // loop; counting i back from the last child removes a different one each pass.
                    Destroy(contentRadar.GetChild(contentRadar.childCount - 1 - i).GetComponent<Image>());
                    Destroy(contentRadar.GetChild(contentRadar.childCount - 1 - i).gameObject);
                }
            }

            for (int i = 0; i < aliens.Count; i++)
            {
                Vector2 dir = aliens[i].transform.position - SC.System.controledObject.transform.position;
                // Converts the world angle into a bearing relative to the mech's facing. For an
                // alien due north (90) with the mech turned 30, DeltaAngle gives -60, and the
                // negation makes it 60.
                float angle = Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg;
                angle = -Mathf.DeltaAngle(angle, SC.System.controledObject.transform.eulerAngles.z);
                // Distance is scaled by 5 and clamped to 20–120 radar units: 10 world units gives
                // 50, 2 gives 20, and 30 gives 120.
                contentRadar.GetChild(i).GetComponent<RectTransform>().localPosition = Quaternion.Euler(0, 0, angle) * new Vector3(Mathf.Clamp((dir).magnitude * 5, 20, 120), 0, 0);
            }

        }
    }

    public void TurnStatusUI(bool on)
    {
        gameObject.SetActive(on);
    }

    public void SetRocketsAmount(float energyLeft, float rocketCost)
    {
        // Truncates toward zero: 250 energy at 100 per rocket shows 2.
        rocketsAmount.text = ((int)(energyLeft / rocketCost)).ToString();
    }

    public void SetHealth(float percent)
    {
        // Segment i lights when i/count is below percent. With 10 segments and 0.35, segments 0 to
        // 3 are lit and the rest sit at 0.2 alpha; a percent of 0 lights none.
        for (int i = 0; i < healthT.childCount; i++)
        {
            healthT.GetChild(i).GetComponent<Image>().color = new Color(1, 1, 1, i * (1f / healthT.childCount) < percent ? 1 : 0.2f);
        }
    }
    public void SetEnergy(float percent)
    {
        for (int i = 0; i < energyT.childCount; i++)
        {
            energyT.GetChild(i).GetComponent<Image>().color = new Color(1, 1, 1, i * (1f / energyT.childCount) < percent ? 1 : 0.2f);
        }
    }
    public void SetShield(float percent)
    {
        for (int i = 0; i < shieldT.childCount; i++)
        {
            shieldT.GetChild(i).GetComponent<Image>().color = new Color(1, 1, 1, i * (1f / shieldT.childCount) < percent ? 1 : 0.2f);
        }
    }
    public void SetInfo(string name,string description,float healthPercent)
    {
        infoWindow.gameObject.SetActive(true);
        objectName.text = name;
        objectInfo.text = description;
        // Same segment rule as the status bars, applied to the selected object's health.
        for (int i = 0; i < objectHealthT.childCount; i++)
        {
            objectHealthT.GetChild(i).GetComponent<Image>().color = new Color(1, 1, 1, i * (1f / objectHealthT.childCount) < healthPercent ? 1 : 0.2f);
        }
    }
    public void SetInfoOff()
    {
        infoWindow.gameObject.SetActive(false);
        objectName.text = "";
        objectInfo.text = "";
    }

    public void SetStatusIcon(bool on)
    {
        statusIcon.color = new Color(1, 1, 1, on ? 1 : 0.1f);
    }
    public void SetShieldIcon(bool on)
    {
        shieldIcon.color = new Color(1, 1, 1, on ? 1 : 0.1f);
    }

    public void SetFuelIcon(bool on)
    {
        fuelIcon.color = new Color(1, 1, 1, on ? 1 : 0.1f);
    }

    public void SetShotIcon(bool on)
    {
        shotIcon.color = new Color(1, 1, 1, on ? 1 : 0.1f);
    }

    private void AutoRocket()
    {
        if (actual.gameObject.activeSelf)
        {
            // Converts the world target to screen space every frame, so the marker follows it as
            // the camera moves.
            actual.position = SC.System.mainCamera.WorldToScreenPoint(autoRocketTarget);
            actual.Rotate(0, 0, -100 * Time.deltaTime);
        }
    }
    public void AutoRocketTarget(Vector2 pos, bool on = true)
    {
        // While the status UI is hidden, the target resets to zero and the marker stays off,
        // whatever on says.
        if(gameObject.activeSelf)
        {
            autoRocketTarget = pos;
            actual.gameObject.SetActive(on);
        }
        else
        {
            autoRocketTarget = Vector2.zero;
            actual.gameObject.SetActive(false);
        }
    }
}
