/*
 * Keeps owned inventory items as bits of one int stored in PlayerPrefs, and shows the owned ones
 * page by page on a fixed row of 15 grid slots. EnableItem, DisableItem and ToggleItem change
 * ownership and save at once, and HaveItem answers queries from other code. Refresh rebuilds the
 * ordered list of owned slot indices and starts a coroutine that plays the slot tweens forward,
 * activates the slots for the current page, repositions the grid and plays the tweens in reverse.
 * SwitchPage runs the same coroutine for a neighbouring page, and the page-button state is raised
 * through DisablePageButtonEvent.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Collections;

public class InventoryMgr : SaveAbleClass 
{
    /// <summary>
    /// Set by the first instance to wake; later instances only log a warning.
    /// </summary>
    public static InventoryMgr Inst { get; private set; }

    public static event Action<bool, bool> DisablePageButtonEvent;
    
    /// <summary>
    /// Matches the scene's slot children inventoryitem0 to inventoryitem14, each holding a child
    /// button0 to button14.
    /// </summary>
    private const int MaxInventoryItems = 15;
    private const int ItemsPerPage = 6;
    
    /// <summary>
    /// Bit i is set when item i is owned.
    /// </summary>
    private int _inv;
    private string _keyString;
    private int _maxPageNum;
    
    private GameObject[] _invGameobjects;
    private TweenRotation[] _rotationTweens;
    private TweenScale[] _scaleTweens;
    
    private UIGrid _invGrid;

    private List<int> _activeItemList;
    private int _currentPage;
    
    private UILabel _descLabel;
    private float _tweenDuration;
    /// <summary>
    /// Zero-based index of the last page, set by Refresh; SwitchPage and DisablePageButtons compare
    /// _currentPage with it.
    /// </summary>
    private float _curMaxPage;
    
    #region MonoBehaviors
    
    void Awake () 
    {
        String currentLanguage = SmartLocalization.LanguageManager.Instance.defaultLanguage;

        if (Inst == null)
        {
            Debug.Log("instance created  " + GetType());
            Inst = this;
        }
        else
        {
            Debug.LogWarning("there can only be one instance of " + GetType());
        }
    
        // Must run before RegisterHoverCallBack, which reads the slot array filled here.
        InitGameobjects();
        RegisterHoverCallBack();
        _maxPageNum = 2 + Mathf.Clamp(3, 0, 1);
        _descLabel = GameObject.Find("Itemdescriptionlabel").GetComponent<UILabel>();
        _activeItemList = new List<int>();
    }

    void Start()
    {
        _currentPage = 0;
    }


    #endregion
    
    private void InitGameobjects()
    {
        GameObject invGrid = GameObject.Find("inventorygrid");

        _invGrid = invGrid.GetComponent<UIGrid>();
        
        _invGameobjects = new GameObject[MaxInventoryItems];
        _rotationTweens = new TweenRotation[MaxInventoryItems];
        _scaleTweens = new TweenScale[MaxInventoryItems];
        
        for (int i = 0; i < MaxInventoryItems; i++)
        {
            _invGameobjects[i] = invGrid.transform.Find("inventoryitem" + i).gameObject;
            _rotationTweens[i] = _invGameobjects[i].GetComponent<TweenRotation>();
            _scaleTweens[i] = _invGameobjects[i].GetComponent<TweenScale>();
        }

        // The first slot's tween duration is taken as the duration for all slots. It is used as
        // the page-switch wait and restored after being zeroed.
        _tweenDuration = _rotationTweens[0].duration;
    }
    
    private void RegisterHoverCallBack() 
    {
        for (int i = 0; i < MaxInventoryItems; i++)
        {
            UIEventListener.Get(_invGameobjects[i].transform.Find("button" + i).gameObject).onHover += HoverOnItemHandler;
        }
    }
    
    #region save_load
    
    public override void Save() 
    {
        _keyString = GameMgr.Inst.gamename + "_inventory";
        PlayerPrefs.SetInt(_keyString, _inv);        
    }
    
    public override void Load() 
    {
        _keyString = GameMgr.Inst.gamename + "_inventory";
        // A missing key reads as 0, which means no items owned.
        _inv = PlayerPrefs.GetInt(_keyString) ;
    }

    public override void Clear()
    {
        _keyString = GameMgr.Inst.gamename + "_inventory";
        PlayerPrefs.DeleteKey(_keyString);
        _inv = 0;
    }

    #endregion
    
    public void ToggleItem(int item) {
        if (InvalidIndex(item)) { return; }
        // Flips the bit. With _inv at 0, ToggleItem(3) gives 8, so HaveItem(3) is true, and a
        // second toggle gives 0 again.
        _inv ^= (1 << item);
        Save();
    }
    
    public void EnableItem(int item) {
        if (InvalidIndex(item)) { return; }
        _inv |= (1 << item);
        Save();
    }
    
    public void DisableItem(int item) {
        if (InvalidIndex(item)) { return; }
        _inv &= ~(1 << item);
        Save();
    }
    
    public bool HaveItem(int item) {
        if (InvalidIndex(item)) { return false; }
        return ((_inv & (1 << item)) > 0);
    }
    
    bool InvalidIndex(int num) {
        // Only 0 to 30 pass, so the shifts above never touch the sign bit.
        return (num < 0 || num > 30);
    }

    #region UpdateUI
    
    private void HoverOnItemHandler(GameObject go, bool isOver)
    {
        if (!isOver)
        {
            _descLabel.text = string.Empty;
            return;
        }
        
        // Drops the 6-letter "button" prefix, so "button12" looks up the key ITEM_DESC_12.
        var itemNumKey = go.name.Substring(6);  
        _descLabel.text = SmartLocalization.LanguageManager.Instance.GetTextValue("ITEM_DESC_" + itemNumKey) 
                          ?? "INVALID KEY (" + itemNumKey + ")";
    }
    
    /// <summary>
    /// Owned items may have changed while the inventory was closed, so the page is clamped to the
    /// new page count before the slots are redrawn.
    /// </summary>
    public void Refresh()
    {
        UpdateActiveItemList();
        _curMaxPage = GetCurrentMaxPages() - 1;
        _currentPage = Mathf.Clamp(_currentPage, 0, (int)_curMaxPage);
        StopAllCoroutines();
        StartCoroutine(UpdateCurrentPage(true));
    }

    public void SwitchPage(bool forward)
    {
        // At either end the call returns with no redraw.
        if (forward && _currentPage != _curMaxPage)
        {
            _currentPage++;
        }

        else if (!forward && _currentPage != 0)
        {
            _currentPage--;
        }

        else return;
        
        // Stopping any running page update first keeps two transitions from toggling the slots at
        // the same time.
        StopAllCoroutines();
        StartCoroutine(UpdateCurrentPage(false));
    }

    private int GetCurrentMaxPages()
    {
        if (_activeItemList.Count <= ItemsPerPage)
        {
            return 1;
        }
        
        // Whole pages plus one for any remainder: 13 items give 2 + 1 = 3 pages, and 12 give 2 + 0
        // = 2.
        return _activeItemList.Count / ItemsPerPage + Mathf.Clamp(_activeItemList.Count % ItemsPerPage, 0, 1);
    }

    private void SetTweenDurations(float val)
    {
        for (int i = 0; i < MaxInventoryItems; i++)
        {
            _rotationTweens[i].duration = val;
            _scaleTweens[i].duration = val;
        }
    }
    
    private IEnumerator UpdateCurrentPage(bool enteringInventory)
    {
        // The page buttons are updated before the tweens start, from the page number already set.
        DisablePageButtons();
        
        if (enteringInventory)
        {
            // Zero duration makes the forward tweens of the slots still shown finish at once when
            // the inventory opens.
            SetTweenDurations(0f);
            PlayTweens(false);
            yield return new WaitForEndOfFrame();
        }
        else
        {
            PlayTweens(false); 
            yield return new WaitForEndOfFrame();
            // On a page switch, the forward tweens run for the full duration before the slots are
            // swapped.
            yield return new WaitForSeconds(_tweenDuration);
        }
        
        // A slot is shown when its item's position in the owned list falls on this page. With
        // owned items 0, 2, 5, 7, 8, 9 and 11, page 1 covers positions 6 to 11, so only slot 11
        // appears.
        var pageStartIndex = _currentPage * ItemsPerPage;
        
        for (var i = 0; i < MaxInventoryItems; i++)
        {
            if (!_activeItemList.Contains(i))
            {
                NGUITools.SetActive(_invGameobjects[i], false);
                continue;
            }
            
            var index = _activeItemList.IndexOf(i);

            NGUITools.SetActive(_invGameobjects[i], 
                index >= pageStartIndex && index < pageStartIndex + ItemsPerPage);
        }
        
        _invGrid.Reposition();  
        
        if (enteringInventory)
        {
            SetTweenDurations(_tweenDuration);
            PlayTweens(true);
            // After the instant swap, the whole update runs again in switch mode, so the new page
            // plays its tweens forward and back again at full duration.
            yield return StartCoroutine(UpdateCurrentPage(false));
        }
        
        else
        {
            PlayTweens(true);
        }

    }

    private void DisablePageButtons()
    {
        if (DisablePageButtonEvent == null) return;
        var disablePrev = false;
        var disableNext = false;
        if (_currentPage == 0)
        {
            disablePrev = true;
        }
        if (_currentPage == _curMaxPage)
        {
            disableNext = true;
        }
        
        DisablePageButtonEvent(disablePrev, disableNext);
    }

    private void PlayTweens(bool entry)
    {
        for (var i = 0; i < MaxInventoryItems; i++)
        {
            // Inactive slots are skipped, so a call made before the swap tweens the previous
            // page's slots.
            if (!_invGameobjects[i].activeInHierarchy) continue;

            if (entry)
            {
                _scaleTweens[i].PlayReverse();
                _rotationTweens[i].PlayReverse();
            }

            else
            {
                _scaleTweens[i].PlayForward();
                _rotationTweens[i].PlayForward();
            }
        }

    }
    
    /// <summary>
    /// Slots are listed in ascending item order, and that order fixes which page each item falls
    /// on.
    /// </summary>
    private void UpdateActiveItemList()
    {
        _activeItemList.Clear();
        for (int i = 0; i < MaxInventoryItems; i++)
        {
            if (HaveItem(i))
            {
                _activeItemList.Add(i);
            }
        }
    }
    
    #endregion
}
