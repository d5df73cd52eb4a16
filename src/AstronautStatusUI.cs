// Состояние космонавта (предметы и режим ближнего боя)
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using GeneralNameSpace;

/// <summary>
/// Highlights the astronaut's current mode in a row of four icon slots, then fades the panel.
/// SetMode dims every slot, hides the carabine and shotgun icons until they are unlocked, brightens
/// the slot for the mode, and restarts the inherited fade.
/// </summary>
public class AstronautStatusUI : FadeStatusUI
{
    /// <summary>
    /// Изображения для обозначения активного инструмента ближнего боя
    /// </summary>
    public Image[] modeBackground;
    public Image[] modeElement;
    Color[] modeBackgroundDef; 
    Color[] modeElementDef;


    /// <summary>
    /// Визуальное представленние активного режима 
    /// </summary>
    /// <param name="mode">Активный режим космонавта</param>
    public void SetMode(AstronautMode mode)
    {
        // Both arrays need at least four entries. The switch maps index 0 to pistol, 1 to
        // carabine, 2 to shotgun and 3 to hammer.
        for (int i = 0; i < 4; i++)
        {
            modeBackground[i].color = new Color(1, 1, 1, 0.4f);
            modeElement[i].color = new Color(1, 1, 1, 0.4f);
        }
        // Only the element is hidden, so a locked weapon still shows its dimmed background.
        modeElement[1].enabled = SystemStatus.status.isCarabineUnlocked;
        modeElement[2].enabled = SystemStatus.status.isShotgunUnlocked;
        // A mode outside these four cases leaves all slots dimmed.
        switch (mode)
        {
            case AstronautMode.Pistol:
                modeBackground[0].color = new Color(1, 1, 1, 1f); 
                modeElement[0].color = new Color(1, 1, 1, 1f);
                break;
            case AstronautMode.Carabine:
                modeBackground[1].color = new Color(1, 1, 1, 1f);
                modeElement[1].color = new Color(1, 1, 1, 1f);
                break;
            case AstronautMode.Shotgun:
                modeBackground[2].color = new Color(1, 1, 1, 1f);
                modeElement[2].color = new Color(1, 1, 1, 1f);
                break;
            case AstronautMode.Hammer:
                modeBackground[3].color = new Color(1, 1, 1, 1f);
                modeElement[3].color = new Color(1, 1, 1, 1f);
                break;
        }
        // After one second, the fade takes each image from its current alpha to zero over three
        // seconds. The active slot goes from 1 to 0 and the others from 0.4 to 0.
        FadeOutUI();
    }
}
