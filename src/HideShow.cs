/*
 * Base behaviour that turns on or off every Renderer and Collider under this object, inactive
 * children included.
 */
using UnityEngine;

public class HideShow : MonoBehaviour
{
	
	protected void Show ()
	{
		Renderer[] rs = GetComponentsInChildren<Renderer>(true);
		Collider[] cs = GetComponentsInChildren<Collider>(true);
		
		foreach (Renderer r in rs)  
		r.enabled = true;
		foreach (Collider c in cs)  
		c.enabled = true;
	}
	
	/// <summary>
	/// With terminaldestruct true the components are destroyed, so a later Show has nothing left to
	/// re-enable.
	/// </summary>
	protected void Hide (bool terminaldestruct = false)
	{
		Renderer[] rs = GetComponentsInChildren<Renderer>(true);
		Collider[] cs = GetComponentsInChildren<Collider>(true);
		
		foreach (Renderer r in rs)
		{
			if (terminaldestruct)
				Destroy(r);
			else
				r.enabled = false;
		}
		foreach (Collider c in cs)
		{
			if (terminaldestruct)
				Destroy(c);
			else
				c.enabled = false;
		}
	}

}
