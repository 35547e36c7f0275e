/*
 * Keeps a time-of-day index (0 morning, 1 midday, 2 evening) and applies matching sun colour, sun
 * rotation, skybox and fog. Midday uses the sun's colour and rotation as found in the scene at
 * Start. A notification that reaches full opacity with a configured number changes the time; each
 * change is broadcast and saved to PlayerPrefs under a key built from the game name. Load and
 * Clear set the index but defer lighting until the menu-exit fade is fully black.
 */
using UnityEngine;

public class DncMgr : SaveAbleClass
{
    public static DncMgr Inst { get; private set; }

    /// <summary>
    /// Notification numbers that switch to midday and evening when they become fully opaque.
    /// </summary>
    public int MidDayNotification;
    public int EveningNotification;
    public float MorningRotationX = 0;
    public float MorningRotationY;
    public float MorningRotationZ;
    public Color MorningColor;
    public float EveningRotationX = 0;
    public float EveningRotationY;
    public float EveningRotationZ = 0;
    public Color EveningColor;
    public Material SkyboxMorningMidDay;
    public Material SkyboxEvening;
    public Color MorningMidDayFogColor;
    public Color EveningFogColor;

    /// <summary>
    /// Values other than 0, 1 and 2 leave the lighting unchanged, since UpdateLight has no default
    /// case.
    /// </summary>
    private int _time = 0;
    private Light _sun;
    private Quaternion _midDayRot;
    private Quaternion _morningRot;
    private Quaternion _eveningRot;
    private Color _midDayColor;
    private string _keyString;
    public static event System.Action<int> TimeChangeEvent;

	// Use this for initialization
	void Start ()
	{
		if (Inst == null)
		{
			Debug.Log("instance created  " + GetType());
			Inst = this;
		}
		else
		{
		    Debug.LogWarning("there can only be one instance of " + GetType() + " in the scene ");
		}

        _sun = GameObject.Find("TheSun").GetComponent<Light>();
        // Read before any change, so case 1 can restore the scene's own sun setup.
        _midDayColor = _sun.color;
        _midDayRot = _sun.transform.rotation;
        _morningRot = Quaternion.Euler(MorningRotationX, MorningRotationY, MorningRotationZ);
        _eveningRot = Quaternion.Euler(EveningRotationX, EveningRotationY, EveningRotationZ);

        UINotifications.NotificationFullyOpaqueEvent += NotificationOpaqueHandler;

        ChangeTimeOfDay(_time);
    }

    void OnDestroy()
    {
        UINotifications.NotificationFullyOpaqueEvent -= NotificationOpaqueHandler;
        MainCameraAnimationController.MenuExitFadeOutFullyBlackEvent -= TimedTimeChange;
    }

    //Morning
    //midday
    //evening

    public void ChangeTimeOfDay(int time)
    {
        // Lighting is applied first, then listeners are told, then the index is saved.
        _time = time;
        UpdateLight();

        if (TimeChangeEvent != null)
        {
            TimeChangeEvent(_time);
        }
        Save();
    }

    void UpdateLight()
    {
        switch (_time)
        {
            case 0:
                _sun.color = MorningColor;
                _sun.transform.rotation = _morningRot;
                RenderSettings.skybox = SkyboxMorningMidDay;
                RenderSettings.fogColor = MorningMidDayFogColor;
                break;
            case 1:
                _sun.color = _midDayColor;
                _sun.transform.rotation = _midDayRot;
                RenderSettings.skybox = SkyboxMorningMidDay;
                RenderSettings.fogColor = MorningMidDayFogColor;
                break;
            case 2:
                _sun.color = EveningColor;
                _sun.transform.rotation = _eveningRot;
                RenderSettings.skybox = SkyboxEvening;
                RenderSettings.fogColor = EveningFogColor;
                break;
        }
    }

    void NotificationOpaqueHandler(int num)
    {
        // Two separate checks: if both numbers are equal, the time ends at evening.
        if (num == MidDayNotification)
        {
            ChangeTimeOfDay(1);
        }
        if (num == EveningNotification)
        {
            ChangeTimeOfDay(2);
        }
    }

    public override void Save()
    {
        // One key per game name, so each saved game keeps its own time of day.
        _keyString = GameMgr.Inst.gamename + "_DNC";
        PlayerPrefs.SetInt(_keyString, _time);
    }

    public override void Load()
    {
        _keyString = GameMgr.Inst.gamename + "_DNC";
        if (PlayerPrefs.HasKey(_keyString))
        {
            _time = PlayerPrefs.GetInt(_keyString);
        }

        // The stored index is not applied here; TimedTimeChange applies it once the menu-exit fade
        // is fully black.
        MainCameraAnimationController.MenuExitFadeOutFullyBlackEvent += TimedTimeChange;
	    

    }

    public override void Clear()
    {
        _keyString = GameMgr.Inst.gamename + "_DNC";
        PlayerPrefs.DeleteKey(_keyString);
        // Resets to morning; the lighting change waits for the same fade as Load.
        _time = 0;
        MainCameraAnimationController.MenuExitFadeOutFullyBlackEvent += TimedTimeChange;
    }

    void TimedTimeChange()
    {
        // Unsubscribes first, so it runs once for each subscription.
        MainCameraAnimationController.MenuExitFadeOutFullyBlackEvent -= TimedTimeChange;
        ChangeTimeOfDay(_time);

    }
}
