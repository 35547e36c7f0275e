using UnityEngine;

/// <summary>
/// The scrapbook's tasks: bit n of each int stands for task n (0 to 30), saved under the game's name
/// at every change.
/// </summary>
public class TaskMgr : SaveAbleClass
{
	public static TaskMgr inst { get; private set; }

	public UILabel TaskLabel;

	private int _enabled;
	private int _completed;

	void Awake()
	{
		if (inst == null) {
			inst = this;
		}
		else {
			Debug.LogWarning("there can only be one instance of " + GetType());
		}
	}

	public void EnableTask(int task)
	{
		if (InvalidIndex(task)) { return; }
		_enabled |= (1 << task);
		Save();
	}

	public void CompleteTask(int task)
	{
		if (InvalidIndex(task)) { return; }
		_completed |= (1 << task);
		Save();
	}

	public bool IsEnabled(int task)
	{
		return !InvalidIndex(task) && (_enabled & (1 << task)) > 0;
	}

	public bool IsCompleted(int task)
	{
		return !InvalidIndex(task) && (_completed & (1 << task)) > 0;
	}

	bool InvalidIndex(int num)
	{
		return (num < 0 || num > 30);
	}

	/// <summary>
	/// Writes one line per open task (enabled, not completed) into the scrapbook label.
	/// </summary>
	public void Refresh()
	{
		string s = string.Empty;
		for (int i = 0; i < 31; i++) {
			if (IsEnabled(i) && !IsCompleted(i)) {
				s += (s.Length > 0 ? "\n" : string.Empty)
					+ (SmartLocalization.LanguageManager.Instance.GetTextValue("TASK_DESC_" + i) ?? "INVALID KEY (" + i + ")");
			}
		}
		TaskLabel.text = s;
	}

	#region save_load

	string EnabledKey { get { return GameMgr.Inst.gamename + "_tasks"; } }
	string CompletedKey { get { return GameMgr.Inst.gamename + "_tasksdone"; } }

	public override void Save()
	{
		PlayerPrefs.SetInt(EnabledKey, _enabled);
		PlayerPrefs.SetInt(CompletedKey, _completed);
	}

	public override void Load()
	{
		_enabled = PlayerPrefs.GetInt(EnabledKey);
		_completed = PlayerPrefs.GetInt(CompletedKey);
	}

	public override void Clear()
	{
		PlayerPrefs.DeleteKey(EnabledKey);
		PlayerPrefs.DeleteKey(CompletedKey);
		_enabled = 0;
		_completed = 0;
	}

	#endregion
}
