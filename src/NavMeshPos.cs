/*
 * A position plus a flag saying whether it was found.
 */
using UnityEngine;

public struct NavMeshPos
{
    public Vector3 Pos;
    public bool IsFound;
}
