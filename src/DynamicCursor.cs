/*
 * Swaps the hardware cursor to texture `mode`; texture 0 uses a top-left hotspot and every other
 * texture a (16,16) hotspot. Awake starts on texture 0.
 */
using UnityEngine;

public class DynamicCursor : MonoBehaviour
{
    private int mode;

    public Texture2D[] coursors;

    private void Awake()
    {
        UpdateMode(0);
    }

    public void UpdateMode(int mode)
    {
        this.mode = mode;
        if(mode == 0)
        {
            Cursor.SetCursor(coursors[mode], new Vector2(0, 0), CursorMode.Auto);
        }
        else
        {
            Cursor.SetCursor(coursors[mode], new Vector2(16, 16), CursorMode.Auto);
        }
    }
}
