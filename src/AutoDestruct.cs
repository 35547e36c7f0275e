using UnityEngine;

public class AutoDestructRender : HideShow
{
	void Start () 
	{
		Hide(true);
	}
}

/// <summary>
/// Place this script on an emitter/objects such as CFX explosions, 
/// for it to self-destruct once the effect is sufficiently played out.
/// </summary>
public class AutoDestruct : MonoBehaviour
{
	void Start()
    {
		// Invoke finds the method by name; renaming waitDestroy silently stops the destroy.
		Invoke("waitDestroy", 0.1f);
	}
	
	private void waitDestroy() 
	{ 
		Debug.Log ("AUTODESTRUCT destroy " + transform.name);
		Destroy (gameObject);
	}
}
