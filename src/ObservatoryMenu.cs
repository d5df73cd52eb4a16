/*
 * Runs the observatory building's UI. A dialog follows the slot on screen, and Map and Settings
 * switch between the map and the settings window, each hiding the others. While the map is shown,
 * Update stores the world point under the mouse on the press frame and on every frame the left
 * button is held.
 */
using UnityEngine;
using UnityEngine.UI;

public class ObservatoryMenu : BuildingMenu
{

    public RectTransform dialog;
    public RectTransform map;
    public RectTransform mainWindow;
    public Image mapScaler;

    private Vector2 lastMapPosition;

    public override void OnPlayerEntered(BuildingSlot slot)
    {
        SC.System.elysium.architecture?.SetActiveSlot(slot);
        activeSlot = slot;
        mainWindow.gameObject.SetActive(false);
        dialog.gameObject.SetActive(true);
        gameObject.SetActive(true);
    }

    public override void OnPlayerExited()
    {
        dialog.gameObject.SetActive(false);
        mainWindow.gameObject.SetActive(false);
        map.gameObject.SetActive(false);
        // The map is hidden here too, so leaving the building never leaves it open.
        gameObject.SetActive(false);
    }

    private void Update()
    {
        if (dialog.gameObject.activeSelf)
        {
            dialog.position = SC.System.mainCamera.WorldToScreenPoint(activeSlot.gameObject.transform.position + activeSlot.gameObject.transform.rotation * new Vector3(0f, 5f, 0f));
        }

        if (map.gameObject.activeSelf)
        {
            if (Input.GetMouseButtonDown(0))
            {
                // The world point is kept as a Vector2, so its z is dropped.
                lastMapPosition = SC.System.mainCamera.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y));
            }
            else if (Input.GetMouseButton(0))
            {
                lastMapPosition = SC.System.mainCamera.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y));
            }
        }
    }

    public void Map()
    {
        dialog.gameObject.SetActive(false);
        mainWindow.gameObject.SetActive(false);
        map.gameObject.SetActive(true);
    }

    public void Settings()
    {
        dialog.gameObject.SetActive(false);
        mainWindow.gameObject.SetActive(true);
        map.gameObject.SetActive(false);
    }

    public void Close()
    {
        // Re-enables the dialog while the menu object itself is hidden, so it is already active
        // when the object is next activated.
        dialog.gameObject.SetActive(true);
        mainWindow.gameObject.SetActive(false);
        map.gameObject.SetActive(false);
        gameObject.SetActive(false);
    }



}
