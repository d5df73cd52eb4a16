/*
 * Empty MonoBehaviour base that AstronautInputPC derives from.
 */
using UnityEngine;

public class InputPC : MonoBehaviour
{

}
