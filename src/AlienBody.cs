/*
 * Marks one alien body part. After the alien dies, the part's first collision is reported once to
 * Alien.Bone, unless RemovePart already ran.
 */
using UnityEngine;

public class AlienBody : SpaceBody
{
    public SpriteRenderer bone;
    public bool isRemovable;
    bool isRemoved;
    int counter;
    private void OnCollisionEnter2D(Collision2D collision)
    {
        if (counter < 1 && orginal.isDead && !isRemoved)
        {
            (orginal as Alien).Bone(this);
            counter++;
        }
    }
    public void RemovePart()
    {
        isRemoved = true;
    }
}
