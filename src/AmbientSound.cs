/*
 * Sets the sea and wind loop volumes from the player's height. A coroutine reads the player's y
 * every UpdateInterval, maps it to a cubed 0..1 blend, and scales both volumes by a shared fade
 * factor that Pause drives to zero and Resume drives back to one.
 */
using UnityEngine;
using System.Collections;

public class AmbientSound : MonoBehaviour
{
	public static AmbientSound Inst {get; private set;}
	
	private AudioSource[] _aSource;
	private Transform _playerTrans;
	private float _heightRange;
	private float _playerCoordOffset;
	private float _seaVolumeRange;
	private float _windVolumeRange;
	private float _volumeFactor = 1f;
	
	[Range(0f,1f)]
	public float MaxSeaVolume = 1f;
	[Range(0f,1f)]
	public float MaxWindVolume = 1f;
	[Range(0f,1f)]
	public float MinSeaVolume;
	[Range(0f,1f)]
	public float MinWindVolume;
    public float MinHeight = -2.5f;
    public float MaxHeight = 80f;
	public float UpdateInterval = .2f;
	
	void Start()
	{
		Inst = this;
		
		// Expects at least two AudioSources: index 0 is the sea loop and index 1 the wind loop.
		_aSource = GetComponents<AudioSource>();
		
		_playerTrans = KyaraController.Inst.transform;
		
		_heightRange = Mathf.Abs(MinHeight) + Mathf.Abs(MaxHeight);
		
		// With the defaults the range is 82.5 and the offset 2.5, so y -2.5 gives vol 1 (full sea)
		// and y 80 gives vol 0 (full wind).
		_playerCoordOffset = (MinHeight < 0) ? Mathf.Abs(MinHeight) : 0;
		
		_seaVolumeRange = MaxSeaVolume - MinSeaVolume;
		_windVolumeRange = MaxWindVolume - MinWindVolume;
		
		StartCoroutine(DoWork());
	}
	
	IEnumerator DoPause()
	{
		yield return StartCoroutine(Fade(false));
		// Runs only after the fade-out finishes, halting DoWork so the volumes stay at zero.
		StopAllCoroutines();
	}
	
	public void Pause()
	{
		StartCoroutine(DoPause());
	}
	
	public void Resume()
	{
		// Ends a fade-out still running from Pause, and the DoWork it would stop.
		StopAllCoroutines();
		StartCoroutine(DoWork());
		StartCoroutine(Fade(true));
	}
	
	IEnumerator Fade(bool fadeIn)
	{
		float targetFactor = fadeIn? 1f : 0f;
		float delta = fadeIn? .5f : -.5f;
		
		while(Mathf.Abs(_volumeFactor - targetFactor) > .01f)
		{
			// Moves 0.5 per second, so a full fade takes about two seconds.
			_volumeFactor = Mathf.Clamp01(_volumeFactor + delta * Time.deltaTime);
		
			yield return null;
		}
	}
	
	IEnumerator DoWork()
	{
		while(true)
		{
			float vol = (_heightRange - _playerTrans.position.y - _playerCoordOffset) / (_heightRange);
			// At mid-height vol is 0.5 before cubing and 0.125 after, so the sea fades quickly
			// once the player climbs.
			vol = Mathf.Pow(vol, 3);
			_aSource[0].volume = (MinSeaVolume + _seaVolumeRange * vol) * _volumeFactor;
			_aSource[1].volume = (MinWindVolume + _windVolumeRange * (1f-vol)) * _volumeFactor;
			
			yield return new WaitForSeconds(UpdateInterval);
		}
	}
}
