/*
 * Base component giving status panels an inspector-assigned image array.
 */
using UnityEngine;
using UnityEngine.UI;

public class StatusUI : MonoBehaviour
{
    public Image[] images;
}
