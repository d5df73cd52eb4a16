/*
 * Toggles the in-game menu on each Escape press.
 */
using UnityEngine;

public class GlobalInput : MonoBehaviour
{
    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            SC.System.uiController.gameMenu.TurnMenu();
        }
    }
}
