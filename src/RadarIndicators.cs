/*
 * Updates a radar every LateUpdate. It spins three decorative children at different rates and
 * shows the alien count. It also keeps exactly one indicator under child 5 per alien, placing each
 * one on a circle of radius 365 in the direction of its alien, measured from the controlled
 * object's heading. The child order (1 to 3 spinners, 5 the indicator container) is required.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class RadarIndicators : MonoBehaviour
{
    public GameObject indicatorPrefab;
    TextMeshProUGUI enemyNumber;

    private void Awake()
    {
        // Takes the first TextMeshProUGUI found in this object or its children.
        enemyNumber = GetComponentInChildren<TextMeshProUGUI>();
    }

    void LateUpdate()
    {
        transform.GetChild(1).Rotate(0f, 0f, 10f * Time.deltaTime);
        transform.GetChild(2).Rotate(0f, 0f, -20f * Time.deltaTime);
        transform.GetChild(3).Rotate(0f, 0f, 15f * Time.deltaTime);

        List<SpaceObject> aliens = new List<SpaceObject>(SC.System.GetAliens(true));

        enemyNumber.text = aliens.Count.ToString();

        // Example: 7 indicators and 4 aliens gives 3, so the last three are destroyed.
        int difference = transform.GetChild(5).childCount - aliens.Count;

        if (difference > 0)
        {
            // Destroy is deferred to frame end, so the surplus indicators still count as children
            // this frame; the last ones go, so the loop below places the ones that stay.
            for (int j = 0; j < difference; j++)
                Destroy(transform.GetChild(5).GetChild(transform.GetChild(5).childCount - 1 - j).gameObject);
        }
        else if (difference < 0)
        {
            // Instantiate adds children at once, so the loop below finds one indicator per alien.
            for (int j = 0; j < Mathf.Abs(difference); j++)
                Instantiate(indicatorPrefab, transform.GetChild(5));
        }

        int i = 0;

        foreach (SpaceObject alien in aliens)
        {
            transform.GetChild(5).GetChild(i).gameObject.SetActive(true);

            Vector2 dir = alien.transform.position - SC.System.controledObject.transform.position;
            float angle = Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg;
            // The angle becomes relative to the heading, within -180 to 180. Example: an alien at
            // 90 degrees with a heading of 30 gives DeltaAngle -60, negated to 60.
            angle = -Mathf.DeltaAngle(angle, SC.System.controledObject.transform.eulerAngles.z);
            transform.GetChild(5).GetChild(i).localPosition = (Quaternion.Euler(0f, 0f, angle) * new Vector3(365f, 0f, 0f));
            // Subtracting 90 turns the indicator's local up axis to point along its radial
            // direction.
            transform.GetChild(5).GetChild(i).localRotation = Quaternion.Euler(0f, 0f, angle - 90f);
            i++;
        }
    }
}
