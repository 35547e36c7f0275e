/*
 * Keeps the current save slot's state in PlayerPrefs, keyed by slot name: the list of slot names,
 * the most recent slot, a handstand flag, a save time and a block of event bits. Awake loads the
 * name list and gathers the scene's SaveAbleClass objects. CreateNewGame, DeleteGame and
 * LoadGameName then clear or reload those objects as slots change. Event bits are written through
 * on every change, while Save stores the flag, time and recent slot and flushes PlayerPrefs to
 * disk.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System;
/// <summary>
/// global mgr of game state
/// </summary>
public class GameMgr : MonoBehaviour {
	
	private const string GameListKey = "g_list";
	private const string RecentGameKey = "g_recent";
	
	/// <summary>
	/// Each int holds 31 event bits, so one array gives indices 0 to 30, and raising this adds an
	/// _events key per slot for each extra array.
	/// </summary>
	private const int NumBitArrays = 1;
	public static event Action restartEvent;
	
	/// <summary>
	/// Using 31 rather than 32 bits per int keeps off the sign bit, which the greater-than-zero
	/// test in IsEnabled could not report.
	/// </summary>
	public static int EventMaxIndex { get { return NumBitArrays * 31 - 1; } }
	public string RecentGameName { get; private set; }

	public bool EnableLoad;
	int[] _gameEvents;
	int _handStand;
	static GameMgr _instance;

	 private List<Resolution> _resolutionList;
	List<string> _saveGameNameList;
	string _currentgamename;
	List<SaveAbleClass> _saveList;
	
	void Awake(){
		_gameEvents = new int[NumBitArrays];

		_saveGameNameList = PlayerPrefs.HasKey(GameListKey) ? deSerializeNames(PlayerPrefs.GetString(GameListKey)) :
			new List<string>();
		RecentGameName = PlayerPrefs.HasKey(RecentGameKey) ? PlayerPrefs.GetString(RecentGameKey) : string.Empty;
		
		if (_instance == null) {
			_instance = this;
		}
		else {
			Debug.LogWarning(("there can only be one instance of " + GetType()));
		}
		
		_saveList = new List<SaveAbleClass>();
		
		// Only SaveAbleClass objects found when Awake runs are tracked, so ones created later are
		// never cleared or loaded by this manager.
		SaveAbleClass[] objs = FindObjectsOfType(typeof(SaveAbleClass)) as SaveAbleClass[];
		
		foreach (SaveAbleClass s in objs) {
			_saveList.Add(s);
		}
	}
	
	public string[] saveGameNamesArray { get { return _saveGameNameList.ToArray(); } }
	
	public string[] resArray { get {
			Resolution[] resolutionList = Screen.resolutions;
			string[] resNames = new string[resolutionList.Length];
			int i = 0;
			foreach (Resolution res in resolutionList) {
				resNames[i] = res.NiceString();
				i++;
			}
			return resNames;
		}
	}

	public  string resolution { get { return Screen.width + "x" + Screen.height; } }

	/// <summary>
	/// Gives the position of the first entry in Screen.resolutions whose width and height match the
	/// current resolution, ignoring refresh rate, or -1 when none match.
	/// </summary>
	public int resolutionIndex {
		get {
			Resolution currentRes = Screen.currentResolution;
			int index = 0;
			foreach (Resolution res in Screen.resolutions) {
				if (currentRes.width == res.width && currentRes.height == res.height) {
					return index;
				}
				index++;
			}
			return -1;
		}
	}

	#region Save

	public void CreateNewGame() {
		int num = 1;

		// Picks the lowest free slot number: with Save slot 1 and Save slot 3 taken, num stops at
		// 2.
		while (_saveGameNameList.Contains("Save slot " + num)) {
			num++;
		}

		string name = "Save slot " + num;

		Debug.Log("creating game " + name);
		_currentgamename = name;
		_saveGameNameList.Add(_currentgamename);
		SaveGameList();

		foreach (SaveAbleClass obj in _saveList) {
			obj.Clear();
		}
		
		// Events are reset in memory only, and the new slot's _events keys are first written by
		// EnableBit or DisableBit.
		_gameEvents = new int[NumBitArrays];
		
		KyaraController.Inst.SetPosition(Vector3.zero);
		KyaraController.Inst.OnHands(false);
		
		// clear the game
		if (restartEvent != null) {
			restartEvent();
		}
	}
	
	public void DeleteGame(string gname) {
		string oldname = _currentgamename; // save the current game
		if (!_saveGameNameList.Contains(gname)) {
			return;
		}

		// The current name is switched to the deleted slot so that Clear, which builds its keys
		// from _currentgamename, removes that slot's entries.
		_currentgamename = gname;
		_saveGameNameList.Remove(gname);
		SaveGameList();
		// clear the game's stuff
		foreach (SaveAbleClass obj in _saveList) {
			obj.Clear();
		}

		Clear();

		if (string.IsNullOrEmpty(oldname)) {
			return;
		}

		// load the old one
		_currentgamename = oldname;
		
		// Restores the previously active slot so the objects show its data again after being
		// cleared.
		foreach (SaveAbleClass obj in _saveList) {
			obj.Load();
		}
	}
	
	public void SetSaveTime() {
		SetSaveTime(_currentgamename);
	}
	
	public string GetSaveTime() {
		return GetSaveTime(_currentgamename);
	}
	
	public void SetSaveTime(string gname) {
		DateTime currentTime = DateTime.Now;
		string daystring;
		
		// Only minutes are padded to two digits, so nine past seven reads 7:09 while month, day
		// and hour stay unpadded.
		if (currentTime.Minute < 10) {
			daystring = "0" + currentTime.Minute;
			
		} else {
			daystring = currentTime.Minute.ToString();
		}
		
		string time = currentTime.Year + "-" + currentTime.Month + "-" + currentTime.Day + " " + currentTime.Hour + ":" + daystring;
		PlayerPrefs.SetString(gname + "savetime", time);
	}
	
	public string GetSaveTime(string gname) {
		if (PlayerPrefs.HasKey(gname + "savetime")) {
			return PlayerPrefs.GetString(gname + "savetime");
		}
		return string.Empty;
	}
	
	/// <summary>
	/// Joins names with '%' and drops the trailing separator, so Save slot 1 and Save slot 2 become
	/// Save slot 1%Save slot 2, and null or empty gives an empty string.
	/// </summary>
	string serializeNames(List<string> varList) {
		string res = string.Empty;
		
		if (varList != null && varList.Count > 0) {
			foreach (string s in varList) {
				res += s + "%";
			}
			res = res.Remove(res.Length - 1);
		}
		return res;
	}
	
	List<string> deSerializeNames(string s) {
		List<string> reslist = new List<string>();
		
		// An empty stored string yields an empty list rather than one blank name, matching what
		// serializeNames writes for no slots.
		if (s.Length > 0) {
			string[] list = s.Split('%');
			foreach (string item in list) {
				reslist.Add(item);
			}
		}
		return reslist;
	}

	void SaveGameMgrVars() {
		for (int i = 0; i < NumBitArrays; i++) {
			PlayerPrefs.SetInt(gamename + "_events" + i, _gameEvents[i]);
		}
	}

	void LoadGameMgrVars() {
		for (int i = 0; i < NumBitArrays; i++) {
			_gameEvents[i] = PlayerPrefs.GetInt(gamename + "_events" + i);
		}
	}

	void ClearGameMgrVars() {
		for (int i = 0; i < NumBitArrays; i++) {
			PlayerPrefs.DeleteKey(gamename + "_events" + i);
		}
	}

	void SaveGameList() {
		PlayerPrefs.SetString(GameListKey, serializeNames(_saveGameNameList));
	}

	public void Save() {
		// Event bits are not written here because EnableBit and DisableBit already store them on
		// each change.
		if (KyaraController.Inst.IsOnHands()) {
			PlayerPrefs.SetInt(_currentgamename + "_handstand", 1);
		}
		else {
			PlayerPrefs.DeleteKey(_currentgamename + "_handstand");
		}

		SetSaveTime();
		PlayerPrefs.SetString(RecentGameKey, _currentgamename);
		
		PlayerPrefs.Save();
	}
	
	public void LoadGameName(string loadname) {
		if (loadname == string.Empty) {
			return;
		}
		// Reloading the same slot is skipped, but the character is still moved back to the origin
		// below.
		if (_currentgamename != loadname) {
			PlayerPrefs.Save(); // save the old game

			// load the new game
			_currentgamename = loadname;
			LoadGameMgrVars();

			// Without a stored key the character stands on her feet.
			_handStand = PlayerPrefs.GetInt(_currentgamename + "_handstand");
			KyaraController.Inst.OnHands(_handStand == 1);

			foreach (SaveAbleClass obj in _saveList) {
				obj.Load();
			}
		}

		KyaraController.Inst.SetPosition(Vector3.zero);
	}

	public void Clear() {
		ClearGameMgrVars();
		PlayerPrefs.DeleteKey(_currentgamename + "_handstand");
		PlayerPrefs.DeleteKey(_currentgamename + "savetime");
		_gameEvents = new int[NumBitArrays];
		_handStand = 0;
	}
	#endregion
	
	public static GameMgr Inst {
		get {
			return _instance;
		}
	}

	public string gamename { get { return _currentgamename; } }

	#region event state storage stuff
	
	public void EnableBit(int index) {
		if (InvalidIndex(index)) {
			return;
		}
		// Splits a flat index into a bit and an array element: index 5 gives bit 5 of element 0.
		EnableBit(index % 31, index / 31);
		SaveGameMgrVars();
	}

	public void DisableBit(int index) {
		if (InvalidIndex(index)) {
			return;
		}
		DisableBit(index % 31, index / 31);
		SaveGameMgrVars();
	}

	public bool IsEnabled(int index) {
		if (InvalidIndex(index)) {
			return false;
		}
		return IsEnabled(index % 31, index / 31);
	}

	void EnableBit(int index, int eventIndex) {
		_gameEvents[eventIndex] |= (1 << index);
	}
	
	void DisableBit(int index, int eventIndex) {
		_gameEvents[eventIndex] &= ~(1 << index);
	}
	
	bool IsEnabled(int index, int eventIndex) {
		return ((_gameEvents[eventIndex] & (1 << index)) > 0);
	}
	
	bool InvalidIndex(int num) {
		if (num < 0 || num > EventMaxIndex) {
			return true;
		}
		return false;
	}

	#endregion
}
