/*
 * Refreshes a compact readout every LateUpdate from the controlled object and SystemStatus: type
 * name, a day or night label with the day count, health and energy fill bars, and rounded resource
 * totals and percentages.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class QuickInfo : MonoBehaviour
{
	public TextMeshProUGUI title;
    public TextMeshProUGUI description;
    public TextMeshProUGUI energyResource;
    public TextMeshProUGUI xpResource;
    public TextMeshProUGUI partsResource;
    public TextMeshProUGUI energyPercent;
    public TextMeshProUGUI partsPercent;
    public Image healthValue;
    public Image energyValue;

    private void LateUpdate()
    {
        title.text = SC.AutoName(SC.System.controledObject.type);
        description.text = (SC.System.isDay ? GC.main.localization.GetText("DAY") : GC.main.localization.GetText("NIGHT")) 
                         + " " + (SystemStatus.status.day <= 50 ? SystemStatus.status.day.ToString() : "50+");
        healthValue.fillAmount = SC.System.controledObject.GetPercentHealth();
        energyValue.fillAmount = AutoEnergy();
        energyResource.text = Mathf.RoundToInt(SystemStatus.status.energy).ToString();
        xpResource.text = Mathf.RoundToInt(SystemStatus.status.xp).ToString();
        partsResource.text = Mathf.RoundToInt(SystemStatus.status.parts).ToString();
        // Percentages are rounded to whole numbers: 0.456 shows 46%.
        energyPercent.text = Mathf.Round(SystemStatus.GetEnergyPercent() * 100).ToString() + "%";
        partsPercent.text = Mathf.Round(SystemStatus.GetPartsPercent() * 100).ToString() + "%";
    }

    /// <summary>
    /// Astronauts report fuel and machines report energy; any other controlled object shows an
    /// empty bar.
    /// </summary>
    private float AutoEnergy()
    {
        if (SC.System.controledObject is Astronaut)
        {
            return (SC.System.controledObject as Astronaut).GetPercentFuel();
        }
        else if (SC.System.controledObject is Machine)
        {
            return (SC.System.controledObject as Machine).GetPercentEnergy();
        }
        return 0;
    }
}
