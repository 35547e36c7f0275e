using UnityEngine;

/// <summary>
/// Base of everything GameMgr saves per slot; keys start with GameMgr.Inst.gamename.
/// </summary>
public abstract class SaveAbleClass : MonoBehaviour
{
	public abstract void Save();
	public abstract void Load();
	public abstract void Clear();
}
