using System;
using UnityEngine;

// класс содержащий данные об объекте
/// <summary>
/// Describes one summonable object for menus and spawning; cost is what calling it in charges.
/// </summary>
[Serializable]
public class MachinePrefab {
    public GeneralNameSpace.SpaceType type; // тип объекта
    public GameObject prefab; // префаб объекта
    public Sprite image; // большая картинка объекта
    public Sprite thumbnailColor; // иконка объекта
    public Sprite thumbnailWhite; // черно-белая иконка объекта
    public float cost; // стоимость вызова
}
