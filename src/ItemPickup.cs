/*
 * Shrinks a scene item away when it is picked up and keeps that state in PlayerPrefs. Start
 * records the original local scales, either of the one override transform or of every child
 * renderer, and Load and Clear rely on those records to restore the item, so they need Start to
 * have run first. Pickup tweens the scales to zero, disables the collider and saves. The key joins
 * the game name with the object's name, so items sharing an object name share one saved flag.
 */
using UnityEngine;

public class ItemPickup : SaveAbleClass
{
	public float AnimationDuration = 1f;
	public GoEaseType EaseType;
	public Transform OverrideTransformToScale;

	private int _hasBeenPickedUp;
	private string _keyString;
	private bool _registered;
	private Renderer[] _rends;
	private Collider _col;
	private bool _override;
	/// <summary>
	/// Original local scales: one entry when the override transform is set, otherwise one per
	/// renderer, in the same order as _rends.
	/// </summary>
	private Vector3[] _scales;

	private void Start()
	{
		if (OverrideTransformToScale != null) {
			_override = true;
			_scales = new Vector3[1];
			_scales[0] = OverrideTransformToScale.localScale;
		}
		else {
			_rends = GetComponentsInChildren<Renderer>();
			_scales = new Vector3[_rends.Length];
			for (int i = 0; i < _rends.Length; i++) {
				_scales[i] = _rends[i].transform.localScale;
			}
		}

		_col = GetComponent<Collider>();
	}

	public void Pickup()
	{
		_hasBeenPickedUp = 1;
		
		if (_override) {
			Go.to(OverrideTransformToScale, AnimationDuration, new GoTweenConfig().setEaseType(EaseType).scale(0f));
		}
		else {
			foreach (Renderer r in _rends) {
				Go.to(r.transform, AnimationDuration, new GoTweenConfig().setEaseType(EaseType).scale(0f));
			}
		}

		if (_col != null) {
			_col.enabled = false;
		}

		Save();
	}

	public override void Save()
	{
		// Only a picked-up state is ever written; an untouched item leaves no key, which Load
		// reads as not picked.
		if (_hasBeenPickedUp != 1) {
			return;
		}

		UpdateKey();
		PlayerPrefs.SetInt(_keyString, _hasBeenPickedUp);
	}

	public override void Load()
	{
		UpdateKey();
		// GetInt gives 0 for a missing key, so an item never saved loads as not picked up and is
		// shown at its recorded scale with its collider on.
		_hasBeenPickedUp = PlayerPrefs.GetInt(_keyString);
		
		if (_override) {
			OverrideTransformToScale.localScale = (_hasBeenPickedUp == 1) ? Vector3.zero : _scales[0];
		}
		else {
			for (int i = 0; i < _rends.Length; i++) {
				_rends[i].transform.localScale = (_hasBeenPickedUp == 1) ? Vector3.zero : _scales[i];
			}
		}

		if (_col != null) {
			_col.enabled = !(_hasBeenPickedUp == 1);
		}
	}

	public override void Clear()
	{
		UpdateKey();
		_hasBeenPickedUp = 0;
		
		if (_override) {
			OverrideTransformToScale.localScale = _scales[0];
		}
		else {
			for (int i = 0; i < _rends.Length; i++) {
				_rends[i].transform.localScale = _scales[i];
			}
		}

		if (_col != null) {
			_col.enabled = true;
		}

		// Deleting the key returns the item to the never-saved state that Load reads as not picked
		// up.
		PlayerPrefs.DeleteKey(_keyString);
	}

	private void UpdateKey()
	{
		_keyString = GameMgr.Inst.gamename + "_" + name + "_pickup";
	}
}
