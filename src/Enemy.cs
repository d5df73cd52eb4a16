/*
 * A SpaceObject with an xp value that anyone can read and only subclasses can set.
 */
using UnityEngine;

public class Enemy : SpaceObject {
    public int xp { get; protected set; }
}
