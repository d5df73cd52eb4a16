/*
 * Drives a building's red and green status lights. The lit sprite takes its serialized colour and
 * the other turns grey, and the lights start on red.
 */
using UnityEngine;

public class Diods : MonoBehaviour
{
    [SerializeField]
    private Color redColor;
    [SerializeField]
    private Color greenColor;

    [SerializeField]
    private SpriteRenderer red;
    [SerializeField]
    private SpriteRenderer green;

    private void Start()
    {
        RedLightSolid();
    }

    public void RedLightSolid()
    {
        red.color = redColor;
        green.color = Color.gray;
    }

    public void GreenLightSolid()
    {
        green.color = greenColor;
        red.color = Color.gray;
    }

    public void TurnOffLights()
    {
        red.color = Color.gray;
        green.color = Color.gray;
    }
}
