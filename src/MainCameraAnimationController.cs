/*
 * Plays camera animation clips for the intro, menu entry and exit, and the end-game sequence,
 * pairing each with screen fades and audio. It reacts to GameMgr restart, InputMgr menu and
 * EndGame events and announces phases through its own static events. Start tells InputMgr how long
 * the menu-exit clip runs and looks up the music root, credits panel, label and constellation by
 * fixed paths, so those must exist in the scene. _menuButtonClicked links the flows: after the
 * credits the end-game coroutine waits for a menu event.
 */
using System;
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(Animation))]
public class MainCameraAnimationController : MonoBehaviour
{
	public float ScreenFadeDuration = 2f;
	public string MenuEnterClipName;
	public string MenuExitClipName;
	public string GameIntroClipName;
	public float EndGameFadeDuration = 2f;
	public AudioClip EndGameMusicOne;
	public AudioClip EndGameMusicTwo;
	public AudioClip IntroJingle;

	public static event Action IntroDoneEvent;
	public static event Action<bool> EndGameCamClipEvent;
	public static event Action CreditsDoneEvent;
	public static event Action MenuExitFadeOutFullyBlackEvent;
	
	private Animation _anim;
	private GameObject _creditsGo;
	private GameObject _constGo;
	private GameObject _ripGo;
	private GameObject _soundGo;
	private bool _menuButtonClicked;
	private GameObject _meowMusic;
    private AudioSource _aSource;
    /// <summary>
    /// Set when the end game begins; EnterMenuSequence uses it to hide the credits objects and the
    /// music source once.
    /// </summary>
    private bool _inCredits;

    private void Start() {
        _aSource = GetComponent<AudioSource>();
        _aSource.enabled = false;
		_anim = GetComponent<Animation>();
		_anim.wrapMode = WrapMode.Clamp;
		GameMgr.restartEvent += restartEventHandler;
		InputMgr.GotoMenuAction += MenuEventHandler;
		InputMgr.Inst.MenuExitDelay = _anim.GetClip(MenuExitClipName).length;
		EndGame.EndGameEvent += EndGameHandler;

		_soundGo = GameObject.Find("MusicandSound");
		Transform t2 = _soundGo.transform.Find("AreaMusic/MeowVillage");
		_meowMusic = t2.gameObject;
		
		 Transform t = GameObject.Find("UIRootv362").transform;
		_creditsGo = t.Find("UICamera/creditspanel").gameObject;
        _constGo = Camera.main.transform.Find("Renrerelconstellation").gameObject;
		_ripGo = t.Find("UICamera/RIPlabel").gameObject;
		
		_inCredits = false;
	}

	private void OnDestroy() {
		GameMgr.restartEvent -= restartEventHandler;
		InputMgr.GotoMenuAction -= MenuEventHandler;
		EndGame.EndGameEvent -= EndGameHandler;
	}

	private void EndGameHandler() {
		StartCoroutine(EndGameSequence());
	}

    private IEnumerator GlobalVolumeFade(bool fadeOut) {
        // Moves the volume across the full 0 to 1 range in half of EndGameFadeDuration; with 2 s
        // the rate is 1 per second, so one second each way.
        float deltaFactor = 1f / (0.5f * EndGameFadeDuration);

        if (fadeOut) {
            while (AudioListener.volume > 0f) {
                AudioListener.volume -= Time.deltaTime * deltaFactor;
                yield return null;
            }
        }
        else {
            while (AudioListener.volume < 1f) {
                AudioListener.volume += Time.deltaTime * deltaFactor;
                yield return null;
            }
        }
    }

	private IEnumerator EndGameSequence() {
        _inCredits = true;

        TextureFadeNGUI.Inst.StartFade(false, EndGameFadeDuration);
        // The fade down and back up together take one EndGameFadeDuration, with the music root
        // switched off in between.
        yield return StartCoroutine(GlobalVolumeFade(true));
        _soundGo.SetActive(false);
        yield return StartCoroutine(GlobalVolumeFade(false));
		_anim.Play("cam_end_game");
	    if (EndGameCamClipEvent != null) {
	        EndGameCamClipEvent(true);
        }
		TextureFadeNGUI.Inst.StartFade(true, EndGameFadeDuration);
        _aSource.enabled = true;
        _aSource.PlayOneShot(EndGameMusicOne);

		// Waits so the 4x fade-out ends as cam_end_game ends. Example: a 30 s clip and duration 2
		// wait 22 s, then fade for 8 s.
		yield return new WaitForSeconds(_anim["cam_end_game"].length - (EndGameFadeDuration * 4));
		TextureFadeNGUI.Inst.StartFade(false, (EndGameFadeDuration * 4));
		yield return new WaitForSeconds(EndGameFadeDuration * 4);
        _aSource.PlayOneShot(EndGameMusicTwo);
        KyaraController.Inst.SetPosition(Vector3.zero);
		_constGo.SetActive(true);
		yield return new WaitForSeconds(2f);
        TextureFadeNGUI.Inst.StartFade(true, (EndGameFadeDuration * 4));
		yield return new WaitForSeconds(EndGameFadeDuration * 4);
		NGUITools.SetActive(_ripGo, true);
		_ripGo.GetComponent<TweenAlpha>().PlayForward();
		yield return new WaitForSeconds(8f);
		_ripGo.GetComponent<TweenAlpha>().PlayReverse();
		yield return new WaitForSeconds(5f);
		//start credits text
		NGUITools.SetActive(_creditsGo, true);
        yield return new WaitForSeconds(180f);
	    if (CreditsDoneEvent != null) {
	        CreditsDoneEvent();
	    }
        // Moves the character far out of view while the credits have finished and the menu is
        // awaited.
        KyaraController.Inst.transform.position = new Vector3(-1000f, 0f, -1000f);
		
		_menuButtonClicked = false;
		// Polls each frame until MenuEventHandler sets the flag.
		while (_menuButtonClicked == false) {
			yield return null;
		}
		
        //exit sequence to menu
        AudioListener.volume = 0f;
        _soundGo.SetActive(true);
        StartCoroutine(GlobalVolumeFade(false));
    }

	/// <summary>
	/// Either menu direction sets the flag that releases the end-game wait.
	/// </summary>
	private void MenuEventHandler(bool enter, bool firstEntry) {
		_menuButtonClicked = true;
	    IEnumerator anim = (enter) ? EnterMenuSequence() : ExitMenuSequence();
        StartCoroutine(anim);
    }

    //called from GameMgr
    private void restartEventHandler() {
        Debug.Log("restartEventHandler " + GetType());
        StartCoroutine(PlayIntroAnim());
    }

    private IEnumerator PlayIntroAnim() {
        //exit sequence to entry
        TextureFadeNGUI.Inst.StartFade(false, 1f);
        yield return new WaitForSeconds(1f);
        if (MenuExitFadeOutFullyBlackEvent != null)
        {
            MenuExitFadeOutFullyBlackEvent();
        }

        TextureFadeNGUI.Inst.StartFade(true, 1f);
		
		//audio
        _aSource.enabled = true;
        _aSource.PlayOneShot(IntroJingle);
		
		_anim.Play(GameIntroClipName);
		// Waits until 0.5 s before the clip ends; the 0.5 s fade-out then a 0.7 s wait leave the
		// screen black for about 0.2 s before fading back in.
		yield return new WaitForSeconds(_anim.clip.length - 0.5f);
		TextureFadeNGUI.Inst.StartFade(false, 0.5f);
        yield return new WaitForSeconds(0.7f);
		TextureFadeNGUI.Inst.StartFade(true, 0.5f);
        if (IntroDoneEvent != null) {
            IntroDoneEvent();
        }
        CameraMgr2.Inst.JumpToDesiredPosition(true, 0f);
        _aSource.enabled = false;
        _meowMusic.SetActive(true);
        yield return new WaitForSeconds(0.5f);
    }

    private IEnumerator EnterMenuSequence() {
        TextureFadeNGUI.Inst.StartFade(false, ScreenFadeDuration);
        yield return new WaitForSeconds(ScreenFadeDuration);
        if (_inCredits) {
            _constGo.SetActive(false);
            NGUITools.SetActive(_creditsGo, false);
            _aSource.enabled = false;
            _inCredits = false;
        }
		_anim.Play(MenuEnterClipName);
        TextureFadeNGUI.Inst.StartFade(true, ScreenFadeDuration);
    }
	
    private IEnumerator ExitMenuSequence() {
        _anim.Play(MenuExitClipName);
        // The fade lasts exactly as long as the exit clip, so the screen is black when the clip
        // ends and the camera jumps.
        TextureFadeNGUI.Inst.StartFade(false, _anim[MenuExitClipName].length);
        yield return new WaitForSeconds(_anim[MenuExitClipName].length);
        _anim.Stop();
		//exit sequence to entry
		CameraMgr2.Inst.JumpToDesiredPosition(false, 0f);

        if (MenuExitFadeOutFullyBlackEvent != null)
        {
            MenuExitFadeOutFullyBlackEvent();
        }

        TextureFadeNGUI.Inst.StartFade(true, ScreenFadeDuration);
	}
}
