using UnityEngine;
using System.Collections;

/// <summary>
/// Optionally takes care of camera culling masking for when KarateMan enters the building.
/// </summary>
[RequireComponent(typeof (BoxCollider))]
public class BuildingAnimation : MonoBehaviour 
{			
	private string _objName;
	private Animator _anim;
	
    // used for optional interior lighting for KarateMan. if there are any problems with problems, set these to false
	public bool UseCollider, InteriorLightingForPlayer;
	private Collider _col;
	
	private Light _sun, _interior;
	private int _sunDefaultCullMask;
    private int _sunNewCullMask;
    private int _interiorDefaultCullMask;
    private int _interiorNewCullMask;

	void Awake()
	{
		_objName = gameObject.name;
		// Drops the last seven characters of this object's name to get the base name; shorter
		// names throw.
		_objName = _objName.Remove(_objName.Length-7, 7);
		
		// An object named as the base must exist with an Animator holding base+disappear and
		// base+appear states.
		_anim = GameObject.Find(_objName).GetComponent<Animator>();
		if (UseCollider)
		{
			var go = GameObject.Find(_objName+"camera");
			if(go != null)
				_col = go.GetComponent<Collider>();
		}
		
		if (InteriorLightingForPlayer)
		{
			// Needs a Lights object with TheSun and Interiorlight children.
			int layer = LayerMask.NameToLayer("Player");
			GameObject g = GameObject.Find("Lights");

			_sun = g.transform.Find("TheSun").GetComponent<Light>();
        	_sunDefaultCullMask = _sun.cullingMask;
	        _sunNewCullMask = _sunDefaultCullMask & ~(1 << layer);  // unset "Player" for the sun, so sun wont display player when inside the house
			
			_interior = g.transform.Find("Interiorlight").GetComponent<Light>();
			_interiorDefaultCullMask = _interior.cullingMask;
			_interiorNewCullMask = _interiorDefaultCullMask | 1 << layer;  // set "Player" for the house light, so the house-interior light will also light the player
		}
	}

	void OnTriggerEnter (Collider col)
	{
		if (col.tag != "Player")
		{
			return;
		}
        
		_anim.Play(_objName+"disappear");
		
		if (UseCollider && _col != null)
		{
			// Cancels a pending re-enable, so leaving and re-entering within 0.5 seconds keeps the
			// collider off.
			StopCoroutine("DelayedColliderEnable");
			_col.enabled = false;
		}
		
		if (InteriorLightingForPlayer)
		{
			ChangeLightCullingMasks(true);
	    }
	} 
   
	void OnTriggerExit (Collider col) 
	{
		if (col.tag != "Player")
			return;
		
		_anim.Play(_objName+"appear");  
		
		if (UseCollider && _col != null)
		{
			// Started by name so that StopCoroutine on entry can cancel it.
			StartCoroutine("DelayedColliderEnable");
		}
		
		if (InteriorLightingForPlayer)
		{
			ChangeLightCullingMasks(false);
		}
	}
	
	IEnumerator DelayedColliderEnable()
	{
		yield return new WaitForSeconds(0.5f);
		_col.enabled = true;
	}
	
	void ChangeLightCullingMasks(bool enable)
	{
		_sun.cullingMask = enable? _sunNewCullMask : _sunDefaultCullMask;
		_interior.cullingMask = enable? _interiorNewCullMask : _interiorDefaultCullMask;
	}
}
