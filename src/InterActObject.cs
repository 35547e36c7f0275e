/*
 * Runs a branching dialog that is stored on a scene object as lists of nodes, links and integer
 * variables, and keeps those variables in PlayerPrefs. startDialog puts the play head on the ROOT
 * node, and advancePlayHead follows the links from it. runNode executes each node reached: EVENT
 * and LOGIC nodes advance by themselves, while SPEAK nodes send their text out through
 * GlobalSingleSpeakEvent and stop the walk. Sets of choices go out through GlobalUserChoiceEvent,
 * and the walk waits there until Choose is called. The same walk also runs as a test on a separate
 * _testnode, which skips EVENT side effects and the END bookkeeping, to work out hasDialog and
 * FirstSpeakerIsNpc. Ending a live dialog saves the variables, saves the game manager and raises
 * the end events.
 */
using UnityEngine;
using System.Collections.Generic;
using TorneVan;
using System;
using SmartLocalization;

[RequireComponent (typeof(HighLiteActive))]
public class InterActObject : SaveAbleClass
{
    /// <summary>
    /// Raised when a live walk ends, either at an END node or at a node that has no outgoing link.
    /// </summary>
    public static event Action GlobalDialogEndEvent;
    /// <summary>
    /// Arguments are the object name, the text after variable substitution, the SPEAK node ID and
    /// that node's bool1 flag.
    /// </summary>
    public static event Action<string, string, int, bool> GlobalSingleSpeakEvent;
    /// <summary>
    /// Carries the ordinary choices that passed their conditions and the single exit choice, which
    /// is null when there is none.
    /// </summary>
    public static event Action<List<DialogPlayerEntry>, DialogPlayerEntry> GlobalUserChoiceEvent;

    /// <summary>
    /// Receives true when startDialog opens a dialog and false when the dialog ends.
    /// </summary>
    public event Action<bool> NpcDialogTransitionEvent;
    /// <summary>
    /// Receives the raw string1 of an animation EVENT whose name is neither interact nor pickup.
    /// </summary>
    public event Action<string> NpcPlayClipEvent;
    
    public Transform CustomCameraNpc { get; private set; }
    public Transform CustomCameraPlayer { get; private set; }
    
    /// <summary>
    /// PlayerPrefs key, rebuilt from GetSaveKey on every save, load and clear.
    /// </summary>
    private string _keyString;
    private string _name;
    private int _lastChoiceId;
    private bool _needToWait;

    private enum 
    speaknodestate
    {
        NOTHING = 1,
        DISPLAYINGSPEAK = 2,
        WAITINGUSERRESPONSE = 3
    }

    
    
    public string Name { get { return _name; } }
    public bool IsAlternateGameObject; 
    [HideInInspector]
    public List<varMap> varList;
    [HideInInspector]
    public List<DialogNode> nodeList;
    [HideInInspector]
    public List<DialogLink> linkList;
    /// <summary>
    /// Set once in Awake; stays null when nodeList holds no ROOT node.
    /// </summary>
    DialogNode _rootnode;
    /// <summary>
    /// Play head used only by test walks, so that asking hasDialog never moves _currentnode during
    /// a live dialog.
    /// </summary>
    DialogNode _testnode;

    bool _testHasDialog;
    /// <summary>
    /// Each read repeats the whole test walk from the root, so the answer reflects the current
    /// variable, inventory, task and bit values checked by LOGIC nodes.
    /// </summary>
    [HideInInspector]
    public bool hasDialog 
    {
        get { testHasDialog(); return _testHasDialog; } 
    }

    private bool _firstSpeakerIsNpc;
    /// <summary>
    /// Written only by test walks, so it is only meaningful after hasDialog has been read.
    /// </summary>
    [HideInInspector]
    public bool FirstSpeakerIsNpc 
    {
        get { return _firstSpeakerIsNpc; } 
    }

    /// <summary>
    /// Live play head; it stays on a SPEAK node while its text or choices are on screen.
    /// </summary>
    DialogNode _currentnode;
    private speaknodestate _speaknodestate;
    /// <summary>
    /// Guards startDialog so that a dialog already running is not restarted from the root.
    /// </summary>
    private bool _isActive;

    public Transform DialogPointObject { get; private set; }

    public float TypewritePitch = 0.5f;
    public float BubbleYOffset = -0.5f;
    public float BubbleSideOffset = 0.2f;
    
    #region Monobehaviors
    
    /// <summary>
    /// The root must be found before startDialog or hasDialog can walk anything. The two camera
    /// transforms stay null when those children are absent.
    /// </summary>
    public void Awake()
    {
        _name = gameObject.name;
        _rootnode = findRoot();
        _currentnode = _rootnode;
        DialogPointObject = transform.Find("dialogPoint");

        if (DialogPointObject == null)
        {
            CreateDialogPoint();
        }
        
        CustomCameraNpc = transform.Find("customcamnpc");
        CustomCameraPlayer = transform.Find("customcamplayer");
    }

    private void CreateDialogPoint()
    {
        var go = new GameObject("dialogPoint");
        DialogPointObject = go.transform;
        DialogPointObject.parent = gameObject.transform;
        // Puts the dialog point two units in front of the object and turns it to face back toward
        // the object.
        DialogPointObject.position = transform.position + 2.0f * transform.forward;
        DialogPointObject.forward = -transform.forward;
    }
    
    #endregion

    /// <summary>
    /// Falls back to the object's own position, after logging, when no dialog point exists.
    /// </summary>
    public Vector3 getDialogPointCoords() 
    {
        if (DialogPointObject != null)
        {
            return DialogPointObject.transform.position;
        }
        
        Debug.LogError("no dialogpoint set !");
        return transform.position;
    }

        
    /// <summary>
    /// Resets the flag and starts the test walk. The final value is written by whichever branch of
    /// runNode or advancePlayHead ends the walk.
    /// </summary>
    void testHasDialog() 
    {
        _testnode = _rootnode;
        _testHasDialog = false;
        advancePlayHead(true, false, false);
    }

    #region save_Load
    
    /// <summary>
    /// Writes each variable as ID#value% and skips zeros. For example, IDs 2, 5 and 9 holding 7, 0
    /// and -3 give "2#7%9#-3%".
    /// </summary>
    private string serializeVars() 
    {
        string s = string.Empty;
        if (varList != null && varList.Count > 0)
        {
           foreach(varMap v in varList) 
            {
                // Only non-zero values are written. Load resets first, so a variable missing
                // from the string reads 0.
                if (v.value != 0) //only save values other than 0;
                {
                    s += v.ID + "#" + v.value + "%";
                }
            }
            return s;
        }
        else   
            return s; //returns empty string;
    }
    
    /// <summary>
    /// Reverses serializeVars. "2#7%9#-3%" splits on '%' into "2#7", "9#-3" and a trailing empty
    /// entry, and each numeric pair is then written back by ID.
    /// </summary>
    private void deSerialize(string s) 
    {
        int tempval = 0;
        int tempID = 0;
        bool valid0 = false;
        bool valid1 = false;
        if (s.Length > 0) 
        {
            string[] entries = s.Split('%');
            foreach(string curvar in entries) 
            {
                if (curvar.Length > 0) 
                {
                    string[] splitvar = curvar.Split('#');
                    // An entry with no '#' splits into one piece and is skipped.
                    if (splitvar.Length > 1) 
                    {
                        // An entry in which either part fails to parse as an int is dropped
                        // without logging.
                        valid0 = int.TryParse(splitvar[0], out tempID);
                        valid1 = int.TryParse(splitvar[1], out tempval);
                        if (valid0 && valid1) 
                        {
                            setVarValue(tempID, tempval);
                        }
                    }
                }
            }
        }
    }
    
    private void resetVars() 
    {
        if (varList != null && varList.Count > 0)
        {
            foreach(varMap v in varList) {
                v.value = 0;
            }
        }
    }
    
    /// <summary>
    /// Joins the game name from GameMgr with the object name, using a suffix chosen by
    /// IsAlternateGameObject. Two objects with the same name in the same game therefore read and
    /// write the same entry.
    /// </summary>
    private string GetSaveKey ()
    {
        return IsAlternateGameObject 
            ? (GameMgr.Inst.gamename + "_" + name + "_v")
            : (GameMgr.Inst.gamename + "_" + name + "_vALT");
    }
    
    public override void Save()
    {
        string savestring = serializeVars();
        _keyString = GetSaveKey();
            
        // An empty string is never written; when every variable is zero the stored entry from an
        // earlier save is deleted instead.
        if (savestring != string.Empty) 
        {
            PlayerPrefs.SetString(_keyString, savestring);
        }
        else
        {
            PlayerPrefs.DeleteKey(_keyString);
        }
    }
    
    public override void Load()
    {
        // Variables are zeroed before reading, so a variable absent from the stored string, and
        // every variable when no key exists, ends up 0.
        if (varList.Count > 0) {
            _keyString = GetSaveKey();
            resetVars();
            if (PlayerPrefs.HasKey(_keyString)) {
                string s = PlayerPrefs.GetString(_keyString);
                deSerialize(s);
            }
        }
    }
    
    /// <summary>
    /// Clears both the in-memory values and the stored entry, so a later Load also yields all
    /// zeros.
    /// </summary>
    public override void Clear()
    {
        foreach (varMap v in varList)
        {
            v.value = 0;    
        }

        _keyString = GetSaveKey();
        if (PlayerPrefs.HasKey(_keyString))
        {
            PlayerPrefs.DeleteKey(_keyString);    
        }
    }

    #endregion

    public void startDialog() {
        if (!_isActive) {
            _isActive = true;
            _currentnode = _rootnode;
            // Starting from the root means the first node actually run is a child of ROOT; the
            // ROOT node itself is never passed to runNode.
            advancePlayHead(false, false, false);
            if (NpcDialogTransitionEvent != null)
            {
                NpcDialogTransitionEvent.Invoke(true);        
            }
        }
    }

    /// <summary>
    /// Only clears the active flag; no event fires and the play head is not moved, and the next
    /// startDialog begins again from the root.
    /// </summary>
    public void Dismiss() {
        _isActive = false;
    }

    /// <summary>
    /// Variable placeholders are filled in here, just before the text is raised; nothing happens
    /// when there are no subscribers.
    /// </summary>
    void presentSpeak(string s, int id, bool b) 
    {
        if (GlobalSingleSpeakEvent != null)
        {
            GlobalSingleSpeakEvent(_name, replaceVariableValue(s), id, b);
        }
    }

    /// <summary>
    /// Builds the choice list from the given child nodes and drops any whose condition fails; order
    /// follows linkList.
    /// </summary>
    void presentChoice(List<DialogNode> dl) 
    {
        List<DialogPlayerEntry> l = new List<DialogPlayerEntry>();
        DialogPlayerEntry e = null;
        
        foreach(DialogNode d in dl) 
        {

            // fieldIndex1 0 means the choice has no condition. Otherwise 1 needs item fieldIndex2
            // in the inventory, 2 needs game bit fieldIndex2 enabled and 3 needs it disabled, 4
            // needs the task enabled and 5 needs it not enabled, and 6 needs the task completed.
            // Any other value shows the choice.
            if (d.fieldIndex1 != 0)
            {
                switch(d.fieldIndex1)
                {
                    case 1:
                        if (!InventoryMgr.Inst.HaveItem(d.fieldIndex2)) continue;
                        break;
                    case 2:
                        if (!GameMgr.Inst.IsEnabled(d.fieldIndex2)) continue;
                        break;
                    case 3:
                        if (GameMgr.Inst.IsEnabled(d.fieldIndex2)) continue;
                        break;
                    case 4:
                        if (!TaskMgr.inst.IsEnabled(d.fieldIndex2)) continue;
                        break;
                    case 5:
                        if (TaskMgr.inst.IsEnabled(d.fieldIndex2)) continue;
                        break;
                    case 6:
                        if (!TaskMgr.inst.IsCompleted(d.fieldIndex2)) continue;
                        break;
                }     
            }

            // A missing localisation key shows the key with a marker instead of hiding the choice.
            var dialogEntry = LanguageManager.Instance.GetTextValue(d.string1);
            if (dialogEntry == null)
            {
                dialogEntry = d.string1 + "-INVALID KEY-";    
            }
            
            // bool1 marks the exit choice. Only the first one passing its condition is kept, and
            // any further ones are logged and dropped.
            if (d.bool1)
            {
                if (e != null)
                    Debug.Log("Can only have 1 exit choice!");
                
                else
                    e = new DialogPlayerEntry(d.ID, dialogEntry);
            }
            else
                l.Add(new DialogPlayerEntry(d.ID, dialogEntry));
        } 
        
        if (GlobalUserChoiceEvent != null)
        {
            GlobalUserChoiceEvent(l, e);
        }
    }

    /// <summary>
    /// id is the node ID of the picked choice node. The play head moves onto that node and advances
    /// straight to its children, so the choice node itself is never run.
    /// </summary>
    public void Choose(int id) 
    {
        _currentnode = getNodeFromId(id);
        advancePlayHead(false, false, false);
    }
    
    /// <summary>
    /// Replaces #name# with the variable's current value. With gold = 5, "You have #gold# coins"
    /// becomes "You have 5 coins".
    /// </summary>
    public string replaceVariableValue(string s) 
    {
        foreach (varMap v in varList) 
        {
            s = s.Replace("#" + v.vName + "#", findVarFromName(v.vName).value.ToString());     
        }
        return s;
    }
    
    /// <summary>
    /// Only one of the two events was subscribed in runNode. Removing a handler that is not
    /// subscribed does nothing, so both are removed and the handler fires once before the walk
    /// resumes.
    /// </summary>
    private void NotificationEndHandler(int num)
    {
        UINotifications.NotificationOverAction -= NotificationEndHandler;
        UINotifications.NotificationFullyOpaqueEvent -= NotificationEndHandler;
        advancePlayHead(false);
    }

    /// <summary>
    /// One-shot: it unsubscribes itself and then resumes the walk that stopped at an interact or
    /// pickup animation.
    /// </summary>
    private void AnimationEndHandler()
    {
        KyaraController.AnimationDone -= AnimationEndHandler;
        advancePlayHead(false, false, false);
    }

    /// <summary>
    /// Executes one node. The call either continues the walk by calling advancePlayHead, or returns
    /// to wait for user input, an animation or a notification.
    /// </summary>
    void runNode(DialogNode dn, bool testrun=false) 
    {
        dialognodetype t = dn.get_type();
        int temp = 0;
        switch (t) 
        {
            
            // During a test walk, reaching END before any SPEAK node means there is nothing to
            // say.
            case dialognodetype.END:
                if (!testrun) 
                {
                    _isActive = false;
                    Save();
                    GameMgr.Inst.Save();
                    if (GlobalDialogEndEvent != null)
                    {
                        GlobalDialogEndEvent();
                    }
                    
                    if (NpcDialogTransitionEvent != null)
                    {
                        NpcDialogTransitionEvent(false);        
                    }
                }
                else {
                    _testHasDialog = false;
                }
            break;
                
            case dialognodetype.EVENT:
                // A test walk skips every EVENT action and only moves on through the
                // advancePlayHead call below.
                if (!testrun) 
                {
                    int oldVal = 0;
                        
                    // oldVal is read only for ops 0 to 2, the ops that target the variable whose
                    // ID is fieldIndex2.
                    if (dn.fieldIndex1 < 3)
                    {
                        oldVal = getVarValue(dn.fieldIndex2);
                    }
                        
                    switch (dn.fieldIndex1) 
                    {
                        case 0:
                            // For every op that needs a number, a string1 that does not parse is
                            // logged and the event is skipped, with the walk continuing to the
                            // next node.
                            if (!int.TryParse(dn.string1, out temp)) 
                            {
                                Debug.LogError("parse error: '" + dn.string1 + "'  SKIPPING EVENT ");
                                advancePlayHead(testrun);
                                return;
                            }
                            
                            setVarValue(dn.fieldIndex2, temp);
                            break;
                        case 1:
                            if (!int.TryParse(dn.string1, out temp)) 
                            {
                                Debug.LogError("parse error: '" + dn.string1 + "'  SKIPPING EVENT ");
                                advancePlayHead(testrun);
                                return;
                            }
                            
                            // With the variable at 4 and string1 "3", op 1 stores 7 and op 2
                            // (below) stores 1.
                            setVarValue(dn.fieldIndex2, oldVal + temp);
                            break;
                        
                        case 2:
                            if (!int.TryParse(dn.string1, out temp)) 
                            {
                                Debug.LogError("parse error: '" + dn.string1 + "'  SKIPPING EVENT ");
                                advancePlayHead(testrun);
                                return;
                            }
                            
                            setVarValue(dn.fieldIndex2, oldVal - temp);
                            break;
                        case 3:
                            // The name is compared in lower case. interact and pickup play the
                            // player animation and pause the walk until AnimationDone. Any other
                            // name is passed to NpcPlayClipEvent and the walk continues at once.
                            var animName = dn.string1.ToLower();
                            if (animName == "interact")
                            {
                                KyaraController.Inst.PlayInteract();
                                KyaraController.AnimationDone += AnimationEndHandler;
                                return;
                            }
                            
                            if (animName == "pickup")
                            {
                                KyaraController.Inst.PlayPickup();
                                KyaraController.AnimationDone += AnimationEndHandler;
                                return;
                            }
                            
                            if (NpcPlayClipEvent != null)
                            {
                                NpcPlayClipEvent(dn.string1);        
                            }
                            
                            break;
                        case 4:
                            // The first space-separated word is the method name and the optional
                            // second word is passed as a string argument; further words are
                            // ignored. DontRequireReceiver lets the call pass silently when no
                            // component handles it.
                            if(dn.string1 != string.Empty) 
                            {
                                string[] args = dn.string1.Split(' ');
                                if (args.Length == 1) 
                                {
                                    SendMessage(args[0], 
                                        SendMessageOptions.DontRequireReceiver);
                                }
                                else {
                                    SendMessage(args[0], args[1], 
                                        SendMessageOptions.DontRequireReceiver);
                                }
                            }
                            break;
                        case 5:
                            if (!int.TryParse(dn.string1, out temp)) 
                            {
                                Debug.LogError("parse error: '" + dn.string1 + "'  SKIPPING EVENT ");
                                advancePlayHead(testrun);
                                return;
                            }
                                    
                            TaskMgr.inst.EnableTask(temp);
                            break;
                        case 6:
                            if (!int.TryParse(dn.string1, out temp)) 
                            {
                                Debug.LogError("parse error: '" + dn.string1 + "'  SKIPPING EVENT ");
                                advancePlayHead(testrun);
                                return;
                            }
                            
                            TaskMgr.inst.CompleteTask(temp);
                            break;
                        case 7:
                            // A numeric string1 collapses the speech bubble and shows the
                            // notification with that number; other text is shown as given.
                            if(int.TryParse(dn.string1, out temp)) 
                            {
                                DialogMgr.Instance.CollapseBubble();
                                UINotifications.Inst.DisplayNotification(temp);
                            }
                            else 
                            {
                                UINotifications.Inst.DisplayNotification(dn.string1);
                            }

                            // bool1 chooses when the walk resumes: when the notification is over,
                            // or already when it is fully opaque.
                            if (dn.bool1)                            
                            {
                                UINotifications.NotificationOverAction += NotificationEndHandler;
                            }
                            else
                            {
                                UINotifications.NotificationFullyOpaqueEvent += NotificationEndHandler;
                            }
                            
                            // Returns without advancing, because NotificationEndHandler resumes
                            // the walk.
                            return;

                        case 8:
                            if (!int.TryParse(dn.string1, out temp)) 
                            {
                                Debug.LogError("parse error: '" + dn.string1 + "'  SKIPPING EVENT ");
                                advancePlayHead(testrun);
                                return;
                            }
                            
                            InventoryMgr.Inst.EnableItem(temp);
                            break;
                            
                        case 9:
                            if (!int.TryParse(dn.string1, out temp)) 
                            {
                                Debug.LogError("parse error: '" + dn.string1 + "'  SKIPPING EVENT ");
                                advancePlayHead(testrun);
                                return;
                            }
                            
                            GameMgr.Inst.EnableBit(temp);
                            break;
                            
                        case 10:
                            if (!int.TryParse(dn.string1, out temp)) 
                            {
                                Debug.LogError("parse error: '" + dn.string1 + "'  SKIPPING EVENT ");
                                advancePlayHead(testrun);
                                return;
                            }
                            
                            GameMgr.Inst.DisableBit(temp);
                            break;
                            
                        case 11:
                            if (!int.TryParse(dn.string1, out temp)) 
                            {
                                Debug.LogError("parse error: '" + dn.string1 + "'  SKIPPING EVENT ");
                                advancePlayHead(testrun);
                                return;
                            }
                            
                            InventoryMgr.Inst.DisableItem(temp);
                            break;
                        default:
                            Debug.LogError("index out of range ");
                            break;
                    }
                }
                	
                // Reached by every EVENT op that does not return early, the unknown-op default
                // included, and by every EVENT in a test walk.
                advancePlayHead(testrun);
            break;

            case dialognodetype.SPEAK:
                if (!testrun) 
                {
                    // A SPEAK node with an empty key still raises the speak event, with empty
                    // text. The walk stops here until advancePlayHead or Choose is called from
                    // outside.
                    if (dn.string1 == string.Empty) 
                    {                     
                        presentSpeak(string.Empty, dn.ID, dn.bool1);
                    }

                    else
                    {
                        var dialogEntry = LanguageManager.Instance.GetTextValue(dn.string1);
                        if (dialogEntry != null)
                        {
                            presentSpeak(dialogEntry, dn.ID, dn.bool1);
                        }

                        else 
                        {   
                            presentSpeak(dn.string1 + " (INVALID KEY FIX THIS)", dn.ID, dn.bool1);
                        }
                    }
                }
                else 
                {
                    // In a test walk, the first SPEAK node reached ends the walk, and its bool1
                    // gives the first speaker.
                    _testHasDialog = true;
                    _firstSpeakerIsNpc = dn.bool1;
                }
            break;
                
            // LOGIC nodes are evaluated in test walks as well, so hasDialog follows the current
            // game state.
            case dialognodetype.LOGIC:

                int varValue = 0;

                bool b = false;
                // Ops 0 to 5 compare the variable whose ID is fieldIndex1 with the number in
                // string1. Ops 6 to 9 use that number as an item, task or game bit ID instead.
                if (dn.fieldIndex2 < 6)
                {
                    varValue = getVarValue(dn.fieldIndex1);
                }
                
                if (!int.TryParse(dn.string1, out temp)) 
                {
                    Debug.LogError("parse error  SKIPPING LOGIC ");
                    advancePlayHead(testrun);
                    return;
                }
                // With the variable at 3 and string1 "5", op 0 (less than) gives true and op 4
                // (greater than) gives false.
                switch (dn.fieldIndex2) 
                {
                    case 0:
                        if (varValue < temp) 
                        {
                            b = true;
                        }			
                    break;
                    
                    case 1:	
                        if (varValue <= temp) 
                        {
                            b = true;
                        }

                    break;
                    
                    case 2:
                        if (varValue == temp) 
                        {
                            b = true;
                        }
                    break;
                    
                    case 3:
                        if (varValue >= temp) 
                        {
                            b = true;
                        }
                    break;
                    
                    case 4:
                        if (varValue > temp) 
                        {
                            b = true;
                        }
                    break;
                    
                    case 5:
                        if (varValue != temp) 
                        {
                            b = true;
                        }

                    break;
                    
                    case 6:
                        if (InventoryMgr.Inst.HaveItem(temp)) 
                        {
                            b = true;
                        }
                    break;
                    
                    case 7:
                        if (TaskMgr.inst.IsEnabled(temp)) 
                        {
                            b = true;
                        }
                    break;
                    
                    case 8:
                        if (TaskMgr.inst.IsCompleted(temp)) 
                        {
                            b = true;
                        }
                    break;
                    
                    case 9:
                        if (GameMgr.Inst.IsEnabled(temp)) 
                        {
                            b = true;
                        }
                    break;
                    
                    default:
                    Debug.LogError("index out of range ");
                    break;
                }

                // true follows the node's TRUELINK and false its FALSELINK; an unknown op leaves b
                // false.
                advancePlayHead(testrun, true, b);
                
            break;
            default:
            break;
        }

    }

    /// <summary>
    /// Collects the next nodes from the live or test play head and branches on how many there are.
    /// None ends the dialog, one is run or presented as choices, and several are presented as
    /// choices.
    /// </summary>
    public void advancePlayHead(bool istestrun = false, bool isLogicLink=false, bool logicval = false) 
    {
        List<DialogNode> children = new List<DialogNode>();
        
        if (!istestrun) 
        {
            if (isLogicLink) 
            {
                // When a LOGIC node has no link for the result, the list stays empty and the
                // dialog ends.
                DialogNode dn = getLogicChild(_currentnode, logicval);
                
                if (dn != null)
                    children.Add(dn);
            }
            else 
            {
                children = getChildNodes(_currentnode);
            }
        }	
        else 
        {			
            if (isLogicLink) 
            {
                DialogNode dn = getLogicChild(_testnode, logicval);
                if (dn != null)
                    children.Add(dn);
            }
            else 
            {
                children = getChildNodes(_testnode);
            }	
        }

        int childrenCount = children.Count;
        switch (childrenCount) 
        {
          
            // A test walk with nowhere to go reports no dialog. A live walk ends exactly as at an
            // END node.
            case 0: 
                if (istestrun) 
                {
                    _testHasDialog = false;
                    return;
                }
                    
                Debug.Log("nothing to run here 2");
                _isActive = false;
                Save();
                GameMgr.Inst.Save();
                if (GlobalDialogEndEvent != null)
                {
                    GlobalDialogEndEvent();
                }
                
                if (NpcDialogTransitionEvent != null)
                {
                    NpcDialogTransitionEvent(false);        
                }

            break;

            case 1:
                if (istestrun) 
                {
                    // A SPEAK node whose only child is a USERCHOICE counts as dialog with the
                    // player as first speaker, so the walk stops before any choice node is run.
                    if (_testnode.get_type() == dialognodetype.SPEAK
                        && children[0].get_type() == dialognodetype.USERCHOICE) 
                    {
                        _firstSpeakerIsNpc = false;
                        _testHasDialog = true;
                        return;
                    }

                    _testnode = children[0];
                    runNode(_testnode, true);
                }
                else 
                {
                    // A SPEAK node whose only child is a USERCHOICE shows that child as a one-item
                    // choice list. The play head stays on the SPEAK node until Choose is called.
                    if (_currentnode.get_type() == dialognodetype.SPEAK
                        && children[0].get_type() == dialognodetype.USERCHOICE) 
                    {
                        presentChoice(getChildNodes(_currentnode));
                        _speaknodestate = speaknodestate.WAITINGUSERRESPONSE; 
                    }
                    else 
                    {		
                        // Moves onto the child and runs it; runNode calls back into this method,
                        // so the walk repeats until a node stops it.
                        _currentnode = children[0];
                        runNode(_currentnode);
                    }
                }

            break;
            
            default:
                
                // Several children are valid only under a SPEAK node, where they are all treated
                // as choices; under any other node type the structure error is logged and the walk
                // stops.
                if (istestrun) 
                {
                    if (_testnode.get_type() == dialognodetype.SPEAK) 
                    {
                        _testHasDialog = true;
                        _firstSpeakerIsNpc = _testnode.bool1;
                    }
                    else 
                    {
                        _testHasDialog = false;
                        Debug.LogError("error in structure 1");
                    }

                } 
                else 
                {
                    if (_currentnode.get_type() == dialognodetype.SPEAK) {
                        
                        presentChoice(getChildNodes(_currentnode));
                        _speaknodestate = speaknodestate.WAITINGUSERRESPONSE;
                        
                    }
                    else {
                        Debug.LogError("error in structure 2");
                    }
                }
            
            break;
        }
    }

    /// <summary>
    /// Linear search by node ID that returns the first match, or null after logging.
    /// </summary>
    public DialogNode getNodeFromId(int id) {
        foreach (DialogNode d in nodeList) {
            if (d.ID == id) {
                return d;
            }
        }
        
        Debug.LogError("id not found   " + gameObject.name);
        return null;
    }
    
    /// <summary>
    /// Returns the target of the first TRUELINK or FALSELINK leaving dn, in linkList order, or null
    /// when none matches.
    /// </summary>
    DialogNode getLogicChild(DialogNode dn, bool trueorfalseLink) {
        int id = dn.ID;
        foreach (DialogLink l in linkList) 
        {
            if (l.fromnodeID == id) {
                if (trueorfalseLink && l.linktype == dialoglinktype.TRUELINK) {
                    return getNodeFromId(l.toNodeId);
                }
                else if (!trueorfalseLink && l.linktype == dialoglinktype.FALSELINK) {
                    return getNodeFromId(l.toNodeId);
                }
            }
        }
        return null;	
    }
    
    /// <summary>
    /// Children come back in linkList order, which sets the order of the choices shown.
    /// </summary>
    List<DialogNode> getChildNodes(DialogNode dn) {
        List<DialogNode> childlist = new List<DialogNode>();
        int id = dn.ID;
        foreach (DialogLink l in linkList) {
            if (l.fromnodeID == id) {
                childlist.Add(getNodeFromId(l.toNodeId));
            }
        }		
        return childlist;		
    }
    
    /// <summary>
    /// Returns the first ROOT node in nodeList, so any later ROOT nodes are ignored.
    /// </summary>
    DialogNode findRoot() {
        foreach (DialogNode d in nodeList) {
            if (d.get_type() == dialognodetype.ROOT) {
                return d;
            }
        }
        
        Debug.LogError("NO ROOT FOUND IN TREE ");
        return null;
    }
    
    
    /// <summary>
    /// Variables are looked up by ID, not by position in varList.
    /// </summary>
    void setVarValue(int index, int value) {
         varMap v = findVarFromID(index);
        v.value = value;
    }
    
    public int getVarValue(int index) {
         varMap v = findVarFromID(index);
        return v.value;
    }
    
    varMap findVarFromName(string name) {
        foreach (varMap v in varList) 
        {
            if (v.vName == name)
            {
                return v;
            }
        }
        
        Debug.LogError("unfound var name ");
        return null;
    }
    
    varMap findVarFromID(int id) {
        foreach (varMap v in varList) 
        {
            if (v.ID == id)
            {
                return v;
            }
        }
        
        Debug.LogError("unfound var index: " + id + ", " + gameObject.name);
        return null;
    }

    /// <summary>
    /// Creates the list on first use so that callers always get a non-null list.
    /// </summary>
    public List<varMap> getVariables() {
        if (varList == null) {
            varList = new List<varMap>();
        }
    
        return varList;
    }
}
