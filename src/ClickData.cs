/*
 * Bundles a click's world hit point, look direction, clicked object and click layer.
 */
using UnityEngine;

public struct ClickData
{
    public Vector3 HitPoint;
    public Vector3 LookTargetForwardVec;
    public InterActObject IAObject;
    public InputMgr.Clicklayer ClickLayer;
}
