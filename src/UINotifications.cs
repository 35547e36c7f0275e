/*
 * Shows localized notifications one character at a time over an NGUI panel that fades in.
 * DisplayNotification looks up the text, raises DisplayNotificationAction and starts
 * DisplaySequence. That coroutine fades the panel in, raises NotificationFullyOpaqueEvent and
 * types the text with a sound for each character. It then waits until the user has clicked and a
 * minimum delay has passed, fades the panel out and raises NotificationOverAction. A click during
 * typing shows the whole text, and a later click dismisses it. If typing ends without a click, one
 * click dismisses it. Start must run before DisplayNotification, because it finds the scene
 * objects the sequence uses.
 */
using UnityEngine;
using System.Collections;
using SmartLocalization;

public class UINotifications : MonoBehaviour
{

    private UILabel _label;
    private TweenAlpha _tween;
    private GameObject _go;
    private AudioSource _aSource;
    private UITexture _texture;

    /// <summary>
    /// Set by the InputMgr click handler; DisplaySequence polls and clears it.
    /// </summary>
    private bool _userClicked;
    /// <summary>
    /// Set by ExitTimer after the minimum delay and reset at the start of each sequence.
    /// </summary>
    private bool _mayExit;

    private char[] _charArray;
    private string _notificationString;
    private int _currentNotification;

    public float TypewritePitch = 1f;
    public float TypewriteTimeStep = 0.2f;
    public float FadeSpeed = 0.5f;
    public float DefaultDelay = 5f;
    public float MinimumDelayBeforeExit = 1f;

    public static event System.Action DisplayNotificationAction;
    public static event System.Action<int> NotificationOverAction;
    public static event System.Action<int> NotificationFullyOpaqueEvent;

    #region Start/destroy subscribe
    public static UINotifications Inst { get; private set; }
    /// <summary>
    /// Only the first instance is kept as Inst; later ones log a warning but still look up the
    /// scene objects and subscribe.
    /// </summary>
    void Start()
    {
        if (Inst == null)
        {
            Debug.Log("instance created  " + GetType());
            Inst = this;
        }
        else
        {
            Debug.LogWarning("there can only be one instance of " + GetType());
        }

        // The scene needs an object named notifications, with children notificationlabel and
        // notificationtexture and a TweenAlpha on it, and a TypewriteSound object; if one is
        // missing, Find returns null and Start throws.
        _go = GameObject.Find("notifications");
        _label = _go.transform.Find("notificationlabel").GetComponent<UILabel>();
        _texture = _go.transform.Find("notificationtexture").GetComponent<UITexture>();
        _tween = _go.GetComponent<TweenAlpha>();
        _aSource = GameObject.Find("TypewriteSound").GetComponent<AudioSource>();

        NGUITools.SetActive(_go, false);
        InputMgr.UserNotificationClickEvent += UserClickHandler;
    }
    void OnDestroy()
    {
        // Unsubscribes so the static event no longer calls into a destroyed component.
        InputMgr.UserNotificationClickEvent -= UserClickHandler;
    }
    #endregion

    private void UserClickHandler()
    {
        _userClicked = true;
    }

    //------------ call this to initiate notification sequence
    public void DisplayNotification(string key)
    {
        if (DisplayNotificationAction != null)
            DisplayNotificationAction();
        //fall back to a marker text if the key has no value
        _notificationString = LanguageManager.Instance.GetTextValue(key) ?? "INVALID KEY";
        // A notification shown by key has no index.
        _currentNotification = -1;
        // An earlier sequence is not stopped, so two calls in a row run together and share the
        // label, string and flags.
        StartCoroutine(DisplaySequence());
    }

    //------------ call this to initiate notification sequence
    public void DisplayNotification(int index)
    {
        if (DisplayNotificationAction != null)
            DisplayNotificationAction();

        // The key is built from the index: 3 gives UI_NOTIFICATION_3, and that index is then
        // passed to the opaque and over events.
        _notificationString = LanguageManager.Instance.GetTextValue("UI_NOTIFICATION_" + index) ?? "INVALID INDEX";

        _currentNotification = index;
        StartCoroutine(DisplaySequence());
    }

    void ToggleGameObjects(bool enable)
    {
        NGUITools.SetActive(_go, enable);
        _texture.enabled = enable;
        _label.enabled = enable;
    }
    IEnumerator DisplaySequence()
    {
        //start value
        ToggleGameObjects(true);
        _label.text = string.Empty;

        _tween.PlayForward();
        // Waits for the tween's duration so the panel is fully faded in before typing starts.
        yield return new WaitForSeconds(_tween.duration);

        if (NotificationFullyOpaqueEvent != null)
            NotificationFullyOpaqueEvent(_currentNotification);
        // The flags are cleared only after the fade in, so a click made during the fade is
        // discarded.
        _userClicked = false;
        _mayExit = false;

        //new notification - write onscreen

        _charArray = _notificationString.ToCharArray();
        int i = 0;
        int end = _charArray.Length;

        // Ten characters at the default 0.2 second step take about 2 seconds; the click flag is
        // checked before each character is added.
        while (i < end)
        {
            //if user skips current notification - write whole thing instantly and continue
            if (_userClicked == true)
            {
                // Clearing the flag keeps the skip click from also counting as the dismissal.
                _userClicked = false;
                break;
            }
            _aSource.Play();

            // Each step appends one character and waits TypewriteTimeStep seconds.
            _label.text += _charArray[i].ToString();
            yield return new WaitForSeconds(TypewriteTimeStep);
            ++i;
        }
        // Sets the whole string in both cases, whether typing was skipped or finished.
        _label.text = _notificationString;

        //Start exit timer - dont care about stopping it

        StartCoroutine(ExitTimer());

        //wait till user skips notification
        while (!_userClicked)
            yield return new WaitForEndOfFrame();

        //wait till minimum time is reached
        while (!_mayExit)
            yield return new WaitForEndOfFrame();

        // Both conditions have now been met; with MinimumDelayBeforeExit at 1, a click 0.3 seconds
        // after typing ends still waits until 1 second has passed.
        _tween.PlayReverse();

        yield return new WaitForSeconds(_tween.duration);
         // Hidden only after the reverse tween has had its full duration.
         ToggleGameObjects(false);

        if (NotificationOverAction != null)
            NotificationOverAction(_currentNotification);
    }

    //basic time threshold with coroutines
    //waits the minimum delay - then the exit flag is set
    IEnumerator ExitTimer()
    {
        // A new timer starts with each sequence; WaitForSeconds counts scaled game time.
        yield return new WaitForSeconds(MinimumDelayBeforeExit);
        _mayExit = true;
    }

}
