/*
 * Turns mouse, keyboard and scroll input into game-state changes and broadcasts them through
 * static events for other components to act on. Update dispatches on the current InputState to
 * per-state handlers. The Normal and Zoomed handler raycasts clicks to sort them by layer, then
 * sends walk targets, opens the inventory or locks onto an interactive object; scroll and arrow
 * input switch between Normal, Zoomed and Overview and drive camera rotation. Handlers for other
 * managers' events overwrite the state, often saving the previous one in _lastinputstate so it can
 * be restored later. Most state changes restart UpdateMenuButton, which shows or hides the menu
 * button once any running button tween has finished.
 */
using UnityEngine;
using System.Collections;
using System;
 
/// <summary>
/// Scene-wide input controller reached through Inst; Awake finds UI objects by name and subscribes
/// to other classes' static events, and OnDestroy removes those static subscriptions.
/// </summary>
public class InputMgr : MonoBehaviour
{
	/// <summary>
	/// Prefab instantiated once in Awake as the walk-destination marker; the layer it has when
	/// instantiated is recorded as NormalLayer.
	/// </summary>
	public GameObject MarkerObject;

	private MarkerController _markercontroller;
	private Transform _markerInstance;
	private Camera _maincam;

	private int _groundLayerNum;
	private int _playerLayerNum;
	private int _npcLayerNum;
	private int _mapLayerNum;
	private int _npcInteriorLayerNum;
	/// <summary>
	/// Raycast mask for GetClick, one bit per layer index; for example, layer 8 contributes 1
	/// &lt;&lt; 8 = 256.
	/// </summary>
	private int _clickMask;

	/// <summary>
	/// Selects the per-frame handler in Update; _lastinputstate holds the state to return to after
	/// the inventory, the menu or a dialog.
	/// </summary>
	private InputState _inputstate;
	private InputState _lastinputstate;
	/// <summary>
	/// Character movement state; UpdateMenuButton shows the menu button only when this is
	/// NotMoving.
	/// </summary>
	private NavState _navState;
	/// <summary>
	/// Layer under the pointer when the left button went down; a short click acts only if the
	/// release hits the same layer.
	/// </summary>
	private Clicklayer _lastclickLayer;

	/// <summary>
	/// Real time of the left press; compared against 0.7 s to tell a click from a hold.
	/// </summary>
	private float _mdownTime;
	/// <summary>
	/// Time the right button went down while the left was held or keyboard rotation was active;
	/// reset to 0 on right release.
	/// </summary>
	private float _bothButtonsDownTime;
	/// <summary>
	/// Pointer position at the last press; mouse-rotation deltas are measured from it.
	/// </summary>
	private Vector3 _mdownPos;
	private GameObject _inventoryGameObject;
	private UIPlayTween _scrapbookTween;
	private UIPlayTween _inventoryTween;
	private TweenPosition _invCloseBtnTween;
	private TweenPosition _menuBtnTween;
	private TweenPosition _leftArrowTween;
	private TweenPosition _rightArrowTween;
	private GameObject _menuButtonGameObject;
	GameObject _inventoryCloseBtnGo;
	/// <summary>
	/// Map sphere under the pointer at the left press in Overview; a teleport needs the release on
	/// the same sphere.
	/// </summary>
	private MapSphere _mapSphere;
	private bool _lmbIsDown = false;
	/// <summary>
	/// Guards UpdateMenuButton against starting a new tween before the current one ends; the button
	/// starts hidden.
	/// </summary>
	private bool _menuButtonIsAnimating = false;
	private bool _menuButtonIsHidden = true;

	private bool _isMultiTouching = false;
	private float _multitouchstartDist;
	private float _scrollWheelEmulate;


	
	// all the statuses after the intro animation
	public enum InputState
	{
		Normal=1,
		Zoomed=2,
		ShowInventory=3,
		InDialog=4,
		Overview=5,
		Notification=6,
		MenuLook=7,
		Teleporting=8,
		PlayIntro=9,
		CreditsDone=10,
	}

	// all interactive statuses. this class instances the active status
	private enum NavState
	{
		Normal=0,
		LockedOnTarget=1,
		NotMoving=2,
	}

	// this class tells weather or not a clickobject is part of ground or the interactive layer
	// or if it is an undefined object
	public enum Clicklayer
	{
		Player=0,
		Ground=1,
		Npc=2,
		Undefined=3,
		Map=4,
		
	}

	/// <summary>
	/// Set in Awake only when the marker was created; otherwise both stay at the int default of 0.
	/// </summary>
	public static int Hiddenlayer { get; private set; }
	public static int NormalLayer { get; private set; }
	/// <summary>
	/// The first instance to run Awake; later instances log a warning but keep running.
	/// </summary>
	public static InputMgr Inst { get; private set; }
	
	// manipulator constants and actions
	
	static public event Action<ClickData, bool> GotoTargetAction;
	static public event Action<InputState> SetStateAction;
	static public event Action<Vector3, Quaternion> TeleportAction;
	/// <summary>
	/// The first argument is true on entering the menu and false on leaving; the second is
	/// _firstMenuEntry on entry and false on exit.
	/// </summary>
	static public event Action<bool, bool> GotoMenuAction;
	/// <summary>
	/// Raised with true while both mouse buttons are held past 0.7 s, and with false on releases,
	/// menu entry and dialog entry.
	/// </summary>
	static public event Action<bool> HiliteActiveObjectsAction;
	static public event Action UserDialogClickEvent;
	static public event Action UserNotificationClickEvent;

	/// <summary>
	/// Camera manipulation with Start, Update and End phases; mouse rotation sends the pointer
	/// offset from the press, and keyboard rotation sends a fixed ±KeyboardRotateSpeed x step each
	/// frame.
	/// </summary>
	static public event Action<ManipulatorState, Vector3, UpdateType> SetManipulatorAction;
	
	/// <summary>
	/// Seconds after leaving Zoomed during which scrolling out cannot open the Overview map.
	/// </summary>
	public float MapCooldownAfterZoomOut = 1f;
	public float KeyboardRotateSpeed = 1f;
	[HideInInspector]
	public float ShowMapCooldown = 1f;
	[HideInInspector]
	public float HideMapCooldown = 1f;
	[HideInInspector]
	public float MenuExitDelay = 1f;

	/// <summary>
	/// Cleared by LockScroll and LockMap for their delays; _canSendClick is cleared by
	/// HoldMoveDelay.
	/// </summary>
	private bool _allowScroll = true;
	private bool _canGoToMap = true;
	private bool _firstMenuEntry = true;
	private bool _canSendClick = true;
	
	public enum UpdateType {Start, Update, End};
	public enum ManipulatorState { Nothing, Rotating, KeyboardRotating, Zooming };
	/// <summary>
	/// KeyboardRotating is internal only; listeners receive Rotating for keyboard rotation and
	/// Nothing with End.
	/// </summary>
	private ManipulatorState _manipulateState = ManipulatorState.Nothing;
	private UpdateType _updateType;

	void Awake()
	{
		_inputstate = InputState.Normal;
		_navState = NavState.NotMoving;

		if (Inst == null) {
			Inst = this;
		} else {
			Debug.LogWarning ("there can only be one instance of " + GetType ());
		}

		// Cached main camera; both raycast helpers build their rays from it.
		_maincam = Camera.main;

		_groundLayerNum =  LayerMask.NameToLayer("Ground");
		_playerLayerNum =  LayerMask.NameToLayer("Player");
		_npcLayerNum =  LayerMask.NameToLayer("NPCLayer");
		_mapLayerNum =  LayerMask.NameToLayer("mapLayer");
		_npcInteriorLayerNum =  LayerMask.NameToLayer("NPCLayerInteriors");
		_clickMask = (1 << _groundLayerNum) | (1 << _playerLayerNum) | (1 << _npcLayerNum) | (1 << _mapLayerNum) | (1 << _npcInteriorLayerNum) | (1 << LayerMask.NameToLayer("UILayer"));
		
		//create Marker
		var marker = Instantiate(MarkerObject, new Vector3(0f, 100f, 0f), Quaternion.identity) as GameObject;
		// If instantiation fails, the marker fields stay null and the layer properties keep their
		// defaults.
		if (marker!=null)
		{
			_markerInstance = marker.transform;
			_markercontroller = marker.GetComponentInChildren<MarkerController>();
			// The marker starts at y=100 on Hiddenlayer and is moved to NormalLayer on its first
			// ground click or held walk.
			Hiddenlayer = LayerMask.NameToLayer("Invisible");
			NormalLayer = marker.layer;
			marker.layer = Hiddenlayer;
		}


		// Every inventory-related button routes to InventoryBtnHandler, which branches on the
		// object's name, so these objects must keep these names.
		_inventoryCloseBtnGo = GameObject.Find("inventory_close_btn");
		UIEventListener.Get(_inventoryCloseBtnGo).onClick += InventoryBtnHandler;
		_invCloseBtnTween = _inventoryCloseBtnGo.GetComponent<TweenPosition>();
		GameObject scrapgo=GameObject.Find ("scrapbook_btn");
		UIEventListener.Get (scrapgo).onClick += InventoryBtnHandler;
		_scrapbookTween = scrapgo.GetComponent<UIPlayTween>();
		GameObject leftarrgo = GameObject.Find ("Inventoryarrowleft");
		GameObject rightarrgo = GameObject.Find ("Inventoryarrowright");
		_leftArrowTween = leftarrgo.GetComponent<TweenPosition> ();
		_rightArrowTween = rightarrgo.GetComponent<TweenPosition> ();
		UIEventListener.Get(leftarrgo).onClick += InventoryBtnHandler;
		UIEventListener.Get(rightarrgo).onClick += InventoryBtnHandler;
		
		GameObject scrapclosego = GameObject.Find("scrap_close_btn");
		if(scrapclosego!=null)
		{
			UIEventListener.Get(scrapclosego).onClick += InventoryBtnHandler;
			
		}
		
		_inventoryGameObject = GameObject.Find("Inventory_Root");
		if (_inventoryGameObject != null) 
		{
			_inventoryTween = _inventoryGameObject.GetComponent<UIPlayTween>();
			// The inventory starts inactive; OpenInventory reactivates it.
			NGUITools.SetActive(_inventoryGameObject, false);
		}
		
		// One handler serves both character interaction and dialog exit, because both events carry
		// the same arguments.
		KyaraController.interactWithObject += interactWithObjectHandler;
		DialogMgr.exitdialogEvent += interactWithObjectHandler;
		KyaraController.telePortDoneAction += teleportDoneActionHandler;
		GameMgr.restartEvent += restartEventHandler;
		MainCameraAnimationController.IntroDoneEvent += introDoneEventHandler;
		
		UINotifications.DisplayNotificationAction += OnDisplayNotification;
		UINotifications.NotificationOverAction += OnNotificationOver;
		InventoryMgr.DisablePageButtonEvent += OnDisablePageButton;
		EndGame.EndGameEvent += OnEndGameEvent;
		MainCameraAnimationController.CreditsDoneEvent += CreditsDoneHandler;
		KyaraController.ArrivedAtTarget += ArrivedAtTargetHandler;

		_menuButtonGameObject = GameObject.Find("MenuButton");
		_menuBtnTween = _menuButtonGameObject.GetComponent<TweenPosition>();
		
		GameObject uiCamera = GameObject.Find("UICamera");
		Camera uicam = uiCamera.GetComponent<Camera>();
		
		UIEventListener.Get(_menuButtonGameObject).onClick += MenuButtonClickHandler;
	}

	void Start()
	{
		// Enters the menu at startup through the same path as a click; Awake left the state Normal
		// and NotMoving, so the guards pass and GotoMenuAction gets (true, true).
		MenuButtonClickHandler(null);
	}
	
	void CheckNull(object o)
	{
		
	}

	void OnDestroy()
	{
		KyaraController.interactWithObject -= interactWithObjectHandler;
		DialogMgr.exitdialogEvent -= interactWithObjectHandler;
		KyaraController.telePortDoneAction -= teleportDoneActionHandler;
		GameMgr.restartEvent -= restartEventHandler;
		MainCameraAnimationController.IntroDoneEvent -= introDoneEventHandler;
		
		UINotifications.DisplayNotificationAction -= OnDisplayNotification;
		UINotifications.NotificationOverAction -= OnNotificationOver;
		InventoryMgr.DisablePageButtonEvent -= OnDisablePageButton;
		EndGame.EndGameEvent -= OnEndGameEvent;
		MainCameraAnimationController.CreditsDoneEvent -= CreditsDoneHandler;
		KyaraController.ArrivedAtTarget -= ArrivedAtTargetHandler;
	}
	
	/// <summary>
	/// Close restores the state OpenInventory saved; notifications shown over the inventory leave
	/// that saved value alone. Scrapbook refreshes tasks, and the arrows switch pages.
	/// </summary>
	private void InventoryBtnHandler(GameObject go)
	{
		if (go.name == "inventory_close_btn") 
		{
			_inputstate = _lastinputstate;
			_inventoryTween.Play(false);
			// Stopped and started by name, so a newer request replaces one still waiting on a
			// tween; StopCoroutine(string) affects only coroutines started by name.
			StopCoroutine("UpdateMenuButton");
			StartCoroutine("UpdateMenuButton");
		}
		if (go.name == "scrapbook_btn")
		{
			TaskMgr.inst.Refresh();
		}
		if (go.name == "Inventoryarrowleft")
		{
			InventoryMgr.Inst.SwitchPage(false);
		}
		if (go.name == "Inventoryarrowright")
		{
			InventoryMgr.Inst.SwitchPage(true);
		}
	}

	/// <summary>
	/// Update keeps running the old state's handler (none for MenuLook) until the delay ends, then
	/// the state is set and broadcast.
	/// </summary>
	private IEnumerator SetStateDelayed(InputState istate, float delaytime = 0.1f)
	{
		yield return new WaitForSeconds(delaytime);
		_inputstate = istate;
		if (SetStateAction != null)
		{
			SetStateAction(_inputstate);
		}
	}

	/// <summary>
	/// Acts only from the menu; the camera is told to leave immediately, while the saved state
	/// returns after MenuExitDelay.
	/// </summary>
	public void ResumeGameButtonClickHandler()
	{
		if (_inputstate != InputState.MenuLook) return;
		StartCoroutine(DelayedMenuButton());
		StartCoroutine(SetStateDelayed(_lastinputstate, MenuExitDelay));
		
		if (GotoMenuAction != null)
		{
			GotoMenuAction(false, false);
		}
	}

	/// <summary>
	/// UpdateMenuButton treats CreditsDone like Normal, so the button can reappear; clicking it
	/// then goes through the first-entry path.
	/// </summary>
	private void CreditsDoneHandler()
	{
		_inputstate = InputState.CreditsDone;
		_navState = NavState.NotMoving;
		StopCoroutine("UpdateMenuButton");
		StartCoroutine("UpdateMenuButton");
	}
	private void ArrivedAtTargetHandler()
	{
		_navState = NavState.NotMoving;
		StopCoroutine("UpdateMenuButton");
		StartCoroutine("UpdateMenuButton");
	}

	/// <summary>
	/// Ignored in the menu, notifications or dialogs, and while the character moves or is locked on
	/// a target.
	/// </summary>
	public void MenuButtonClickHandler(GameObject g)
	{
		if (_inputstate == InputState.MenuLook) return;
		if (_inputstate == InputState.Notification) return;
		if (_inputstate == InputState.InDialog) return;
		if (_navState != NavState.NotMoving) return;
 
		_lastinputstate = _inputstate;
		// After the credits, leaving the menu returns to Normal and the entry counts as a first
		// entry again.
		if (_inputstate == InputState.CreditsDone)
		{
			_firstMenuEntry = true;
			_lastinputstate = InputState.Normal;
		}
		_inputstate = InputState.MenuLook;
		
		if (HiliteActiveObjectsAction != null)
		{
			HiliteActiveObjectsAction(false);
		}
		StopCoroutine("UpdateMenuButton");
		StartCoroutine("UpdateMenuButton");
		if (SetStateAction != null)
		{
			SetStateAction(_inputstate);
		}
		if (GotoMenuAction != null)
		{
			GotoMenuAction(true, _firstMenuEntry);
		}
		// Cleared after sending, so only the first entry after startup or after the credits is
		// flagged.
		_firstMenuEntry = false;
	}
	
	/// <summary>
	/// Game end switches to Notification, which hides the menu button and routes clicks to
	/// UserNotificationClickEvent.
	/// </summary>
	private void OnEndGameEvent()
	{
		_inputstate = InputState.Notification;
		StopCoroutine("UpdateMenuButton");
		StartCoroutine("UpdateMenuButton");
	}
	
	private void OnDisablePageButton(bool left, bool right)
	{
		// A disabled side plays its arrow tween in reverse; for example, left = true calls
		// Play(false) on the left arrow.
		_leftArrowTween.Play(!left);
		_rightArrowTween.Play(!right);
	}
	

	/// <summary>
	/// Saves the current state for later, though OnNotificationOver picks Normal or InDialog from
	/// DialogMgr.Active, not from this saved value. Over the inventory the state saved by
	/// OpenInventory is kept for the close button.
	/// </summary>
	private void OnDisplayNotification()
	{
		if (_inputstate != InputState.ShowInventory)
		{
			_lastinputstate = _inputstate;
		}
		_inputstate = InputState.Notification;
	}

	private void OnNotificationOver(int num)
	{
		// Picks the next state from DialogMgr.Active, so a notification raised over the inventory
		// ends in Normal or InDialog.
		if (DialogMgr.Active)
		{
			_inputstate = InputState.InDialog;
		}
		else
		{
			_inputstate = InputState.Normal;			
			_navState = NavState.NotMoving;
			StopCoroutine("UpdateMenuButton");
			StartCoroutine("UpdateMenuButton");
		}
	}

	private void introDoneEventHandler()
	{
		_inputstate = InputState.Normal;
		_navState = NavState.NotMoving;
		StopCoroutine("UpdateMenuButton");
		StartCoroutine("UpdateMenuButton");
		// Opening the inventory right away saves Normal as the state its close button restores.
		OpenInventory();
		TaskMgr.inst.Refresh();
		
		_scrapbookTween.Play(true);
	}
	
	private void teleportDoneActionHandler()
	{
		// Ends the Teleporting state set by HandleOverViewState, which has no Update handler.
		_inputstate = InputState.Normal;
		if (SetStateAction != null)
		{
			SetStateAction(_inputstate);
		}
	}
	
	private void interactWithObjectHandler(bool isInDialog, InterActObject iao, Vector3 kyarapos)
	{
		// Interactions during a notification change nothing; OnNotificationOver decides the state
		// afterwards.
		if (_inputstate == InputState.Notification) return;
		if (isInDialog)
		{
			// The guard stops repeated dialog entries from overwriting the saved state with
			// InDialog.
			if (_inputstate != InputState.InDialog)
			{
				_lastinputstate = _inputstate;
			}
			_inputstate = InputState.InDialog;
			if (HiliteActiveObjectsAction != null)
			{
				HiliteActiveObjectsAction(false);
			}
			StopCoroutine("UpdateMenuButton");
			StartCoroutine("UpdateMenuButton");
			_navState = NavState.Normal;
		}
		else
		{
			
			// Returns to the state before the dialog, falling back to Normal if that was also
			// InDialog.
			_inputstate = _lastinputstate != InputState.InDialog ? _lastinputstate : InputState.Normal;
			_navState = NavState.NotMoving;
			StopCoroutine("UpdateMenuButton");
			StartCoroutine("UpdateMenuButton");
		}
	}
	
	private void restartEventHandler()
	{
		// PlayIntro has no Update case, so world input is ignored until introDoneEventHandler
		// runs.
		_inputstate = InputState.PlayIntro;
	}
	
	/// <summary>
	/// Raycasts up to 999 units against the map layer only; returns null on a miss or when the hit
	/// has no MapSphere.
	/// </summary>
	private MapSphere GetClickedSphere( )
	{
		Ray ray = _maincam.ScreenPointToRay( Input.mousePosition );
		
		RaycastHit hit;
		if (Physics.Raycast(ray, out hit, 999f, (1 << _mapLayerNum))) 
		{
			GameObject picked = hit.transform.gameObject;
			MapSphere ms = picked.GetComponent<MapSphere>();
			if (ms != null )
			{
				return ms;
			}
			else
			{
				return null;
			}
		}
		else
		{
			return null;
		}
	}
	
	/// <summary>
	/// The nearest hit decides the result, so a UILayer object in front of the world returns
	/// Undefined and blocks clicks behind it.
	/// </summary>
	private ClickData GetClick( )
	{
		Ray ray = _maincam.ScreenPointToRay( Input.mousePosition );
		
		RaycastHit hit;
		ClickData click = new ClickData();
		if (Physics.Raycast(ray, out hit, 999f, _clickMask)) 
		{
			
			GameObject picked = hit.transform.gameObject;
			int layerNum = picked.layer;
			
			if (layerNum == _groundLayerNum)
			{
				click.ClickLayer = Clicklayer.Ground;
				click.HitPoint = hit.point;
				
				return click;
			}
			
			// An object without InterActObject becomes Undefined; one without a dialog falls
			// through the later layer checks and also ends as Undefined.
			if (layerNum == _npcLayerNum || layerNum == _npcInteriorLayerNum)
			{
				click.ClickLayer = Clicklayer.Npc;
				InterActObject iao = picked.GetComponent<InterActObject>();
				if (iao == null)
				{
					click.ClickLayer = Clicklayer.Undefined;					
					return click;
				}
				if (iao.hasDialog)
				{
					click.IAObject = iao;
					// The target is the object's dialog point rather than the ray hit, with its
					// forward vector for facing.
					click.HitPoint = iao.getDialogPointCoords();
					click.LookTargetForwardVec = picked.transform.forward;
					return click;
				}
				else
				{
					click.ClickLayer = Clicklayer.Undefined;
				}
			}

			// Player and Map clicks set no hit point.
			if (layerNum == _playerLayerNum)
			{
				click.ClickLayer = Clicklayer.Player;
				return click;
			}
			if (layerNum == _mapLayerNum)
			{
				click.ClickLayer = Clicklayer.Map;
				return click;
			}
			click.ClickLayer = Clicklayer.Undefined;
			return click;
							
		}
		else
		{
			click.ClickLayer = Clicklayer.Undefined;	
			return click;
		}
	}

	/// <summary>
	/// Runs for Normal and Zoomed. In order: right-button rotation, the left-button click and hold
	/// walk, vertical-axis zoom, arrow-key rotation, then the scroll wheel.
	/// </summary>
	void HandleNormalState()
	{
		if (Input.GetMouseButtonDown(1))
		{
			// Mouse rotation starts only if the left button is up and keyboard rotation is off;
			// otherwise the time is kept for the two-button highlight check.
			if (!_lmbIsDown && _manipulateState != ManipulatorState.KeyboardRotating)
			{
				_mdownPos = Input.mousePosition;
				_manipulateState = ManipulatorState.Rotating;
				if (SetManipulatorAction != null)
				{
					SetManipulatorAction(_manipulateState, Vector3.zero, UpdateType.Start);
				}
			}
			else
			{
				_bothButtonsDownTime = Time.realtimeSinceStartup;
			}
		}
		else
		{
			if (Input.GetMouseButtonUp(1))
			{
				_bothButtonsDownTime = 0;
				_manipulateState = ManipulatorState.Nothing;
				if (SetManipulatorAction != null)
				{
					SetManipulatorAction(_manipulateState, Vector3.zero, UpdateType.End);
				}
				if (HiliteActiveObjectsAction != null)
				{
					HiliteActiveObjectsAction(false);
				}
			
			}
		}
		if (_manipulateState == ManipulatorState.Rotating)
		{
			// Pressing the left button during mouse rotation ends the rotation.
			if (_lmbIsDown)
			{
				_manipulateState = ManipulatorState.Nothing;
				if (SetManipulatorAction != null)
				{
					SetManipulatorAction(_manipulateState, Vector3.zero, UpdateType.End);
				}
			}
			else
			{
				if (SetManipulatorAction != null)
				{
					SetManipulatorAction(_manipulateState, Input.mousePosition-_mdownPos, UpdateType.Update);
				}
			}
		}

		if( Input.GetMouseButtonDown(0))
		{
			_mdownTime = Time.realtimeSinceStartup;
			_mdownPos = Input.mousePosition;
			_lmbIsDown = true;
			_lastclickLayer = GetClick().ClickLayer;
			
			_canSendClick = true;
			// A fresh press re-enables hold walking at once instead of waiting out the 0.5 s
			// delay. Returning skips scroll and arrow handling for this frame.
			StopCoroutine("HoldMoveDelay");
			return;
		}
		else
		{
			
			if (Input.GetMouseButtonUp(0))
			{
				_lmbIsDown = false;
				if (HiliteActiveObjectsAction != null)
				{
					HiliteActiveObjectsAction(false);
				}
				// Example: a press at 10.0 s and release at 10.5 s gives 0.5 < 0.7, so it counts
				// as a click; a release at 10.8 s does not, since the hold path handled it.
				if (Time.realtimeSinceStartup-_mdownTime < 0.7f)
				{
					// nur ausgeben wenn kurzer Tastendruck und wir nicht im Dialog sind
					ClickData click = GetClick();
					if (click.ClickLayer == _lastclickLayer)
					{
						switch (click.ClickLayer)
						{
							case Clicklayer.Ground:
								_markerInstance.gameObject.layer = NormalLayer;
								// Snaps the ground hit onto the navmesh; if no point lies within 5
								// units, no walk is sent.
								NavMeshPos pos = findNearestDestinationPoint(click.HitPoint);
								if (pos.IsFound)
								{
									_markercontroller.ShowMarker(pos.Pos);
									if (GotoTargetAction != null)
									{
										GotoTargetAction(click, false);
									}
									_navState = NavState.Normal;
									StopCoroutine("UpdateMenuButton");
									StartCoroutine("UpdateMenuButton");
								}
								break;
							case Clicklayer.Player:
								// A player click opens the inventory unless the character is
								// heading to an object.
								if (_navState != NavState.LockedOnTarget)
								{
									OpenInventory();
								}
								break;
							case Clicklayer.Npc:
								_navState = NavState.LockedOnTarget;
								StopCoroutine("UpdateMenuButton");
								StartCoroutine("UpdateMenuButton");

								if (GotoTargetAction != null)
								{
									GotoTargetAction(click, true);
								}
								break;
							case Clicklayer.Undefined:
								break;
						}
					}
				}
			}
		}
		// Holding longer than 0.7 s with both buttons shows highlights; otherwise it re-sends a
		// walk target toward the pointer, at most once per HoldMoveDelay.
		if (Input.GetMouseButton(0) && Time.realtimeSinceStartup-_mdownTime > 0.7f)
		{
			if (Input.GetMouseButton(1) && Time.realtimeSinceStartup - _bothButtonsDownTime > 0.7f)
			{
				if (HiliteActiveObjectsAction != null)
				{
					HiliteActiveObjectsAction(true);
				}
				return;
			}
			else
			{
				if (_canSendClick)
				{
					ClickData click = GetClick();
					if (click.ClickLayer != Clicklayer.Undefined && click.ClickLayer != Clicklayer.Player && click.ClickLayer != Clicklayer.Map)
					{
						NavMeshPos pos = findNearestDestinationPoint(click.HitPoint);
						if (pos.IsFound)
						{
							_markerInstance.gameObject.layer = NormalLayer;
							_markercontroller.ShowMarker(pos.Pos);
							if (GotoTargetAction != null)
							{
								GotoTargetAction(click, false);
							}
							_navState = NavState.Normal;
							StopCoroutine("UpdateMenuButton");
							StartCoroutine("UpdateMenuButton");
							
							
							_canSendClick = false;
							StartCoroutine("HoldMoveDelay");
						
						}
					}
				}
			}
		}
		
		if (_allowScroll)
		{
			// Up zooms in (-1) and down zooms out (+1); this fires every frame while held, which
			// scroll locks and state changes limit.
			float v = Input.GetAxisRaw("Vertical"); 
			if (v > 0)
			{
				HandleScrollWheel(-1.0f);
			}
			if (v < 0)
			{
				HandleScrollWheel(1.0f);
			}
		}
		
		// Arrow keys rotate only when the mouse is not rotating; releasing them sends End and
		// returns to Nothing.
		if (_manipulateState != ManipulatorState.Rotating)
		{
			if (SetManipulatorAction != null)
			{
				float arrows = Input.GetAxisRaw("Horizontal"); 
				switch (_manipulateState)
				{
				case ManipulatorState.Nothing:
					if (arrows != 0)
					{
						_manipulateState = ManipulatorState.KeyboardRotating;
						SetManipulatorAction(ManipulatorState.Rotating, Vector3.zero, UpdateType.Start);
					}
					break;
				case ManipulatorState.KeyboardRotating:
					if (arrows > 0)
					{
						SetManipulatorAction(ManipulatorState.Rotating, new Vector3(KeyboardRotateSpeed,0, 0), UpdateType.Update);
					}
					else if(arrows < 0)
					{
						SetManipulatorAction(ManipulatorState.Rotating, new Vector3(-1f*KeyboardRotateSpeed,0,0), UpdateType.Update);
					}
					else
					{
						_manipulateState = ManipulatorState.Nothing;
						SetManipulatorAction(_manipulateState, Vector3.zero, UpdateType.End);
					}
					break;
				}
			}
		}
		CheckScroll();
	}

	/// <summary>
	/// Spaces repeated hold-walk targets 0.5 s apart; a new left press stops it.
	/// </summary>
	private IEnumerator HoldMoveDelay()
	{
		yield return new WaitForSeconds(0.5f);
		_canSendClick = true;
	}
	
	/// <summary>
	/// Saves the current state for the close button, shows and tweens in the inventory UI, and
	/// hides the menu button because of ShowInventory.
	/// </summary>
	public void OpenInventory()
	{
		_lastinputstate = _inputstate;
		_inputstate = InputState.ShowInventory;
		NGUITools.SetActive(_inventoryGameObject, true);
		NGUITools.SetActive(_inventoryCloseBtnGo, true);
		_inventoryTween.Play(true);
		_leftArrowTween.Play(true);
		_rightArrowTween.Play(true);
		_invCloseBtnTween.Play(true);
		StopCoroutine("UpdateMenuButton");
		StartCoroutine("UpdateMenuButton");
		InventoryMgr.Inst.Refresh ();
	}

	private void CheckScroll()
	{
		if (!_allowScroll) return;
		float sw = Input.GetAxis("Mouse ScrollWheel");
		// Ignores wheel values up to 0.01; the sign is inverted, so scrolling forward (positive)
		// zooms in.
		if (Math.Abs(sw) > 0.01f)
		{
			HandleScrollWheel(-sw);
		}
	}

	/// <summary>
	/// Any left press during a dialog is forwarded, for example to advance the text.
	/// </summary>
	private void HandleDialogState()
	{
		if (Input.GetMouseButtonDown(0))
		{
			if (UserDialogClickEvent != null)
			{
				UserDialogClickEvent();
			}
		}
	}

	/// <summary>
	/// Scrolling in returns to Normal, and scrolling out does nothing here. A teleport needs the
	/// press and release on the same enabled sphere.
	/// </summary>
	private void HandleOverViewState()
	{
		CheckScroll();
		if (_allowScroll)
		{
			float v = Input.GetAxisRaw("Vertical"); 
			if (v > 0)
			{
				HandleScrollWheel(-1.0f);
			}
			if (v < 0)
			{
				HandleScrollWheel(1.0f);
			}
		}

		if( Input.GetMouseButtonDown(0))
		{
			_mapSphere = GetClickedSphere();
		}
		else
		{
			
			if (Input.GetMouseButtonUp(0))
			{
				MapSphere ms = GetClickedSphere();
				if (ms == _mapSphere && ms != null )
				{
					if (!ms.IsEnabled) return;
					// Teleporting has no Update handler, so input waits for
					// teleportDoneActionHandler.
					_inputstate = InputState.Teleporting;
					if (SetStateAction != null)
					{
						SetStateAction(_inputstate);
					}
					if (TeleportAction != null)
					{
						TeleportAction(ms.TargetPos, ms.TargetRot);
					}
				StopCoroutine("LockScroll");
				StartCoroutine("LockScroll", HideMapCooldown);
				}

			}
		}
	}

	void Update()
	{
		// ShowInventory, MenuLook, Teleporting, PlayIntro and CreditsDone get no per-frame input;
		// UI button listeners still fire.
		switch (_inputstate)
		{
			case InputState.MenuLook:
				break;
			case InputState.Normal:
				HandleNormalState();
				break;
			case InputState.Zoomed:
				HandleNormalState();
				break;
			case InputState.ShowInventory:
				break;
			case InputState.Overview:
				HandleOverViewState();
				break;
			case InputState.InDialog:
				HandleDialogState();
				break;
			case InputState.Notification:
				HandleNotificationState();
				break;			
		}
	}

	private void HandleNotificationState()
	{
		if (Input.GetMouseButtonDown(0))
		{
			if (UserNotificationClickEvent != null)
			{
				UserNotificationClickEvent();
			}
		}
	}

	
	/// <summary>
	/// Negative zooms in and positive zooms out. Normal to Zoomed is immediate; Normal to Overview
	/// needs _canGoToMap and locks scrolling; Overview and Zoomed go back to Normal.
	/// </summary>
	private void HandleScrollWheel(float f)
	{
		switch (_inputstate)
		{
			case InputState.Normal:
				if (f < 0)
				{
					_inputstate = InputState.Zoomed;
					if (SetStateAction != null)
					{
						SetStateAction(InputState.Zoomed);
					}
				}
				else
				{
					if (f>0 && _canGoToMap)
					{
						StopCoroutine("LockScroll");
						StartCoroutine("LockScroll", ShowMapCooldown);
						_inputstate = InputState.Overview;
						if (SetStateAction != null)
						{
							SetStateAction(InputState.Overview);
						}
					}
				}
				
				break;
			case InputState.Overview:
				if (f < 0)
				{
					StopCoroutine("LockScroll");
					StartCoroutine("LockScroll", HideMapCooldown);
					_inputstate = InputState.Normal;
					if (SetStateAction != null)
					{
						SetStateAction(InputState.Normal);
					}
				}
				break;
			case InputState.Zoomed:
				if (f > 0)
				{
					_inputstate = InputState.Normal;
					// Example: scrolling out of Zoomed returns to Normal, and further outward
					// scrolling within MapCooldownAfterZoomOut (default 1 s) is ignored instead of
					// opening the map.
					StartCoroutine(LockMap());
					if (SetStateAction != null)
					{
						SetStateAction(InputState.Normal);
					}
				}
				break;
		}
	}
	
	/// <summary>
	/// Samples the "Default" navmesh layer within 5 units of origin; on failure Pos is the zero
	/// vector and IsFound is false.
	/// </summary>
	private NavMeshPos findNearestDestinationPoint(Vector3 origin)
	{
		NavMeshPos n;
		NavMeshHit hit = new NavMeshHit();
		float searchRadius = 5f;
		
		int layerMask = 1 << NavMesh.GetNavMeshLayerFromName("Default"); //set layer mask
		
		if (NavMesh.SamplePosition(origin, out hit, searchRadius, layerMask))
		{
			n.IsFound = true;
			n.Pos = hit.position;
			return n;
		}
		else
		{
			n.IsFound = false;
			n.Pos = new Vector3();
			return n;
		}
	}
	
	/// <summary>
	/// Started by name with its delay, so a new lock can stop and replace a running one.
	/// </summary>
	private IEnumerator LockScroll(float delay)
	{
		_allowScroll = false;
		yield return new WaitForSeconds(delay);
		_allowScroll = true;
	}
	
	/// <summary>
	/// Started by reference, so overlapping calls are not stopped; each re-enables the map after
	/// its own delay.
	/// </summary>
	private IEnumerator LockMap()
	{
		_canGoToMap = false;
		yield return new WaitForSeconds(MapCooldownAfterZoomOut);
		_canGoToMap = true;
	}

	/// <summary>
	/// Waits one frame past MenuExitDelay, after SetStateDelayed has restored the state, so the
	/// button update sees that state.
	/// </summary>
	private IEnumerator DelayedMenuButton()
	{
		yield return null;
		yield return new WaitForSeconds(MenuExitDelay);
		StopCoroutine("UpdateMenuButton");
		StartCoroutine("UpdateMenuButton");
	}
	
	public InputState GetInputState()
	{
		return _inputstate;
	}

	/// <summary>
	/// Waits for any button tween to finish, then shows the button only in Normal, Zoomed or
	/// CreditsDone with the character not moving; it does nothing if the button is already in that
	/// state.
	/// </summary>
	private IEnumerator UpdateMenuButton()
	{
		while (_menuButtonIsAnimating)
		{
			yield return null;
		}
		if (_inputstate != InputState.Normal &&
		    _inputstate != InputState.Zoomed &&
		    _inputstate != InputState.CreditsDone)
		{
			if (!_menuButtonIsHidden)
			{
				ToggleMenuButton(false);
			}
		}
		else if (_navState == NavState.NotMoving)
		{
			if (_menuButtonIsHidden)
			{
				ToggleMenuButton(true);
			}
		}
		else
		{
			if (!_menuButtonIsHidden)
			{
				ToggleMenuButton(false);
			}
		}
	}

	/// <summary>
	/// Showing activates the button before tweening forward; hiding only plays the tween in
	/// reverse.
	/// </summary>
	private void ToggleMenuButton(bool enable)
	{
		if (enable)
		{
			NGUITools.SetActive (_menuButtonGameObject, true);
			_menuBtnTween.PlayForward();
		}
		else
		{
			_menuBtnTween.PlayReverse();
		}
		_menuButtonIsAnimating = true;
		StartCoroutine(MenuButtonAnimationDelay());
		_menuButtonIsHidden = !enable;
	}

	/// <summary>
	/// One frame plus the tween's duration, so the next UpdateMenuButton waits for the full
	/// animation.
	/// </summary>
	private IEnumerator MenuButtonAnimationDelay()
	{
		yield return null;
		yield return new WaitForSeconds(_menuBtnTween.duration);
		_menuButtonIsAnimating = false;
	}

}
