using UnityEngine;

/// <summary>
/// Keeps this object turned so it faces the same way as the camera, parallel to the view plane, not
/// toward the camera position.
/// </summary>
public class FaceCamera : MonoBehaviour
{
    Transform _camtransform;
    bool _isvisible;
    Transform _t;

	// Use this for initialization
	void Start ()
	{
	    _t = transform;
	    _camtransform = Camera.main.transform;
        _isvisible = true;
	}
	
	// Update is called once per frame
	void Update () {
	    if (_isvisible)
	    {
	        _t.rotation = Quaternion.LookRotation(-_camtransform.forward);
	    }
	
	}
}
