/*
 * TabletteObjetsTangibles stops the square path from resetting the object's heading.
 */
using UnityEngine;

public enum InteractionType
{
    OrdiObjetsTangiblesOuClavier,
    UniquementTactile,
    UniquementSouris,
    TabletteObjetsTangibles
}
