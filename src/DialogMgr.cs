/*
 * Shows each line of a conversation with an interactable object in a speech bubble placed in the
 * world. An interaction event opens the panel, stores the object, its bubble offsets and the
 * player position, then calls startDialog. The object answers with spoken-line, choice and end
 * events. A spoken line waits until the NPC is ready and any notification is over. The bubble then
 * collapses, moves above the speaker and expands again, and the text is split into chunks that are
 * typed out one by one; choices fill labels and pass the clicked entry's ID to Choose.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using TorneVan;

public class DialogMgr : MonoBehaviour
{
    /// <summary>
    /// Set by the first instance whose Start runs; any later instance only logs a warning and
    /// leaves it unchanged.
    /// </summary>
    public static DialogMgr Instance { get; private set; }
    /// <summary>
    /// Becomes true when a line starts to display and goes back to false when the dialog end event
    /// arrives.
    /// </summary>
    public static bool Active { get; private set; }
    /// <summary>
    /// Seconds to wait after each typed character; at .7 a 10-character chunk takes about 7 seconds
    /// unless the user clicks.
    /// </summary>
    public float TypewriteTimeStep = .7f;
    public float BubbleExpandAnimationTime = .5f;
    public float BubbleCollapseAnimationTime = .5f;
    /// <summary>
    /// Pitch used for the player's lines; NPC lines use the TypewritePitch of the current object.
    /// </summary>
    public float MyaTypewritePitch = 1f;
    /// <summary>
    /// Multiplied by the camera-to-bubble distance to get the bubble's target scale, so a bubble
    /// further away grows in step.
    /// </summary>
    public float CamDistanceToScaleRatio = 1f;
    /// <summary>
    /// Height and sideways offset of the player's bubble from the stored player position.
    /// </summary>
    public float MyaYOffset = 1.8f;
    public float MyaSideOffset = 1.8f;
    /// <summary>
    /// Applied only before the first bubble of each interaction.
    /// </summary>
    public float WaitTimeBeforeBubble = 1f;
    /// <summary>
    /// Chunk length limit used by SplitPhrase.
    /// </summary>
    public int MaxCharactersPerBubble = 50;
    private GameObject _inGameDialogGameObject;
    private UILabel _headerLabel;
    private UILabel _breadLabel;
    private UILabel _C1_label;
    private UILabel _C2_label;
    private UILabel _C3_label;
    private UILabel _C4_label;
    /// <summary>
    /// Blocks further choice clicks once one has been sent, until PopulateSpeechChoices runs again.
    /// </summary>
    private bool _hasChosen = false;
    /// <summary>
    /// Set on each new interaction and cleared by the first line, so only that line waits
    /// WaitTimeBeforeBubble.
    /// </summary>
    private bool _firstBubble = false;
	private Transform _maincamTransform;

	/// <summary>
	/// Decides which camera style and bubble target SwapBubbleTarget uses; ChoiceClick acts only in
	/// AwaitingChoiceClick.
	/// </summary>
	private enum Speakstate
	{
		Nothing,
		Speak,
		Choice,
		Playerspeak,
		AwaitingChoiceClick,
	}


	Speakstate _speakstate;
	List<DialogPlayerEntry> _currentChoiceList;
    InterActObject _currentObj;
    /// <summary>
    /// Player position from the interaction event; anchors the player's bubble and is passed back
    /// through exitdialogEvent.
    /// </summary>
    Vector3 _kyarapos;

    string _speakString;
    char[] _charArray;

    /// <summary>
    /// Top of the NPC's visible renderers plus _npcYOffset, computed by calculateYpos.
    /// </summary>
    float _npcYmax;
	/// <summary>
	/// Both defaults are replaced by the object's BubbleYOffset and BubbleSideOffset on every
	/// interaction.
	/// </summary>
	float _npcYOffset = -.5f;
	float _npcSideOffset = .2f;
    
	float _currentAudioPitch;
    /// <summary>
    /// Set by the input click event; the typewriter loop clears it to skip typing or to move to the
    /// next chunk.
    /// </summary>
    bool _userClicked;
    DialogPlayerEntry _currentExitChoice;

    private MeshRenderer _moreArrowRenderer;
    private AudioSource _aSource;

    private int _indexOfLastSpaceBeforeBubbleLimit;
    private Queue<string> _bubbles;
    /// <summary>
    /// Set by the NPC animation ready event, or at once for objects without NPCAnimation;
    /// StartNpcDisplay waits on it.
    /// </summary>
    private bool _canStartDialog = false;
    /// <summary>
    /// Starts true so the choice labels are blanked before the first line, and is set again each
    /// time choices are shown.
    /// </summary>
    private bool _needToClearChoices;
    /// <summary>
    /// Overwritten by CalculateBubblePos before every expansion.
    /// </summary>
    private float _bubbleEndScale = .3827134f;
    /// <summary>
    /// True when a notification was showing as the interaction began, until OnNotificationEnd
    /// clears it.
    /// </summary>
    private bool _waitForNotificationEnd;
	
	/// <summary>
	/// Raised with false only after the bubble has finished collapsing at the end of a dialog.
	/// </summary>
	public static event System.Action<bool, InterActObject, Vector3> exitdialogEvent;
	
	public static event System.Action<bool> HighliteActiveNPCs;
	
	public static event System.Action<CameraMgr2.Dialogstyle> dialogStyleChangeEvent;
    
    public static event System.Action ChainDialogEvent; // used to tell everything to move on if Mya starts a conversation in next place before old conv knows it should have ended

	/// <summary>
	/// All four choice buttons share ChoiceClick, which tells them apart by GameObject name. The
	/// render queues 4001 and 4002 make the arrow draw after the bubble. GameObject.Find only finds
	/// active objects, so the panel is hidden only after every lookup.
	/// </summary>
	void Start ()
    {
		if (Instance == null)
		{
			Debug.Log("instance created  " + GetType());
			Instance = this;
		}
		else		
		{
		    Debug.LogWarning("there can only be one instance of " + GetType());
		}

	    _maincamTransform = Camera.main.transform;

        
        _inGameDialogGameObject = GameObject.Find("dialogPanel2");

        _inGameDialogGameObject.transform.Find("bubble/bubble").GetComponent<Renderer>().material.renderQueue = 4001;
        var panel = _inGameDialogGameObject.transform.Find("bubble/Panel");
        _headerLabel = panel.transform.Find("LabelName").GetComponent<UILabel>();
        _breadLabel = panel.transform.Find("LabelSay").GetComponent<UILabel>();

        var choice1Btn = GameObject.Find("C_1");
        var choice2Btn = GameObject.Find("C_2");
        var choice3Btn = GameObject.Find("C_3");
        var choice4Btn = GameObject.Find("C_4");
        UIEventListener.Get(choice1Btn).onClick += ChoiceClick;
        UIEventListener.Get(choice2Btn).onClick += ChoiceClick;
        UIEventListener.Get(choice3Btn).onClick += ChoiceClick;
        UIEventListener.Get(choice4Btn).onClick += ChoiceClick;

        _C1_label = GameObject.Find("LabelC1").GetComponent<UILabel>();
        _C2_label = GameObject.Find("LabelC2").GetComponent<UILabel>();
        _C3_label = GameObject.Find("LabelC3").GetComponent<UILabel>();
        _C4_label = GameObject.Find("LabelC4").GetComponent<UILabel>();

        _needToClearChoices = true;

        _aSource = GameObject.Find("TypewriteSound").GetComponent<AudioSource>();

        _moreArrowRenderer = GameObject.Find("pointerarrow").GetComponent<MeshRenderer>();
        _moreArrowRenderer.material.renderQueue = 4002;

        KyaraController.interactWithObject += interactHandler;
        InterActObject.GlobalSingleSpeakEvent += GlobalSingleSpeakHandler;
        InterActObject.GlobalUserChoiceEvent += GlobalUserChoiceEventHandler;
        InterActObject.GlobalDialogEndEvent += GlobalDialogEndEventHandler;
        InputMgr.UserDialogClickEvent += OnUserDialogClickEvent;

        NPCAnimation.ReadyToStartDialogEvent += OnReadyToStartDialog;

        NGUITools.SetActive(_inGameDialogGameObject, false);

        _bubbles = new Queue<string>();
	}

    void OnDestroy()
    {
        KyaraController.interactWithObject -= interactHandler;
        InterActObject.GlobalSingleSpeakEvent -= GlobalSingleSpeakHandler;
        InterActObject.GlobalUserChoiceEvent -= GlobalUserChoiceEventHandler;
        InterActObject.GlobalDialogEndEvent -= GlobalDialogEndEventHandler;
        InputMgr.UserDialogClickEvent -= OnUserDialogClickEvent;
        
        NPCAnimation.ReadyToStartDialogEvent -= OnReadyToStartDialog;
    }

    void OnReadyToStartDialog()
    {
        _canStartDialog = true;
    }

    /// <summary>
    /// Stops every running coroutine, including typing and waits, so no pending advancePlayHead
    /// from the last line fires after the end.
    /// </summary>
    void GlobalDialogEndEventHandler()
    {
        _canStartDialog = false;
        Active = false;
        _speakstate = Speakstate.Nothing;
        StopAllCoroutines();
        StartCoroutine(MovePanelOut());
    }
    
	/// <summary>
	/// b true is an NPC line shown with the given name and the object's pitch. b false is a player
	/// line labelled "Mya". An empty player line is never shown: the object is advanced at once.
	/// </summary>
	void GlobalSingleSpeakHandler(string name, string s, int id, bool b)
	{
        if (b)
        {
            _speakstate = Speakstate.Speak;
            _aSource.pitch = _currentAudioPitch;

            StartCoroutine(StartNpcDisplay(name, s));
        }
        else
        {
            if (s == string.Empty)
            {
                _currentObj.advancePlayHead();
                return;
            }
            _speakstate = Speakstate.Playerspeak;
            _aSource.pitch = MyaTypewritePitch;
            StartCoroutine(StartNpcDisplay("Mya", s));
        }
	}

    /// <summary>
    /// Order matters: first-bubble delay, then waiting for NPC readiness and the notification, then
    /// the bubble swap. Labels are filled only after the swap, so the old bubble collapses with its
    /// old text.
    /// </summary>
    IEnumerator StartNpcDisplay(string name, string s)
    {
        Active = true;
        if (_firstBubble)
        {
            _firstBubble = false;
            yield return new WaitForSeconds(WaitTimeBeforeBubble);
        }

        // Polls once per frame; either flag alone keeps the line waiting.
        while (!_canStartDialog || _waitForNotificationEnd)
        {
            yield return new WaitForEndOfFrame();
        }

        yield return StartCoroutine(SwapBubbleTarget());
        

        if (_needToClearChoices)
        {
            _C1_label.text = string.Empty;
            _C2_label.text = string.Empty;
            _C3_label.text = string.Empty;
            _C4_label.text = string.Empty;
            _needToClearChoices = false;
        }

        _headerLabel.text = name;
        _speakString = s.Trim();

        // Drops chunks left over from a line that was interrupted.
        _bubbles.Clear();
        SplitPhrase(_speakString);
        StartCoroutine(DoTypewriterText());
    }

    /// <summary>
    /// Splits at the last space at or before index MaxCharactersPerBubble. With a limit of 10,
    /// "hello there world" becomes "hello", "there", "world". A run with no space is cut hard at
    /// the limit. A string of exactly the limit stays whole, and an empty string still gives one
    /// empty chunk.
    /// </summary>
    private void SplitPhrase(string s)
    {
        while (s.Length > MaxCharactersPerBubble)
        {
            int splitpoint = s.LastIndexOf(' ', MaxCharactersPerBubble);
            if (splitpoint < 0)
            {
                _bubbles.Enqueue(s.Substring(0, MaxCharactersPerBubble));
                s = s.Substring(MaxCharactersPerBubble).Trim();
                continue;
            }
            _bubbles.Enqueue(s.Substring(0, splitpoint).Trim());
            s = s.Substring(splitpoint + 1).Trim();
        }
        _bubbles.Enqueue(s);
    }

    /// <summary>
    /// Only stores the list; DoUserChoice moves the bubble to the player before the labels are
    /// filled.
    /// </summary>
    void GlobalUserChoiceEventHandler(List<DialogPlayerEntry> choicelist,DialogPlayerEntry exitChoice)
	{
		_currentChoiceList = choicelist;
	    _currentExitChoice = exitChoice;
        StartCoroutine(DoUserChoice());
	}

    IEnumerator DoUserChoice()
    {
        _speakstate = Speakstate.Choice;
        yield return StartCoroutine(SwapBubbleTarget());
        // Clicks are ignored until the bubble swap has finished.
        _speakstate = Speakstate.AwaitingChoiceClick;

        PopulateSpeechChoices(_currentChoiceList, _currentExitChoice);
    }

    /// <summary>
    /// Regular choices go to C1 to C3 and the exit to C4. With four or more regular choices an
    /// error is logged and C1 to C3 stay empty. Zero regular choices is an error only when there is
    /// also no exit.
    /// </summary>
    void PopulateSpeechChoices(List<DialogPlayerEntry> clist, DialogPlayerEntry exitChoice)
    {

        _headerLabel.text = string.Empty;
        _breadLabel.text = string.Empty;
        _C1_label.text = string.Empty;
        _C2_label.text = string.Empty;
        _C3_label.text = string.Empty;
        _C4_label.text = string.Empty;

        if (exitChoice != null)
        {
            _C4_label.text = exitChoice.text;
        }

        int total = clist.Count;

        switch (total)
        {
            case 1:
                _C1_label.text = clist[0].text;
                break;
            case 2:
                _C1_label.text = clist[0].text;
                _C2_label.text = clist[1].text;
                break;
            case 3:
                _C1_label.text = clist[0].text;
                _C2_label.text = clist[1].text;
                _C3_label.text = clist[2].text;
                break;
            case 0:
                if (exitChoice != null)
                {
                    break;
                }
                Debug.LogError("0 valid choices");
                break;
            default:
                Debug.LogError("too many choices :" + total);
                break;
        }

        // The next spoken line blanks these labels again.
        _needToClearChoices = true;
        _hasChosen = false;
    }

    /// <summary>
    /// For each chunk the arrow is hidden and the text is typed with a sound per character. A click
    /// while typing shows the whole chunk at once, and a second click moves on. The arrow appears
    /// only if more chunks remain. After the last chunk the object is advanced.
    /// </summary>
    IEnumerator DoTypewriterText()
    { 
        while(_bubbles.Count != 0)
        {
            _moreArrowRenderer.enabled = false;
            // Clears the click that ended the previous chunk's wait, so it does not skip the
            // typing of this chunk.
            _userClicked = false;
            _speakString = _bubbles.Dequeue();
            _breadLabel.text = string.Empty;
            _charArray = _speakString.ToCharArray();
            int maxchar = _charArray.Length;
            for (int i = 0; i < maxchar; i++)
            {
                if (_userClicked)
                {
                    // Consumed here so the same click does not also end the wait below.
                    _userClicked = false;
                    break;
                }
                _aSource.Play();
                _breadLabel.text += _charArray[i].ToString();
                yield return new WaitForSeconds(TypewriteTimeStep);
            }

            // Shows the full chunk whether typing finished or was cut short.
            _breadLabel.text = _speakString;
            while (!_userClicked)
            {
                if (_bubbles.Count > 0)
                {
                    _moreArrowRenderer.enabled = true;
                }
                yield return new WaitForEndOfFrame();
            }
        }
        if (_currentObj != null)
        {
            _currentObj.advancePlayHead();
        }
	    
		
        yield return null;
    }

    /// <summary>
    /// Buttons beyond the length of the current list do nothing; C_4 works only when an exit choice
    /// exists.
    /// </summary>
    void ChoiceClick(GameObject g)
    {
        if (_currentChoiceList == null || _hasChosen)
        {
            return;
        }
        var n = _currentChoiceList.Count;
        if (_speakstate == Speakstate.AwaitingChoiceClick)
        {
            switch (g.name)
            {
                case "C_1":
                    if (n > 0)
                    {
                        _currentObj.Choose(_currentChoiceList[0].ID);
                        _hasChosen = true;
                    }
                    break;
				case "C_2":
					if (n > 1)
					{
						_currentObj.Choose (_currentChoiceList[1].ID);
						_hasChosen = true;
					}
					break;
				case "C_3":
					if (n > 2)
					{
						_currentObj.Choose (_currentChoiceList[2].ID);                        
					    _hasChosen = true;
					}
					break;
                case "C_4":
                    if (_currentExitChoice != null)
                    {
                        _currentObj.Choose(_currentExitChoice.ID);
						
                        _hasChosen = true;
                    }
                    break;
            }
        }
    }

    /// <summary>
    /// The exit event fires after the collapse animation, and _currentObj is cleared only after
    /// listeners have received it. The panel is hidden one frame later, then ChainDialogEvent
    /// fires.
    /// </summary>
    IEnumerator MovePanelOut()
    {
		CollapseBubble();
        yield return new WaitForSeconds(BubbleCollapseAnimationTime);

		if (exitdialogEvent != null)
			exitdialogEvent(false, _currentObj, _kyarapos);
		_currentObj = null;

        yield return new WaitForEndOfFrame();
        NGUITools.SetActive(_inGameDialogGameObject, false);
		if (ChainDialogEvent != null)
			ChainDialogEvent ();

    }

    /// <summary>
    /// Each speaking state sets the camera style. It then collapses an expanded bubble and waits
    /// out the animation, or just waits a frame, and places the bubble again. Nothing leaves the
    /// bubble untouched.
    /// </summary>
    IEnumerator SwapBubbleTarget()
    {
        switch (_speakstate)
        {
                case Speakstate.Choice:
                if (dialogStyleChangeEvent != null)
                    dialogStyleChangeEvent(CameraMgr2.Dialogstyle.LookAtPlayer);
                if (_bubbleIsOut)
                {
                    CollapseBubble();
                    yield return new WaitForSeconds(BubbleCollapseAnimationTime);
                }
				else
				{
					yield return null;
				}
                
                PlayerOrNpcSpeak(false);
                break;
                case Speakstate.Speak:
                if (dialogStyleChangeEvent != null)
                    dialogStyleChangeEvent(CameraMgr2.Dialogstyle.LookAtNpc);
                if (_bubbleIsOut)
                {
                    CollapseBubble();
                    yield return new WaitForSeconds(BubbleCollapseAnimationTime);
                }
			    else
			    {
			        yield return null;
			    }
                PlayerOrNpcSpeak(true);
                break;
                case Speakstate.Playerspeak:
                if (dialogStyleChangeEvent != null)
                    dialogStyleChangeEvent(CameraMgr2.Dialogstyle.LookAtPlayer);
                if (_bubbleIsOut)
                {
                    CollapseBubble();
                    yield return new WaitForSeconds(BubbleCollapseAnimationTime);
                }
				else
				{
					yield return null;
				}
                PlayerOrNpcSpeak(false);
                break;
            case Speakstate.Nothing:
                break;

        }
        
        yield return null;
    }

    /// <summary>
    /// Starting from zero scale makes the expansion grow from nothing.
    /// </summary>
    void PlayerOrNpcSpeak(bool isNpc)
    {
        if (isNpc)
        {
            _inGameDialogGameObject.transform.position = CalculateBubblePos(true);
        }
        else
        {
            _inGameDialogGameObject.transform.position = CalculateBubblePos(false);
        }
        _inGameDialogGameObject.transform.localScale = Vector3.zero;
        ExpandBubble(_bubbleEndScale);
    }

    /// <summary>
    /// dir is the horizontal perpendicular to the camera's view toward the look-at point, so the
    /// bubble is shifted sideways in screen terms. The scale then follows distance: at 5 units with
    /// ratio 1 the bubble expands to scale 5.
    /// </summary>
    Vector3 CalculateBubblePos(bool isNpc)
    {
        Vector3 maincampos = CameraMgr2.Inst.GetDesiredPos();

        Vector3 dir = CameraMgr2.Inst.GetDialogLookAtPos();
        dir -= maincampos;
        dir = Vector3.Cross(dir, Vector3.up).normalized;
        Vector3 bubblepos;
        if (isNpc)
        {
            Vector3 npcpos = _currentObj.transform.position;
            bubblepos = new Vector3(npcpos.x, _npcYmax, npcpos.z) - dir * _npcSideOffset;
        }
        else
        {
            bubblepos = new Vector3(_kyarapos.x, (_kyarapos.y + MyaYOffset), _kyarapos.z) - dir * MyaSideOffset;
        }
        _bubbleEndScale = Vector3.Distance(maincampos, bubblepos)*CamDistanceToScaleRatio;
        return bubblepos;
    }


    /// <summary>
    /// Tracks whether the last tween was an expansion, so swaps collapse only a bubble that is out.
    /// </summary>
    bool _bubbleIsOut;
	void ExpandBubble(float endScale)
	{
		_bubbleIsOut = true;
	    Go.to(_inGameDialogGameObject.transform, BubbleExpandAnimationTime,
	        new GoTweenConfig().scale(endScale).setEaseType(GoEaseType.BackOut));
	}
	
	public void CollapseBubble()
	{
		_bubbleIsOut = false;
	    Go.to(_inGameDialogGameObject.transform, BubbleCollapseAnimationTime,
	        new GoTweenConfig().scale(0).setEaseType(GoEaseType.BackIn));
	}

    /// <summary>
    /// Skips renderers on the "Invisible" layer. The max starts at 0, so an object that lies wholly
    /// below y=0 gets 0 plus the offset. With a tallest bound of 2.3 and an offset of -.5, the
    /// bubble height is 1.8.
    /// </summary>
    void calculateYpos()
    {
        var npcRenderers = _currentObj.gameObject.GetComponentsInChildren<Renderer>();
        _npcYmax = 0;
	    foreach (var r in npcRenderers)
	    {
	        if (r.gameObject.layer != LayerMask.NameToLayer("Invisible"))
	        {
	            _npcYmax = Mathf.Max(_npcYmax, r.bounds.max.y);
	        }  
	    }
        _npcYmax += _npcYOffset;
    }

    /// <summary>
    /// All state is set before startDialog, because the handlers for the object's events read
    /// _currentObj, the offsets and the position. Objects without NPCAnimation never raise the
    /// ready event, so they are marked ready here.
    /// </summary>
    void interactHandler(bool goingIn, InterActObject iao, Vector3 Kyarapos)
    {   
	    if (goingIn)
	    {
	        NGUITools.SetActive(_inGameDialogGameObject, true);
	        _currentObj = iao;
	        _currentAudioPitch = iao.TypewritePitch;
	        _npcYOffset = iao.BubbleYOffset;
	        _npcSideOffset = iao.BubbleSideOffset;

            _firstBubble = true;

            if (iao.GetComponent<NPCAnimation>() == null)
            {
                _canStartDialog = true;
            }
            if (InputMgr.Inst.GetInputState() == InputMgr.InputState.Notification)
            {
                _waitForNotificationEnd = true;
                // Removed again in OnNotificationEnd, so it lasts for one notification.
                UINotifications.NotificationOverAction += OnNotificationEnd;
            }
            else
            {
                _waitForNotificationEnd = false;
            }

	        calculateYpos();
	        _kyarapos = Kyarapos;
	        iao.startDialog();
	    }
	    else
	    {
	        Debug.Log("dialog not going in ");
	    }

	}

    void OnUserDialogClickEvent()
    {
        _userClicked = true;
    }

    void OnNotificationEnd(int num)
    {
        UINotifications.NotificationOverAction -= OnNotificationEnd;
        _waitForNotificationEnd = false;
    }
}
