/*
 * Parallax for objects placed in the scene. The constructor collects the DynamicObject on each
 * child of the given transform. ObjectsUpdate shifts each one by its factor times the camera's
 * movement since the last call, with no respawning.
 */
using UnityEngine;

public class DynamicObjects
{
    Transform objectT;
    DynamicObject[] objects;
    Vector3 previousPosition;

    public DynamicObjects(Transform objectT)
    {
        this.objectT = objectT;

        previousPosition = SC.System.mainCameraT.transform.position;

        objects = new DynamicObject[objectT.childCount];
        for (int i = 0; i < objectT.childCount; i++)
        {
            objects[i] = objectT.GetChild(i).GetComponent<DynamicObject>();
        }
    }

    public void ObjectsUpdate()
    {
        for (int i = 0; i < objects.Length; i++)
        {
            // Equals factor × (camera − previous); through Lerp with t = deltaTime, factor 2 and a
            // 1-unit camera move at deltaTime 0.02 give a 0.04 shift.
            Vector3 offset = -objects[i].factor * (previousPosition - SC.System.mainCameraT.transform.position);
            objects[i].transform.position = Vector3.Lerp(objects[i].transform.position, objects[i].transform.position + offset, Time.deltaTime);
        }
        previousPosition = SC.System.mainCameraT.transform.position;
    }
}
