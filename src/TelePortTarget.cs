using UnityEngine;

/// <summary>
/// A teleport destination for one map target. It becomes enabled when the Player walks into its
/// trigger, saved as 1 under the game name and this object's name, e.g. "game1_VillageTarget_teleport".
/// </summary>
[RequireComponent(typeof(BoxCollider))]
public class TelePortTarget : SaveAbleClass
{
	public static event System.Action<MapSphere.MapTarget, bool> SetTeleportTargetEnabled;
	public static event System.Action<MapSphere.MapTarget, Vector3, Quaternion> SetTeleportTargetPos;

	public MapSphere.MapTarget Target;

	private bool _enabled;
	private string _keyString;

	void Awake()
	{
		GetComponent<Collider>().isTrigger = true;
	}

	void Start()
	{
		if (SetTeleportTargetPos != null) {
			SetTeleportTargetPos(Target, transform.position, transform.rotation);
		}
		Announce();
	}

	void OnTriggerEnter(Collider col)
	{
		if (col.tag != "Player" || _enabled) {
			return;
		}
		_enabled = true;
		Save();
		Announce();
	}

	void Announce()
	{
		if (SetTeleportTargetEnabled != null) {
			SetTeleportTargetEnabled(Target, _enabled);
		}
	}

	public override void Save()
	{
		// Like ItemPickup, only the enabled state is ever written.
		if (!_enabled) {
			return;
		}
		UpdateKey();
		PlayerPrefs.SetInt(_keyString, 1);
	}

	public override void Load()
	{
		// A slot without the key has not reached this target yet.
		UpdateKey();
		_enabled = PlayerPrefs.HasKey(_keyString) && PlayerPrefs.GetInt(_keyString) == 1;
		Announce();
	}

	public override void Clear()
	{
		UpdateKey();
		PlayerPrefs.DeleteKey(_keyString);
		_enabled = false;
		Announce();
	}

	private void UpdateKey()
	{
		_keyString = GameMgr.Inst.gamename + "_" + name + "_teleport";
	}
}
