/*
 * A single MonoBehaviour steers the main camera around an invisible target object, placing it from
 * a look-down angle, a yaw offset and a distance that depend on the camera style (normal, zoomed
 * or dialog). Input, interaction and dialog events change the style; most changes are raised
 * through CameraStyleChangedEvent, whose handler sets the new distance and angle, starts a
 * coroutine that moves the target, and later swaps transition damping for steady damping. Each
 * LateUpdate eases the angle, computes the wanted camera position, pulls the camera in while
 * linecasts hit the "CameraOcclusion" layer, then smooth-damps the camera there and aims it at the
 * target. Start needs KyaraController.Inst and a camera tagged MainCamera, because InitRefs reads
 * from both.
 */
using UnityEngine;
using System.Collections;
using System;

public class CameraMgr2 : MonoBehaviour {
	#region Public Variables
	/// <summary>
	/// Set in Start by the first instance only; later instances log a warning but still subscribe
	/// to every event.
	/// </summary>
	public static CameraMgr2 Inst {get; private set;}
	/// <summary>
	/// Start subscribes HandleCameraStyleChanged to this, so raising it reconfigures this camera as
	/// well as informing outside listeners.
	/// </summary>
	public static event Action<CameraStyle> CameraStyleChangedEvent;

	/// <summary>
	/// Multiplied with the viewport x delta, deltaTime and 50 to give degrees of yaw per frame
	/// while rotating.
	/// </summary>
	public float RotationSpeed       = 4.0f;
    public float AngleDampTime       = 0.5f;

	/// <summary>
	/// Per-style settings: look-down angles are pitch in degrees, damp times are SmoothDamp smooth
	/// times in seconds, distances are units from the target.
	/// </summary>
	public float NormalLookDownAngle = 60.0f;
	public float NormalDampTime      = 5.0f; 
	public float NormalDistance      = 30.0f;

	public float ZoomedLookDownAngle = 30.0f;
	public float ZoomedDampTime      = 5.0f; 
	public float ZoomedDistance      = 10.0f;

	public float DialogLookDownAngle = 2.0f;
	/// <summary>
	/// Also used as the forward reach of a custom dialog camera's look-at point in
	/// CalculateDialogLookAtPosition.
	/// </summary>
	public float DialogDistance      = 8.0f;
	public float DialogDampTime      = 5.0f;
	public float DialogTargetHeightOffset = 4.0f;
	public float DialogTargetSideOffset = 2.0f;
	public float TargetTransformDampTime = 2.0f;
	
	/// <summary>
	/// CheckIfOccluded steps the camera in only while its count is below this; with defaults,
	/// counts 1 to 9 give nine steps of 0.2 (1.8 units) before the tenth check snaps to the hit
	/// distance.
	/// </summary>
	public int MaxOcclusionChecks    = 10;
	public float OcclusionDistanceStep = 0.2f;

	/// <summary>
	/// Smooth time for easing _distance normally; DistanceResumeSmooth replaces it while easing
	/// back out after an obstruction clears.
	/// </summary>
	public float DistanceSmooth = 0.05f;
	public float DistanceResumeSmooth = 0.5f;
	public float MinimumAllowedCameraDistance = 3.0f;
	/// <summary>
	/// Camera damp time used while the camera sits more than 0.1 units inside its unobstructed
	/// distance.
	/// </summary>
	public float OccludedDampTime = 0.1f;

	/// <summary>
	/// Damp time used during the timed transition into or out of dialog; TransitionTime values are
	/// the lengths of that wait in seconds.
	/// </summary>
	public float DialogTransitionDampTime = 0.8f;
	public float DialogTransitionTime = 1.0f;
	public float RotationDampTime     = 0.1f;

	public float ZoomTransitionDampTime = 0.3f;
	public float ZoomTransitionTime     = 1.0f;

	/// <summary>
	/// Leash and stop values are compared with SqrMagnitude, so they are squared distances: 3.0
	/// means about 1.73 units and 0.3 about 0.55 units.
	/// </summary>
	public float TargetTransFollowDampTime = 0.5f;
	public float TargetTransLeashDistance  = 3.0f;
	public float TargetTransStopDistance   = 0.3f;
	#endregion

	#region Private Variables
	private Camera _maincam;
	/// <summary>
	/// _desiredDistance is what _distance eases toward; _preOccludedDistance is the unobstructed
	/// distance for the current style, restored once the view is clear.
	/// </summary>
	private Vector3 _desiredPosition  = Vector3.zero;
	private float _desiredDistance    = 30.0f;
	private float _preOccludedDistance= 40.0f;

	/// <summary>
	/// Runtime-created "_camTarget" object that the camera orbits and looks at; coroutines move it
	/// toward the style's anchor point.
	/// </summary>
	private Transform _targetTrans;
	private Transform _dialogTransform;
	private Transform _normalTransform;
	private Transform _maincamTransform;
	private Transform _zoomedTransform;
	private Transform _dialogTargetTransform;
	/// <summary>
	/// Optional fixed dialog camera transforms; their Euler angles supply the yaw and pitch of the
	/// dialog shot.
	/// </summary>
	private Transform _customDialogNpc;
	private Transform _customDialogPlayer;

	/// <summary>
	/// _distanceSmoothActual switches between DistanceSmooth and DistanceResumeSmooth.
	/// </summary>
	private float _distance         = 40.0f;
	private float _velDistance      = 0.0f;
	private float _distanceSmoothActual = 0.05f;

	/// <summary>
	/// Latest manipulator delta; it is reapplied every frame until the next Update event replaces
	/// it.
	/// </summary>
	private Vector3 _deltapos = Vector3.zero;

	private bool _isRotating    = false;
	/// <summary>
	/// Yaw around the target in degrees, passed through Helper.ClampAngle with bounds 0 and 360
	/// after each rotation step.
	/// </summary>
	private float _rotationOffset = 0.0f;
	
	/// <summary>
	/// Smooth time for the camera position, and in dialog also for angle, distance and yaw.
	/// </summary>
	private float _curSmooth = 5.0f;

	//Angles
	private float _curLookDownAngle    = 0.0f;
	private float _targetLookDownAngle = 0.0f;
	private float _velAngle = 0.0f;
	private bool _hasCustomNpc = false;
	private bool _hasCustomPlayer = false;

	//SmoothDamp Velocities
	private float _velX = 0.0f;
	/// <summary>
	/// SmoothDamp velocities must persist between frames, so they live in fields rather than
	/// locals.
	/// </summary>
	private float _velY = 0.0f;
	private float _velZ = 0.0f;
	private Vector3 _velTargetTrans = Vector3.zero;

	//Target Transform
	private Vector3 _targetTransDesiredPos = Vector3.zero;

	//Occlusion Checks
	private Vector3 _testPos;
	/// <summary>
	/// Bitmask for the linecasts in CheckCameraPoints.
	/// </summary>
	private int _occlusionLayerMask = 0;

	//Transition
	private bool _inTransition                = false;
	/// <summary>
	/// Prevents LateUpdate from starting a second TargetTransFollow while one is running.
	/// </summary>
	private bool _targetTransIsFollowing      = false;

	private Transform _playerTrans;
	/// <summary>
	/// Yaw the dialog camera eases toward.
	/// </summary>
	private float _targetRotationOffset    = 0.0f;
	
	private float _velRotationOffset   = 0.0f;

	/// <summary>
	/// True from CameraCloseup until the first dialog style change; while true, custom dialog
	/// cameras orbit their look-at point instead of returning the custom transform's position
	/// directly.
	/// </summary>
	private bool _dialogEntry = false;
	
	private CameraStyle _cameraStyle = CameraStyle.Normal;
	
	private Dialogstyle _dialogstyle = Dialogstyle.LookAtPlayer;
	
	/// <summary>
	/// Style before the last change; picks transition timings and is restored when a dialog closes.
	/// </summary>
	private CameraStyle _oldStyle    = CameraStyle.Overview;
	#endregion

	void Start() {
		//set layer mask for occlusion against camera boundary
		int occLayer = LayerMask.NameToLayer("CameraOcclusion");
		// Turns the layer index into the single-bit mask that Physics.Linecast expects.
		_occlusionLayerMask = 1 << occLayer;

		//reset stuff
		_isRotating = false;
		_cameraStyle = CameraStyle.Normal;
		
		//ok that is set up    
		if( Inst == null )
		{
			Debug.Log("instance created  " + GetType());
			Inst = this;
		}
		else {
			Debug.LogWarning ("there can only be one instance of CameraMgr in the scene ");
		}	
		InputMgr.SetStateAction += HandleSetStateAction;
		KyaraController.interactWithObject += CameraCloseup;
		DialogMgr.exitdialogEvent += CameraCloseup;
		DialogMgr.dialogStyleChangeEvent += dialogStyleChangeEventHandler;
		GameMgr.restartEvent += restartEventHandler;
		MainCameraAnimationController.IntroDoneEvent += introDoneHandler;
		InputMgr.SetManipulatorAction += manipulatorActionHandler;
		InputMgr.GotoTargetAction += gotoTargetHandler;
		CameraStyleChangedEvent += HandleCameraStyleChanged;
		MainCameraAnimationController.EndGameCamClipEvent += EndGameHandler;
		// Runs while the style is still Normal, so the handler applies normal distance and angle
		// and starts TargetTransFollow.
		InitRefs();
		
		_dialogstyle = Dialogstyle.LookNormal;
		// Menu makes LateUpdate return early until introDoneHandler sets Normal.
		_cameraStyle = CameraStyle.Menu;
		// Copying the targets into the current values removes any initial easing before the snap
		// below.
		_distance = _desiredDistance;
		_curLookDownAngle = _targetLookDownAngle;
		_targetTrans.position = _normalTransform.position;
		// In Menu no case in JumpToDesiredPosition matches, so the target stays at the normal
		// anchor set above and the camera is placed around it.
		JumpToDesiredPosition(false);
	}
	/// <summary>
	/// Removes every static subscription made in Start so a destroyed instance is no longer
	/// invoked.
	/// </summary>
	void OnDestroy() {
		InputMgr.SetStateAction -= HandleSetStateAction;
		KyaraController.interactWithObject -= CameraCloseup;
		DialogMgr.exitdialogEvent -= CameraCloseup;
		DialogMgr.dialogStyleChangeEvent -= dialogStyleChangeEventHandler;	
		GameMgr.restartEvent -= restartEventHandler;
		MainCameraAnimationController.IntroDoneEvent -= introDoneHandler;	
		InputMgr.SetManipulatorAction -= manipulatorActionHandler;
		InputMgr.GotoTargetAction -= gotoTargetHandler;
		CameraStyleChangedEvent -= HandleCameraStyleChanged;
		MainCameraAnimationController.EndGameCamClipEvent -= EndGameHandler;
	}
	void InitRefs() {
		_normalTransform = KyaraController.Inst.GetNormalCamTransform();
		_zoomedTransform = KyaraController.Inst.GetZoomedCamTransform();
		
		GameObject cameraTarget = new GameObject("_camTarget");
		_targetTrans = cameraTarget.transform; 
		
		_maincam = Camera.main;
		_maincamTransform = _maincam.transform;
		
		HandleCameraStyleChanged(_cameraStyle);
		
		_playerTrans = KyaraController.Inst.transform;
	}
	/// <summary>
	/// The next three handlers set the style directly without raising CameraStyleChangedEvent, so
	/// distance, angle and damping are not reconfigured.
	/// </summary>
	void introDoneHandler() {
		_cameraStyle = CameraStyle.Normal;
		_dialogstyle = Dialogstyle.LookNormal;
	}
	void EndGameHandler(bool entry) {
		if(entry)	_cameraStyle = CameraStyle.PlayIntro;
	}
	void restartEventHandler() {
		Debug.Log("restartEventHandler " + GetType());
		_cameraStyle = CameraStyle.PlayIntro;
	}
	/// <summary>
	/// Chooses yaw and pitch for the new speaker: a custom camera's own angles if one exists for
	/// that side, otherwise the default dialog framing.
	/// </summary>
	void dialogStyleChangeEventHandler(Dialogstyle ds) {
		// Clearing this makes a custom camera resolve to its transform's own position in
		// CalculatePosition.
		_dialogEntry = false;
		_dialogstyle = ds;
		
		if(_hasCustomNpc && ds == Dialogstyle.LookAtNpc) {
			_targetRotationOffset = _customDialogNpc.eulerAngles.y;
			_targetLookDownAngle = _customDialogNpc.eulerAngles.x;
		}
		else if(_hasCustomPlayer && ds == Dialogstyle.LookAtPlayer) {
			_targetRotationOffset = _customDialogPlayer.eulerAngles.y;
			_targetLookDownAngle = _customDialogPlayer.eulerAngles.x;
		}
		else if(_dialogTransform != null) {
			// Subtracting 180 turns the yaw so the -forward offset in CalculatePosition lies along
			// the object's own forward, placing the camera in front of it.
			_targetRotationOffset = Helper.ClampAngle(_dialogTargetTransform.eulerAngles.y - 180.0f, 0.0f, 360.0f);
			_targetLookDownAngle = DialogLookDownAngle;
		}
		
		// Name-based StopCoroutine only stops coroutines started by name, which matches how these
		// are started; the restart recomputes the look-at point for the new speaker.
		StopCoroutine("TargetTransTransition");
		StartCoroutine("TargetTransTransition");
	}
	/// <summary>
	/// goClose true enters dialog with iao's dialog points; false restores the style saved in
	/// _oldStyle.
	/// </summary>
	void CameraCloseup(bool goClose, InterActObject iao, Vector3 lookAtPos) {
		if(goClose) {
			_dialogEntry = true;
			_dialogTransform = iao.DialogPointObject;
			_dialogTargetTransform = iao.transform;
			
			_customDialogNpc = iao.CustomCameraNpc;
			_customDialogPlayer = iao.CustomCameraPlayer;
			_hasCustomNpc = (_customDialogNpc != null);
			_hasCustomPlayer = (_customDialogPlayer != null);
			
			bool isNpcFirst = iao.FirstSpeakerIsNpc;
			// The first speaker decides both the starting dialog style and the starting yaw and
			// pitch below.
			_dialogstyle = isNpcFirst ? Dialogstyle.LookAtNpc : Dialogstyle.LookAtPlayer;
		
			if(_hasCustomNpc && isNpcFirst) {
				_targetRotationOffset = _customDialogNpc.eulerAngles.y;
				_targetLookDownAngle = _customDialogNpc.eulerAngles.x;
			}
			else if(_hasCustomPlayer && !isNpcFirst) {
				_targetRotationOffset = _customDialogPlayer.eulerAngles.y;
				_targetLookDownAngle = _customDialogPlayer.eulerAngles.x;
			}
			else {
				_targetRotationOffset = Helper.ClampAngle(_dialogTargetTransform.eulerAngles.y - 180.0f, 0.0f, 360.0f);
				_targetLookDownAngle = DialogLookDownAngle;
			}
			
			// Saved so that leaving the dialog can return to this style.
			_oldStyle = _cameraStyle;
			_cameraStyle = CameraStyle.InDialog;
			if(CameraStyleChangedEvent != null) { CameraStyleChangedEvent(_cameraStyle); }
		}
		else {
			_cameraStyle = _oldStyle;
			// Marking InDialog as the previous style makes the Normal and Zoomed handlers and
			// DelayedCameraSettings use dialog transition timings.
			_oldStyle = CameraStyle.InDialog;
			if(CameraStyleChangedEvent != null) { CameraStyleChangedEvent(_cameraStyle); }
		}
	}
	/// <summary>
	/// Stops the three named coroutines so only the new style's ones run; Overview and Menu match
	/// no case but still start the delayed settings.
	/// </summary>
	void HandleCameraStyleChanged(CameraStyle style) {
		_distanceSmoothActual = DistanceSmooth;
		
		StopCoroutine("TargetTransTransition");
		StopCoroutine("TargetTransFollow");
		StopCoroutine("DelayedCameraSettings");
		
		switch(style) {
			case CameraStyle.Normal:
				// Coming out of dialog uses the dialog transition damp; otherwise the zoom
				// transition damp.
				_curSmooth = (_oldStyle == CameraStyle.InDialog) ? DialogTransitionDampTime : ZoomTransitionDampTime;
				StartCoroutine("TargetTransFollow");
				_desiredDistance = NormalDistance;
				// Resetting the unobstructed distance discards any pull-in remembered from the
				// previous style.
				_preOccludedDistance = _desiredDistance;
				_targetLookDownAngle = NormalLookDownAngle;
				break;
			case CameraStyle.InDialog:
				_curSmooth = DialogTransitionDampTime;
				// The InDialog case sets no angle because CameraCloseup already set
				// _targetLookDownAngle before raising the event.
				StartCoroutine("TargetTransTransition");
				_desiredDistance = DialogDistance;
				_preOccludedDistance = _desiredDistance;
				break;
			case CameraStyle.Zoomed:
				_curSmooth = (_oldStyle == CameraStyle.InDialog) ? DialogTransitionDampTime : ZoomTransitionDampTime;
				StartCoroutine("TargetTransFollow");
				_desiredDistance = ZoomedDistance;
				_preOccludedDistance = _desiredDistance;
				_targetLookDownAngle = ZoomedLookDownAngle;
				break;
		}
		
		_inTransition = true;
		StartCoroutine("DelayedCameraSettings", style);
	}
	
	/// <summary>
	/// Waits DialogTransitionTime if the change enters or leaves dialog, otherwise
	/// ZoomTransitionTime, then applies the steady damp time and re-enables the occlusion loop.
	/// </summary>
	IEnumerator DelayedCameraSettings(CameraStyle style) {	
		yield return new WaitForSeconds( (style == CameraStyle.InDialog || _oldStyle == CameraStyle.InDialog) ? DialogTransitionTime : ZoomTransitionTime );
		
		switch(style) {
			case CameraStyle.Normal:
				_curSmooth = NormalDampTime;
				break;
			case CameraStyle.InDialog:
				_curSmooth = DialogDampTime;
				break;
			case CameraStyle.Zoomed:
				_curSmooth = ZoomedDampTime;
				break;
		}
		
		_inTransition = false;
	}
	
	/// <summary>
	/// Overview and Normal change only when different; Zoomed and MenuLook always re-raise, so
	/// _oldStyle can equal the new style.
	/// </summary>
	void HandleSetStateAction(InputMgr.InputState state) {
		switch(state) {
			case InputMgr.InputState.Overview:
				if(_cameraStyle != CameraStyle.Overview) {
					_oldStyle = _cameraStyle;
					_cameraStyle = CameraStyle.Overview;
					if(CameraStyleChangedEvent != null) { CameraStyleChangedEvent(_cameraStyle); }
				}
				break;
			case InputMgr.InputState.Normal:
				if(_cameraStyle != CameraStyle.Normal) {
					_oldStyle = _cameraStyle;
					_cameraStyle = CameraStyle.Normal;
					if(CameraStyleChangedEvent != null) { CameraStyleChangedEvent(_cameraStyle); }
				}
				break;
			case InputMgr.InputState.Zoomed:
				_oldStyle = _cameraStyle;
				_cameraStyle = CameraStyle.Zoomed;
				if(CameraStyleChangedEvent != null) { CameraStyleChangedEvent(_cameraStyle); }
				break;
			case InputMgr.InputState.MenuLook:
				_oldStyle = _cameraStyle;
				_cameraStyle = CameraStyle.Menu;
				if(CameraStyleChangedEvent != null) { CameraStyleChangedEvent(_cameraStyle); }
				break;
		}
	}
	
	/// <summary>
	/// Start clears the delta and enables rotation only for the Rotating state; End stops rotation
	/// but keeps the last delta.
	/// </summary>
	void manipulatorActionHandler(InputMgr.ManipulatorState mps, Vector3 deltapos, InputMgr.UpdateType udt) {
		switch(udt) {
			case InputMgr.UpdateType.Start:
				_deltapos = Vector3.zero;
				_isRotating = false;
				switch(mps) {
					case InputMgr.ManipulatorState.Rotating:
						_isRotating = true;
						break;
				}
				break;
			case InputMgr.UpdateType.Update:
				_deltapos = deltapos;
				break;
			case InputMgr.UpdateType.End:
				_isRotating = false;
				break;
		}	
	}

	void gotoTargetHandler(ClickData cd, bool npc) {
	}
	
	/// <summary>
	/// Runs after other updates, so the camera follows positions set earlier in the same frame.
	/// </summary>
	void LateUpdate() {
		// Once _distance is back exactly at the unobstructed value, the slower resume smoothing
		// gives way to normal smoothing.
		if(_distance == _preOccludedDistance) { _distanceSmoothActual = DistanceSmooth; }
		if(_cameraStyle == CameraStyle.Menu || _cameraStyle == CameraStyle.PlayIntro) {
			return;
		}
		if(_cameraStyle == CameraStyle.Zoomed || _cameraStyle == CameraStyle.Normal) {
			// Squared distance against a squared leash; leaving the leash restarts target
			// following.
			if(!_targetTransIsFollowing && Vector3.SqrMagnitude(_targetTrans.position - _playerTrans.position) > TargetTransLeashDistance) {
				StartCoroutine("TargetTransFollow");
			}
		}
		
		// Damp priority: user rotation first, then nothing during a transition, then occluded,
		// then the style's steady value.
		if(_isRotating) {
			_curSmooth = RotationDampTime;
		} else if(!_inTransition) {
			if(_distance < _preOccludedDistance - 0.1f) { _curSmooth = OccludedDampTime; }
			else {
				switch(_cameraStyle) {
					case CameraStyle.Normal:
						_curSmooth = NormalDampTime;
						break;
					case CameraStyle.Zoomed:
						_curSmooth = ZoomedDampTime;
						break;
					case CameraStyle.InDialog:
						_curSmooth = DialogDampTime;
						break;
				}
			}
		}
		
		//Angles
		_curLookDownAngle  = Mathf.SmoothDamp(_curLookDownAngle, _targetLookDownAngle, ref _velAngle, AngleDampTime);
		
		// Dialog and transitions compute once with no occlusion test; otherwise the loop
		// recomputes until CheckIfOccluded, called with counts starting at 1, reports clear.
		if(_cameraStyle == CameraStyle.InDialog || _inTransition) { CalculateDesiredPosition(0); }
		else {
			int i = 0;
			do {
				CalculateDesiredPosition(i);
				++i;
			} while(CheckIfOccluded(i));
		}
	
		UpdatePosition(); //handles camera position
	}

	/// <summary>
	/// Returns true when the camera was stepped in and must be recomputed; a result of -1 from
	/// CheckCameraPoints means nothing was hit.
	/// </summary>
	bool CheckIfOccluded(int count) {
		bool isOccluded = false;
		
		float nearestDist = CheckCameraPoints(_targetTrans.position, _desiredPosition);
		
		if(nearestDist == -1.0f) { return false; }
		if(count < MaxOcclusionChecks) {
			isOccluded = true;
			// Example: _distance 3.1 becomes 2.9, is clamped to 3.0, and returns before
			// _desiredDistance is updated.
			_distance -= OcclusionDistanceStep;
			
			if(_distance < MinimumAllowedCameraDistance) {
				_distance = MinimumAllowedCameraDistance;
				return false;
			}
		}
		else { _distance = nearestDist - Camera.main.nearClipPlane; }
		
		// Lowering the target too keeps SmoothDamp from pushing the camera back out;
		// ResetDesiredDistance restores it when the view clears.
		_desiredDistance = _distance;
		_distanceSmoothActual = DistanceSmooth;
		
		return isOccluded;
	}

	/// <summary>
	/// Restores the unobstructed distance when possible, eases distance (and in dialog also angle
	/// and yaw, toward DialogDistance), then builds the position.
	/// </summary>
	void CalculateDesiredPosition(int count) {
		ResetDesiredDistance();
		
		if(_cameraStyle != CameraStyle.InDialog) {
			_distance = Mathf.SmoothDamp(_distance, _desiredDistance, ref _velDistance, _distanceSmoothActual);
		} else {
			_curLookDownAngle = Mathf.SmoothDampAngle(_curLookDownAngle, _targetLookDownAngle, ref _velAngle, _curSmooth);
			_distance = Mathf.SmoothDamp(_distance, DialogDistance, ref _velDistance, _curSmooth);
			_rotationOffset = Mathf.SmoothDampAngle(_rotationOffset, _targetRotationOffset, ref _velRotationOffset, _curSmooth);
		}
		
		switch(_cameraStyle) {
			case (CameraStyle.InDialog):
				_desiredPosition = CalculatePosition(_distance, _rotationOffset);
				break;
			default:
				if(_isRotating) {
					Vector3 screenpos = Camera.main.ScreenToViewportPoint(_deltapos);
					
					// Occlusion recomputes call this again with higher counts; yaw is added only
					// on count 0 so one frame rotates once. Example: viewport x 0.1, deltaTime
					// 0.02, speed 4 gives 0.1*0.02*50*4 = 0.4 degrees.
					if(count < 1) { //try avoid jitter
						_rotationOffset += screenpos.x * Time.deltaTime * 50.0f * RotationSpeed;				
						_rotationOffset = Helper.ClampAngle(_rotationOffset, 0.0f, 360.0f);
					}
					_desiredPosition = CalculatePosition(_distance, _rotationOffset);
				} else {
					_desiredPosition = CalculatePosition(_distance, _rotationOffset);
				}
				break;
		}	
	}

	/// <summary>
	/// Each axis is eased separately with the shared _curSmooth, then the camera is turned to face
	/// the target.
	/// </summary>
	void UpdatePosition() {
		float posx = Mathf.SmoothDamp(_maincamTransform.position.x, _desiredPosition.x, ref _velX, _curSmooth);
		float posy = Mathf.SmoothDamp(_maincamTransform.position.y, _desiredPosition.y, ref _velY, _curSmooth);
		float posz = Mathf.SmoothDamp(_maincamTransform.position.z, _desiredPosition.z, ref _velZ, _curSmooth);
		_maincamTransform.position = new Vector3(posx, posy, posz);
		_maincamTransform.LookAt(_targetTrans);
	}
	
	/// <summary>
	/// While pulled in, tests the full unobstructed position; if it is clear, or the nearest hit
	/// lies farther than that distance, the camera eases back out with DistanceResumeSmooth.
	/// </summary>
	void ResetDesiredDistance() {
		if(_desiredDistance < _preOccludedDistance) {
			Vector3 pos = CalculatePosition(_preOccludedDistance, _rotationOffset);
			
			float nearestDist = CheckCameraPoints(_targetTrans.position, pos);
			
			if(nearestDist == -1.0f || nearestDist > _preOccludedDistance) {
				_desiredDistance = _preOccludedDistance;
				_distanceSmoothActual = DistanceResumeSmooth;
			}
		}
	}
	
	/// <summary>
	/// Returns zero without an active dialog or for LookNormal. A custom camera's point lies
	/// DialogDistance ahead of it, so orbiting it at that camera's own angles lands back on its
	/// position.
	/// </summary>
	Vector3 CalculateDialogLookAtPosition() {
		if(_dialogTransform == null) { return Vector3.zero; }
		
		switch(_dialogstyle) {
			case Dialogstyle.LookAtPlayer:
				if(_hasCustomPlayer) { return _customDialogPlayer.position + (_customDialogPlayer.forward * DialogDistance); }
				// The player shot frames the dialog point, raised by the height offset and shifted
				// along the object's left.
				return (_dialogTransform.position + Vector3.up * DialogTargetHeightOffset + -_dialogTargetTransform.right * DialogTargetSideOffset);
			case Dialogstyle.LookAtNpc:
				if(_hasCustomNpc) { return _customDialogNpc.position + (_customDialogNpc.forward * DialogDistance); }
				return (_dialogTargetTransform.position + Vector3.up * DialogTargetHeightOffset + -_dialogTargetTransform.right * DialogTargetSideOffset);
			default:
				return Vector3.zero;
		}
	}
	
	/// <summary>
	/// isTest uses the target pitch instead of the eased one, giving the resting dialog position;
	/// non-dialog styles orbit _targetTrans.
	/// </summary>
	Vector3 CalculatePosition(float dist, float rotationY = 0.0f, bool isTest = false) {
		switch(_cameraStyle) {
			case CameraStyle.InDialog:
				if(!isTest) {
					if(_hasCustomNpc && _dialogstyle == Dialogstyle.LookAtNpc) {
						if(_dialogEntry) { return CalculateDialogLookAtPosition() + Quaternion.Euler(_curLookDownAngle, rotationY, 0.0f) * -Vector3.forward * dist; }
						return _customDialogNpc.position;
					}
					else if(_hasCustomPlayer && _dialogstyle == Dialogstyle.LookAtPlayer) {
						if(_dialogEntry) { return CalculateDialogLookAtPosition() + Quaternion.Euler(_curLookDownAngle, 0.0f + rotationY, 0.0f) * -Vector3.forward * dist; }
						return _customDialogPlayer.position;
					}
					else {
						return CalculateDialogLookAtPosition() + Quaternion.Euler(_curLookDownAngle, 0.0f + rotationY, 0.0f) * -Vector3.forward * dist;
					}
				}
				else {
					if(_hasCustomNpc && _dialogstyle == Dialogstyle.LookAtNpc) { return CalculateDialogLookAtPosition() + Quaternion.Euler(_targetLookDownAngle, rotationY, 0.0f) * -Vector3.forward * dist; }
					else if(_hasCustomPlayer && _dialogstyle == Dialogstyle.LookAtPlayer) { return CalculateDialogLookAtPosition() + Quaternion.Euler(_targetLookDownAngle, 0.0f + rotationY, 0.0f) * -Vector3.forward * dist; }
					else { return CalculateDialogLookAtPosition() + Quaternion.Euler(_targetLookDownAngle, 0.0f + _targetRotationOffset, 0.0f) * -Vector3.forward * dist; }
				}
			default:
				return (_targetTrans.position + Quaternion.Euler(_curLookDownAngle, 0.0f + rotationY, 0.0f) * -Vector3.forward * dist);
		}
	}
	
	/// <summary>
	/// Eases the target each frame toward the current style's anchor; other styles keep the last
	/// anchor. It ends when the squared gap falls below TargetTransStopDistance.
	/// </summary>
	IEnumerator TargetTransFollow() {
		_targetTransIsFollowing = true;
		while(true) {
			switch(_cameraStyle) {
				case CameraStyle.Normal:
					_targetTransDesiredPos = _normalTransform.position;
					break;
				case CameraStyle.Zoomed:
					_targetTransDesiredPos = _zoomedTransform.position;
					break;
			}
			
			_targetTrans.position = Vector3.SmoothDamp(_targetTrans.position, _targetTransDesiredPos, ref _velTargetTrans, TargetTransFollowDampTime);
			
			if(Vector3.SqrMagnitude(_targetTrans.position - _targetTransDesiredPos) < TargetTransStopDistance) {
				// Clearing the flag lets LateUpdate start following again once the leash is
				// exceeded.
				_targetTransIsFollowing = false;
				yield break;
			}
			yield return null;
		}
	}
	
	/// <summary>
	/// Look-at point is computed once at the start; the loop ends only when the SmoothDamp velocity
	/// becomes exactly zero.
	/// </summary>
	IEnumerator TargetTransTransition() {
		_targetTransDesiredPos = CalculateDialogLookAtPosition();
		while(true) {
			_targetTrans.position = Vector3.SmoothDamp(_targetTrans.position, _targetTransDesiredPos, ref _velTargetTrans, TargetTransformDampTime);
			
			if(_velTargetTrans == Vector3.zero) { yield break; }
			yield return null;
		}
	}
	
	/// <summary>
	/// Linecasts from the target to the four near-plane corners from Helper.ClipPlaneAtNear and to
	/// the camera point, returning the smallest hit distance or -1 when none hit.
	/// </summary>
	float CheckCameraPoints(Vector3 from, Vector3 to) {
		float nearestDistance = -1.0f;
		RaycastHit hitInfo;
		
		Helper.ClipPlanePoints clipPlanePoints = Helper.ClipPlaneAtNear(from, to);

		if(Physics.Linecast(from, clipPlanePoints.UpLeft, out hitInfo, _occlusionLayerMask)) { nearestDistance = hitInfo.distance; }
		
		if(Physics.Linecast(from, clipPlanePoints.DownLeft, out hitInfo, _occlusionLayerMask)) {
			if(hitInfo.distance < nearestDistance || nearestDistance == -1.0f) { nearestDistance = hitInfo.distance; }
		}
		
		if(Physics.Linecast(from, clipPlanePoints.UpRight, out hitInfo, _occlusionLayerMask)) {
			if(hitInfo.distance < nearestDistance || nearestDistance == -1.0f) { nearestDistance = hitInfo.distance; }
		}
		
		if(Physics.Linecast(from, clipPlanePoints.DownRight, out hitInfo, _occlusionLayerMask)) {
			if(hitInfo.distance < nearestDistance || nearestDistance == -1.0f) { nearestDistance = hitInfo.distance; }
		}
		
		//purpose is to have the camera placed bet. target and camera when the camera collider is near the wall, 
		if(Physics.Linecast(from, to + _maincamTransform.forward * -_maincam.nearClipPlane, out hitInfo, _occlusionLayerMask)) {
			if(hitInfo.distance < nearestDistance || nearestDistance == -1.0f) { nearestDistance = hitInfo.distance; }
		}
		
		return nearestDistance;
	}
	
	/// <summary>
	/// Places target and camera instantly without easing; Menu and Overview keep the previous
	/// target anchor.
	/// </summary>
	public void JumpToDesiredPosition(bool setRotation, float rot = 0.0f) {
		if(setRotation) { _rotationOffset = rot; }
		switch(_cameraStyle) {
			case CameraStyle.Normal:
				_targetTransDesiredPos = _normalTransform.position;
				break;
			case CameraStyle.Zoomed:
				_targetTransDesiredPos = _zoomedTransform.position;
				break;
			case CameraStyle.InDialog:
				_targetTransDesiredPos = CalculateDialogLookAtPosition();
				break;
		}
		_targetTrans.position = _targetTransDesiredPos;
		CalculateDesiredPosition(0);
		_maincamTransform.position = _desiredPosition;
	}
	
	/// <summary>
	/// Resting dialog camera position at DialogDistance and the target yaw, available before the
	/// easing finishes.
	/// </summary>
	public Vector3 GetDesiredPos() { return CalculatePosition(DialogDistance, _targetRotationOffset, true); }
	public Vector3 GetDialogLookAtPos() { return CalculateDialogLookAtPosition(); }

	/// <summary>
	/// Values start at 1 and are set explicitly.
	/// </summary>
	public enum CameraStyle {
		Overview  = 1,
		Normal    = 2,
		Zoomed    = 3,
		InDialog  = 4,
		Menu      = 5,
		Teleporting = 6,
        PlayIntro = 7
	}
	
	public enum Dialogstyle {
		LookAtPlayer = 1,
		LookAtNpc    = 2,
		LookNormal   = 3
	}

}
