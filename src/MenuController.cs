/*
 * Drives a set of NGUI menu panels under this object. Every UIButton child sends its click to
 * StonebuttonHandler, which picks an action by button name and usually starts setMenu. setMenu
 * plays MenuDown, swaps the active panel, fills that panel's labels, plays MenuUp and only then
 * records the new panel in _menu. The shared _prompt tells the confirmation panel which question
 * to show and what its confirm and back buttons do. Video settings are edited as indexes and
 * applied only through the ApplySettings prompt, and the save list comes from GameMgr.Inst.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(Animation))] 
public class MenuController : MonoBehaviour {

	Animation _anim;

	/// <summary>
	/// Clip names in the Animation component; setMenu also uses them to look up each clip's length
	/// so it can wait for the animation to finish.
	/// </summary>
	string  _upclip, _downclip;

    GameObject _meowMusic,
               _menucredits,
               _menuhelp,
               _menuloadgame,
               _menuoptions,
               _menurestart,
               _menustart,
               _menuprompt,
               _menuvideo,
               _fullScreenOffText,
               _fullScreenOnText;

    UILabel _resolutionLabel,
            _qualityLabel,
            _fileSelectLabel,
            _promptLabel,
            _saveDateLabel;

    GameObject _helpPanel, _creditsPanel;
    /// <summary>
    /// Vertical offsets that the help and credits arrows move in steps of 0.2; -0.2 is the top of
    /// each range.
    /// </summary>
    float _helpPanelPos = -0.2f, _creditsPanelPos = -0.2f;

    /// <summary>
    /// _startResolutionIndex holds _resolutionIndex as it was when the video panel opened, so the
    /// back button can tell whether anything changed.
    /// </summary>
    int _resolutionIndex, _startResolutionIndex, _fileSelectIndex, _qualityIndex;

    string[] _resolutionArray, _qualitySettings;
    bool _isFullScreen;
    /// <summary>
    /// setMenu picks an entry by PromptState: Quit 0, Load 1, NewGame 2, Delete 3, ApplySettings 4.
    /// </summary>
    string[] _promptTexts = new string[]{
        "Do you really want to leave me?","Want to load this game?", "Want to start from scratch?",
        "Are you sure you want to delete this game?", "Apply setting changes?"
    };

    /// <summary>
    /// Set once a game is started or loaded; while it is true, back and cancel lead to the Restart
    /// panel instead of Start.
    /// </summary>
    bool _inGame;

	// contains the current menu panel this (controller) is showing
	Menu _menu;
    PromptState _prompt;

    enum PromptState {Quit=1, Load=2, NewGame=3, Delete=4, ApplySettings=5};

	enum Menu {
		Credits=1,
		Help=2,
		Loadgame=3,
		Options=4,
		Restart=5,
		Start=6,
		/// <summary>
		/// Nothing maps to no panel and makes setMenu slide the menu down and hide every panel.
		/// </summary>
		Nothing=7,
        /// <summary>
        /// Entry shows the Restart panel but skips the down animation in setMenu.
        /// </summary>
        Entry=8,
        Prompt=9,
        Video=10
	}
	
	void Awake() {
        // The MeowVillage child under AreaMusic; Start, OnMenuButtonClick and the prompt confirm
        // switch it on and off.
        _meowMusic=GameObject.Find("MusicandSound").transform.Find("AreaMusic/MeowVillage").gameObject;
	}

	void Start () {
        _meowMusic.SetActive(false);

        // Seeds the fullscreen toggle from the live screen state; SetupVideoMenu reseeds it each
        // time the video panel opens.
        _isFullScreen=Screen.fullScreen;
		//the Animation component of this gameobject will be given an alias
		// _anim is used in commands so we can work with the Animation component of this gameobject
		_anim = gameObject.GetComponent<Animation>();
			
		// Clips in the Animation component are given an alias so we can work with Animation clips 
		_upclip = "MenuUp";
		_downclip = "MenuDown";

        // Subscribes the buttons and caches the labels the panels write to, before the panel
        // references below are looked up.
        SetupMainMenuButtons();

        // Menu references
        
        _menucredits = transform.Find("MenuCredits").gameObject;
        checknull(_menucredits );


        _menuhelp = transform.Find("MenuHelp").gameObject;


        checknull(_menuhelp );

        _menuloadgame = transform.Find("MenuLoadgame").gameObject;
        checknull(_menuloadgame );

        _menuoptions = transform.Find("MenuOptions").gameObject;
        checknull(_menuoptions );

	    _menurestart = transform.Find("MenuRestart").gameObject;
        checknull(_menurestart );

       
        _menustart = transform.Find("MenuStart").gameObject;
        checknull(_menustart );


        _menuprompt = transform.Find("MenuPrompt").gameObject;
        checknull(_menustart );


        _menuvideo = transform.Find("MenuVideo").gameObject;
        checknull(_menuvideo );

        _helpPanel = transform.Find("MenuHelp/HelpClippingPanel/HelpContentPanel").gameObject;

        _creditsPanel = transform.Find("MenuCredits/CreditsClipPanel/CreditsContentPanel").gameObject;



        // _menu starts at 0, which is no Menu value, so the first setMenu call finds no old panel
        // to hide.
        hideAllMenus();

        // These names are indexed by the same number QualitySettings.GetQualityLevel returns,
        // which NextQualitySetting cycles through.
        _qualitySettings=QualitySettings.names;

        InputMgr.GotoMenuAction+=OnMenuButtonClick;
	}

    void OnDestroy() {
        InputMgr.GotoMenuAction-=OnMenuButtonClick;
    }



    /// <summary>
    /// start takes priority over entry. start reopens the Start panel and clears _inGame, entry
    /// opens Restart through Entry, and with both false the menu closes.
    /// </summary>
    void OnMenuButtonClick(bool entry, bool start) {

        if(start) {
            _meowMusic.SetActive(false);
            _anim.Play(_upclip);
            StartCoroutine(setMenu(Menu.Start));

            _inGame=false;
        } else if(entry) {
            _anim.Play(_upclip);
            StartCoroutine(setMenu(Menu.Entry));
            
        } else {
            StartCoroutine(setMenu(Menu.Nothing));
        }
    }

    void SetupMainMenuButtons() {
        string s=string.Empty;
        // get all buttons in Menu
        UIButton[] buttons=gameObject.GetComponentsInChildren<UIButton>(true);
        // The true argument includes buttons under inactive objects, so buttons on hidden panels
        // also get the click handler.
        foreach(UIButton b in buttons) {
            s+=b.gameObject.name+"#";
                        
            UIEventListener.Get(b.gameObject).onClick+=StonebuttonHandler;
        }

        Transform t=transform.Find("MenuLoadgame/Load_Fileselect/Fileselectlabel");
        checknull(t);
        _fileSelectLabel=t.GetComponent<UILabel>();

        t=transform.Find("MenuLoadgame/Load_Fileselect/Datelabel");
        checknull(t);
        _saveDateLabel=t.GetComponent<UILabel>();
        checknull(_saveDateLabel);

        t=transform.Find("MenuPrompt/Promptlabel");
        checknull(t);
        _promptLabel=t.GetComponent<UILabel>();

        checknull(_fileSelectLabel);

        t=transform.Find("MenuVideo/OPT_ResolutionSetting/Resolutionlabel");
        checknull(t);
        _resolutionLabel=t.GetComponent<UILabel>();
        checknull( _resolutionLabel);

        t=transform.Find("MenuVideo/OPT_QualitySetting/Qualitylabel");
        checknull(t);
        _qualityLabel=t.GetComponent<UILabel>();
        checknull( _qualityLabel);

        // Resolution list, current label and index come from GameMgr.Inst; both resolution arrows
        // cycle through this same array.
        _resolutionArray=GameMgr.Inst.resArray;
        _resolutionLabel.text=GameMgr.Inst.resolution;
        _resolutionIndex=GameMgr.Inst.resolutionIndex;

        t=transform.Find("MenuVideo/OPT_TogglebuttonFullscreen/MenutextOff");
        checknull(t);
        _fullScreenOffText=t.gameObject;
        checknull( _fullScreenOffText);

        t=transform.Find("MenuVideo/OPT_TogglebuttonFullscreen/MenutextOn");
        checknull(t);
        _fullScreenOnText=t.gameObject;
        checknull( _fullScreenOnText);
    }

    /// <summary>
    /// Dispatches on the clicked GameObject's name, so a button whose name matches no case only
    /// logs an error in the default branch.
    /// </summary>
    void StonebuttonHandler(GameObject g) {
        switch(g.name) {
            case "HELP_Backbutton":
                // Resets the scroll offset before leaving, so the next visit opens at the top.
                _helpPanelPos=-0.2f;
                SpringPosition.Begin(_helpPanel,new Vector3(0,_helpPanelPos,0),3);
                StartCoroutine(setMenu(Menu.Options));
                break;

            case "Credits_Backbutton":
                _creditsPanelPos=-0.2f;
                SpringPosition.Begin(_creditsPanel,new Vector3(0,_creditsPanelPos,0),3);
                StartCoroutine(setMenu(Menu.Options));
                break;

            case "Load_Backbutton":
                // Back leads to Restart during a game and to Start otherwise.
                StartCoroutine(setMenu(_inGame?Menu.Restart:Menu.Start));
                break;

            case "Load_Playbutton":
                // An empty label means there are no saves, so Play and Delete do nothing.
                if(_fileSelectLabel.text==string.Empty)
                    return;
                _prompt=PromptState.Load;
                StartCoroutine(setMenu(Menu.Prompt));
                break;

            case "Load_Deletebutton":
                if(_fileSelectLabel.text==string.Empty)
                    return;
                _prompt=PromptState.Delete;
                StartCoroutine(setMenu(Menu.Prompt));
                break;

            case "OPT_Backbutton":
                StartCoroutine(setMenu(_inGame?Menu.Restart:Menu.Start));
                break;

            case "OPT_Creditsbutton":
                StartCoroutine(setMenu(Menu.Credits));
                break;

            case "OPT_Helpbutton":
                StartCoroutine(setMenu(Menu.Help));
                break;

            case "OPT_Videobutton":
                StartCoroutine(setMenu(Menu.Video));
                break;

            case "VID_Backbutton":
                // Compares the edited resolution index, fullscreen flag and quality index with the
                // live values; any difference asks whether to apply before leaving.
                if(_startResolutionIndex!=_resolutionIndex  || 
                    _isFullScreen!=Screen.fullScreen ||
                    _qualityIndex!=QualitySettings.GetQualityLevel()) {

                    _prompt=PromptState.ApplySettings;
                    StartCoroutine(setMenu(Menu.Prompt));
                } else {
                    StartCoroutine(setMenu(Menu.Options));
                }
               
                break;

            case "RST_Loadgamebutton":
                StartCoroutine(setMenu(Menu.Loadgame));
                break;

            case "RST_Newgamebutton":
                _prompt=PromptState.NewGame;
                StartCoroutine(setMenu(Menu.Prompt));
                break;

            case "RST_Optionsbutton":
                StartCoroutine(setMenu(Menu.Options));
                break;

            case "RST_Quitbutton":
                _prompt=PromptState.Quit;
                StartCoroutine(setMenu(Menu.Prompt));
                break;

            case "RST_Resumegamebutton":
                InputMgr.Inst.ResumeGameButtonClickHandler();
                break;

            case "START_Newgamebutton":
                _prompt=PromptState.NewGame;
                StartCoroutine(setMenu(Menu.Prompt));
                break;

            case "START_Optionsbutton":
                StartCoroutine(setMenu(Menu.Options));
                break;

            case "START_Loadgamebutton":
                StartCoroutine(setMenu(Menu.Loadgame));
                break;

            case "START_Quitbutton":
                _prompt=PromptState.Quit;
                StartCoroutine(setMenu(Menu.Prompt));
                break;

            case "FileselectDownarrow":
                showNextSavedFile();
                break;

            case "FileselectUparrow":
                showPrevSavedFile();
                break;

            case "ResolutionDownarrow":
                showNextResolution();
                break;

            case "ResolutionUparrow":
                showPrevResolution();
                break;

            case "QualityUparrow":
                NextQualitySetting(false);
                break;

            case "QualityDownarrow":
                NextQualitySetting(true);
                break;

            case "OPT_TogglebuttonFullscreen":
                // Flips only the pending flag and its On/Off labels; the screen mode changes when
                // ApplySettings is confirmed.
                _isFullScreen=!_isFullScreen;
                _fullScreenOffText.SetActive(!_isFullScreen);
                _fullScreenOnText.SetActive(_isFullScreen);
                break;

            case "HelptextDownarrow":
                // Each press moves the help content by 0.2 with spring strength 3, clamped to the
                // range -0.2 to 8.8; about 45 presses from the top reach the bottom.
                _helpPanelPos+=0.2f;
                if(_helpPanelPos>8.8f) {
                    _helpPanelPos=8.8f;
                }

                SpringPosition.Begin(_helpPanel,new Vector3(0,_helpPanelPos,0),3);
                break;

            case "HelptextUparrow":
                _helpPanelPos-=0.2f;
                if(_helpPanelPos<-0.2f) {
                    _helpPanelPos=-0.2f;
                }

                SpringPosition.Begin(_helpPanel,new Vector3(0,_helpPanelPos,0),3);
                break;

            case "CreditsDownarrow":
                // Same stepping as the help text, but the limit is 36.2 for the longer credits.
                _creditsPanelPos+=0.2f;
                if(_creditsPanelPos>36.2f) {
                    _creditsPanelPos=36.2f;
                }
                SpringPosition.Begin(_creditsPanel,new Vector3(0,_creditsPanelPos,0),3);

                break;

            case "CreditsUparrow":
                _creditsPanelPos-=0.2f;
                if(_creditsPanelPos<-0.2f) {
                    _creditsPanelPos=-0.2f;
                }
                SpringPosition.Begin(_creditsPanel,new Vector3(0,_creditsPanelPos,0),3);
                break;

            case "PMT_Confirmbutton":
                switch(_prompt) {
                    case PromptState.Quit:
                        Application.Quit();
                        break;
                    case PromptState.NewGame:
                        
                        // Setting _inGame before closing means later back buttons lead to Restart.
                        _inGame=true;
                        GameMgr.Inst.CreateNewGame();
                        _meowMusic.SetActive(false);

                        StartCoroutine(setMenu(Menu.Nothing));
                        
                        break;
                    case PromptState.Load:
                        
                        // Load does not call setMenu; it switches the music on and hands over to
                        // InputMgr.Inst's resume handler.
                        GameMgr.Inst.LoadGameName(_fileSelectLabel.text);
                        _inGame=true;
                        _meowMusic.SetActive(true);

                        InputMgr.Inst.ResumeGameButtonClickHandler();
                        
                        break;
                    case PromptState.Delete:
                        
                        GameMgr.Inst.DeleteGame(_fileSelectLabel.text);
                        // Rebuilds the list after the delete, so the label moves to a remaining
                        // save or empties when none are left.
                        SetupSaveGameList();
                        
                        StartCoroutine(setMenu(Menu.Loadgame));
                        break;

                    case PromptState.ApplySettings:
                        // Resolution is reapplied only when the index or fullscreen flag differs;
                        // _resolutionIndex, chosen from GameMgr.Inst.resArray, is used here to
                        // index Screen.resolutions.
                        if(_startResolutionIndex!=_resolutionIndex  || _isFullScreen!=Screen.fullScreen) {

                            Resolution newRes=Screen.resolutions[_resolutionIndex];
                            Screen.SetResolution(newRes.width,newRes.height,_isFullScreen);
                        }
                        if(_qualityIndex!=QualitySettings.GetQualityLevel()) {
                            QualitySettings.SetQualityLevel(_qualityIndex);
                        }

                        StartCoroutine(setMenu(Menu.Options));
                        
                        break;
                }
                break;
            case "PMT_Backbutton":
                // Cancelling returns to the panel the prompt came from: Load and Delete go to
                // Loadgame, ApplySettings to Options without applying anything, and the rest to
                // Restart or Start.
                switch(_prompt) {
                    case PromptState.Quit:
                        StartCoroutine(setMenu(_inGame?Menu.Restart:Menu.Start));
                        break;

                    case PromptState.NewGame:
                        StartCoroutine(setMenu(_inGame?Menu.Restart:Menu.Start));
                        break;

                    case PromptState.Load:
                        
                        StartCoroutine(setMenu(Menu.Loadgame));
                        break;

                    case PromptState.Delete:
                        
                        StartCoroutine(setMenu(Menu.Loadgame));
                        break;

                    case PromptState.ApplySettings:
                        StartCoroutine(setMenu(Menu.Options));
                        break;

                    default:
                        StartCoroutine(setMenu(_inGame?Menu.Restart:Menu.Start));
                        break;

                }
                break;

            default:
                Debug.LogError("wierd case "+g.name);
                break;
        }
    }

	/// <summary>
	/// Entry and Restart share the _menurestart panel; Nothing and any other value, including the
	/// initial 0 of _menu, give null.
	/// </summary>
	GameObject mapMenuToGameObject(Menu m) {
		switch(m) {
			case Menu.Credits: return _menucredits;
			case Menu.Help: return _menuhelp;
			case Menu.Loadgame: return _menuloadgame;
			case Menu.Options: return _menuoptions;
            case Menu.Nothing: return null;
			case Menu.Restart: return _menurestart;
			case Menu.Start: return _menustart;
			case Menu.Entry: return _menurestart;
            case Menu.Prompt: return _menuprompt;
            case Menu.Video: return _menuvideo;

			default: return null;
		}
	}

	/// <summary>
	/// Used at startup and, through Nothing, after the down animation when the menu closes.
	/// </summary>
	void hideAllMenus() {
		
        NGUITools.SetActive(mapMenuToGameObject(Menu.Credits),false);
        NGUITools.SetActive(mapMenuToGameObject(Menu.Help),false);
        NGUITools.SetActive(mapMenuToGameObject(Menu.Loadgame),false);
        NGUITools.SetActive(mapMenuToGameObject(Menu.Options),false);
        NGUITools.SetActive(mapMenuToGameObject(Menu.Restart),false);
        NGUITools.SetActive(mapMenuToGameObject(Menu.Start),false);
        NGUITools.SetActive(mapMenuToGameObject(Menu.Prompt),false);
        NGUITools.SetActive(mapMenuToGameObject(Menu.Video),false);

	}

	/// <summary>
	/// Callers start this coroutine and do not wait for it. _menu changes only after the up
	/// animation ends, so a second call during a transition still sees the old panel as current.
	/// </summary>
	IEnumerator setMenu(Menu m) {

		// get out of a menu using the Nothing option
		if(m == Menu.Nothing) {

			_anim.Play(_downclip);
			_menu = Menu.Nothing;
			// Indexing _anim by clip name gives its AnimationState, whose length is the clip
			// duration in seconds, so the panels are hidden only after the down clip ends.
			yield return new WaitForSeconds( _anim[_downclip].length);
			hideAllMenus();
			yield break;
		}
		
		// if m is the same menu panel we already have, do nothing!
		if( m != _menu) {
            if(m!=Menu.Entry) {
                _anim.Play(_downclip);
                // Waits a frame after Play and then the clip's full length before swapping panels.
                yield return new WaitForEndOfFrame();
                yield return new WaitForSeconds(_anim[_downclip].length);
            }
			

			// just to make sure just hide it
			GameObject oldG=mapMenuToGameObject(_menu);
			if(oldG!=null) {
                NGUITools.SetActive(mapMenuToGameObject(_menu) , false);
			}
			// get the new menu object from the enum
			GameObject g = mapMenuToGameObject(m);
			// make sure we get a menu game object!
			if(g!=null) {
                NGUITools.SetActive(g,true);
			}

            // The Loadgame and Video panels reload their labels every time they open, so they show
            // the saves and screen settings of that moment.
            if(m==Menu.Loadgame) {
                SetupSaveGameList();

            }else if(m==Menu.Video){
                SetupVideoMenu();

            }else if(m==Menu.Prompt) {
                switch(_prompt) {

                    case PromptState.Quit:
                        _promptLabel.text=_promptTexts[0];
                        break;
                    case PromptState.Load:
                        _promptLabel.text=_promptTexts[1];
                        break;
                    case PromptState.NewGame:
                        _promptLabel.text=_promptTexts[2];
                        break;
                    case PromptState.Delete:
                        _promptLabel.text=_promptTexts[3];
                        break;
                    case PromptState.ApplySettings:
                        _promptLabel.text=_promptTexts[4];
                        break;
                }
            }
            						
			// next play the UP animation
			_anim.Play(_upclip);
			yield return new WaitForEndOfFrame();
			yield return new WaitForSeconds(_anim[_upclip].length);

			_menu=m;

		} else {
			// Asking for the panel that is already current plays nothing and just waits one frame.
			yield return null;
		}
	}

    void SetupVideoMenu() {
        _resolutionLabel.text=GameMgr.Inst.resolution;
        // Finds the current resolution label in the list; if nothing matches, _resolutionIndex
        // keeps its old value, and if an entry appears twice the last match wins.
        for(int i=0;i<_resolutionArray.Length;i++) {
            if(_resolutionArray[i]==_resolutionLabel.text) {
                _resolutionIndex=i;
            }
        }

        _qualityIndex=QualitySettings.GetQualityLevel();
        _qualityLabel.text=_qualitySettings[_qualityIndex];

        // Taken after the lookup, so VID_Backbutton compares edits with the settings in force when
        // the panel opened.
        _startResolutionIndex=_resolutionIndex;

        _isFullScreen=Screen.fullScreen;

        _fullScreenOffText.SetActive(!_isFullScreen);
        _fullScreenOnText.SetActive(_isFullScreen);


    }

    void SetupSaveGameList() {

        string[] names;
        names=GameMgr.Inst.saveGameNamesArray;

        // Defaults to the first save; the loop below moves to the entry named by RecentGameName if
        // it exists, and to the last such entry if it appears more than once.
        _fileSelectIndex=0;

        // With no saves both labels are emptied, which Load_Playbutton and Load_Deletebutton treat
        // as nothing selected.
        if(names.Length==0) {
            _fileSelectLabel.text=string.Empty;
            _saveDateLabel.text=string.Empty;
        } else {

            string recentGame= GameMgr.Inst.RecentGameName;
            if(recentGame!=string.Empty) {
                for(int i=0;i<names.Length;i++) {
                    if(names[i]==recentGame) {
                        _fileSelectIndex=i;
                    }
                }
            }

            string gameToLoad=names[_fileSelectIndex];

            _fileSelectLabel.text=gameToLoad;
            _saveDateLabel.text=GameMgr.Inst.GetSaveTime(gameToLoad);
        }

    }

    void checknull(object o) {
    }

    void showNextSavedFile() {
        string[] names=GameMgr.Inst.saveGameNamesArray;
        if(names.Length==0) {
            _fileSelectLabel.text=string.Empty;
            return;
        }

        // Wraps around: with 3 saves, index 2 becomes 0 on the next press, and showPrevSavedFile
        // takes 0 back to 2.
        _fileSelectIndex++;
        if(_fileSelectIndex>names.Length-1) {
            _fileSelectIndex=0;
        }
        string gameToLoad=names[_fileSelectIndex];

        _fileSelectLabel.text=gameToLoad;
        _saveDateLabel.text=GameMgr.Inst.GetSaveTime(gameToLoad);
    }

    void showPrevSavedFile() {
        string[] names=GameMgr.Inst.saveGameNamesArray;
        if(names.Length==0) {
            _fileSelectLabel.text=string.Empty;
            return;
        }

        _fileSelectIndex--;
        if(_fileSelectIndex<0) {
            _fileSelectIndex=names.Length-1;
        }
        string gameToLoad=names[_fileSelectIndex];

        _fileSelectLabel.text=gameToLoad;
        _saveDateLabel.text=GameMgr.Inst.GetSaveTime(gameToLoad);
    }

    void showNextResolution() {
        // Wraps like the save list; with 4 entries, index 3 becomes 0.
        _resolutionIndex++;
        if(_resolutionIndex>_resolutionArray.Length-1) {
            _resolutionIndex=0;
        }

        _resolutionLabel.text=_resolutionArray[_resolutionIndex];
    }

    void showPrevResolution() {
        _resolutionIndex--;
        if(_resolutionIndex<0) {
            _resolutionIndex=_resolutionArray.Length-1;
        }

        _resolutionLabel.text=_resolutionArray[_resolutionIndex];
    }

    void NextQualitySetting(bool forward) {
        // QualityDownarrow passes true. The index wraps at both ends of QualitySettings.names, and
        // only the label changes until ApplySettings is confirmed.
        if(forward) {
            _qualityIndex++;
            if(_qualityIndex>_qualitySettings.Length-1) {
                _qualityIndex=0;
            }
            _qualityLabel.text=_qualitySettings[_qualityIndex];
        } else {
            _qualityIndex--;
            if(_qualityIndex<0) {
                _qualityIndex=_qualitySettings.Length-1;
            }
            _qualityLabel.text=_qualitySettings[_qualityIndex];
        }
        
    }
}
