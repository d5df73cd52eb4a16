using UnityEngine;

/// <summary>
/// Ring of equal fields placed around the planet centre, one per angular sector; index i covers the
/// sector starting at i * 360 / count degrees.
/// </summary>
public class Fields {
    Field[] fields;
    int fieldsAmount;
    public Fields(Transform fieldTransform, int fieldsNumber) {
        this.fieldsAmount = fieldsNumber;
        fields = new Field[fieldsNumber];
        for (int i = 0; i < fieldsNumber; i++) {
            GameObject field = new GameObject("Field " + i);
            field.transform.SetParent(fieldTransform);
            Field fieldScript = field.AddComponent<Field>();
            // Each field sits at radius 44, rotated to the middle of its sector (plus 90 so angle
            // 0 points up). With 8 fields, field 0 is at 22.5 + 90 degrees.
            Vector3 pos = Quaternion.Euler(0, 0, i * 360f / fieldsNumber + 90f + 180f / fieldsNumber) * new Vector3(SC.ELYSIUM_RADIUS, 0, 0) ;
            fieldScript.transform.position = pos + SC.System.elysiumT.transform.position;
            fieldScript.transform.rotation = Quaternion.Euler(0, 0, i * 360f / fieldsNumber + 180f / fieldsNumber);
            fields[i] = fieldScript;
            fieldScript.Init(i);
        }
    }
    public Field GetField(int i) {
        // Index wraps, so any non-negative i maps onto a field; a negative i still throws.
        return fields[i % fieldsAmount];
    }
    public Field GetField(float angle) {
        // The field whose sector holds the angle. Example: 7 fields give a width of 51.43, so
        // angle 100 is in sector 1.
        int i = (int)(angle / (360f / fieldsAmount));
        try
        {
            return fields[i % fieldsAmount];
        }
        catch (System.IndexOutOfRangeException)
        {
            // An angle a sector or more below zero gives a negative index that the modulo keeps
            // negative; it is logged and field 0 is used instead.
            Debug.Log(i);
        }
       
        return fields[0];
    }
    public Field GetRandomField() {
        return fields[Random.Range(0, fields.Length)];
    }
    /// <summary>
    /// Starts at a random field and walks forward with wraparound, so each field is checked once;
    /// returns null when every field is occupied.
    /// </summary>
    public Field GetRandomEmptyField() {
        int k = Random.Range(0, fieldsAmount);
        for (int i = 0; i < fieldsAmount; i++) {
            if (fields[k % fieldsAmount].spaceObject == null) {
                return fields[k % fieldsAmount];
            }
            k++;
        }
        return null;
    }
}
