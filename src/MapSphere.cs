/*
 * Keeps a map marker in step with two static TelePortTarget events and acts only when an event's
 * MapTarget equals this object's Target. The position event stores the pose in TargetPos and
 * TargetRot. The enabled event shows or hides the child named Marker and records the state in
 * IsEnabled.
 */
using UnityEngine;


public class MapSphere : MonoBehaviour {

    public enum MapTarget {
        MeowVillage=1,
        CatfaceTown=2,
        LionShores=3,
        SquakPoint=4,
        GuineaPeak=5,
        NoTarget=6
    }
    public MapTarget Target;
    public Vector3 TargetPos { get; private set; }
    public Quaternion TargetRot { get; private set; }

    [HideInInspector]public bool IsEnabled;

    GameObject _marker;

    void Awake() {
        TelePortTarget.SetTeleportTargetEnabled+= OnSetTeleportTargetEnabled;
        TelePortTarget.SetTeleportTargetPos += OnSetTeleportTargetPos;

        _marker=transform.Find("Marker").gameObject;
        // Queue 4000 is Unity's Overlay queue, so the marker draws after opaque and transparent
        // geometry.
        _marker.GetComponent<Renderer>().material.renderQueue=4000;

        if(_marker==null) {
            Debug.LogError("marker not found");
        }
    }

    void OnDestroy() {
        TelePortTarget.SetTeleportTargetEnabled-=OnSetTeleportTargetEnabled;
        TelePortTarget.SetTeleportTargetPos-=OnSetTeleportTargetPos;
    }

    void OnSetTeleportTargetPos(MapTarget mt, Vector3 pos, Quaternion rot) {
        if(mt==Target) {
            TargetPos=pos;
            TargetRot=rot;
        }
    }

    void OnSetTeleportTargetEnabled(MapTarget mt,bool enable) {
        if(mt==Target) {
            SetEnabled(enable);
        }
    }

    void SetEnabled(bool val) {
        _marker.SetActive(val);
        IsEnabled=val;

    }

    public MapTarget GetHitTarget() {
        return Target;
    }
}
