/*
 * Axis combinations along which a random movement may be applied.
 */
using System;
using UnityEngine;
using Object = System.Object;
using Random = System.Random;

public enum RandomMoveCoordinates {
    None, XY, XZ, YZ, XYZ
}
