/*
 * Records a slot index and the object placed on it. SetObject also reparents the object here,
 * while RemoveObject only clears the reference.
 */
using UnityEngine;

public class Field : MonoBehaviour
{
    public int index { get; private set; }

    public SpaceObject spaceObject;

    public void Init(int index)
    {
        this.index = index;
    }

    public void SetObject(SpaceObject obj)
    {
        spaceObject = obj;
        obj.transform.SetParent(transform);
    }

    public void RemoveObject()
    {
        spaceObject = null;
    }
}
