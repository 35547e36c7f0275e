/*
 * Drives the player character: it moves a NavMeshAgent toward points clicked through InputMgr,
 * picks run, walk or hands-walking speed, and feeds the animator. Running builds fatigue; above 10
 * the character halts, plays a catch-breath animation and then resumes the stored destination with
 * the move mode and lock-on that gotoTarget deferred. On arrival it either turns toward an
 * interaction target and raises interactWithObject, or starts cycling random idle animations.
 * Footsteps and teleports tint particles, and footsteps pick sounds, from the tagged ground below.
 * Inst is the last instance to run Awake.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(Animator))]
[RequireComponent(typeof(NavMeshAgent))]
public class KyaraController : MonoBehaviour {
	public enum GroundType {
		Stone = 1,
		Grass = 2,
		Gravel = 3,
		Sand = 4,
		Wood = 5
	}

	public Color StoneParticleColor;
	public Color GrassParticleColor;
	public Color GravelParticleColor;
	public Color SandParticleColor;
	public Color WoodParticleColor;

	public AudioClip StoneClip;
	public AudioClip GrassClip;
	public AudioClip GravelClip;
	public AudioClip SandClip;
	public AudioClip WoodClip;
    public float FootstepVolume = 0.7f;

	/// <summary>
	/// A click farther than this from the character starts a run (mode 0); a nearer one walks (mode
	/// 1).
	/// </summary>
	public float RunDistanceThreshold = 10f;
	public float RunSpeed = 10f;
	public float RunAcceleration = 30f;
	public float WalkSpeed = 5f;
	public float WalkAcceleration = 15f;
	public float WalkOnHandsSpeed = 5f;
	public float WalkOnHandsAcceleration = 15f;
	public float CatchBreathDistanceThreshold = 17f;
	public float RunFatigueBuildRate = 1f;
	public float WalkFatigueDecreaseRate = 0.5f;
	public float NotMovingFatigueDecreaseRate = 2f;
	public float PickupDialogDelay = 1f;
	public float InteractDialogDelay = 1f;
    /// <summary>
    /// Compared with the squared horizontal distance in IsNearEnough, so 5 means arrival within
    /// about 2.24 units.
    /// </summary>
    public float targetErrorAllowedSquare = 5f;
	public float FaceNpcSpeed = 5f;
	public float TeleportEmitTime = 0.2f;

    /// <summary>
    /// Notification number that, once that notification is fully opaque, switches the character to
    /// walking on hands.
    /// </summary>
    public int NotificationForHandstand;

    public static event System.Action<bool, InterActObject, Vector3> interactWithObject;
	public static event System.Action telePortDoneAction;
	public static event System.Action AnimationDone;
	public static event System.Action ArrivedAtTarget;
	
	public static KyaraController Inst {get; private set;}

	private NavMeshAgent _navmeshAgent;
    private Animator _animator;
	private bool _isMoving;
	private Transform _t;
	private Vector3 _destination;
	private bool _isLockedOnTarget;
	private Vector3 _lookVector;
	private int _groundMask;
	private InterActObject _interActObject;
	private Transform _dialogCamTransform;
	private Transform _normalCamTransform;
	private Transform _zoomedCamTransform;
	private AudioSource _aSource;

    public ParticleSystem dustClouds;
	private ParticleSystem _teleportParticles;
	
	/// <summary>
	/// Move modes: 0 runs, 1 walks, 2 walks on hands; the animator's MoveMode takes the same
	/// numbers. It starts at -1, no mode, so the first ChangeMoveMode always applies its speed.
	/// </summary>
	private int _moveMode = -1;
	private bool _onHands;
	private bool _catchBreath;
	private float _fatigue;
	private bool _resting;
	/// <summary>
	/// Move mode and lock-on chosen by a click that came while resting or catching breath;
	/// CatchBreath applies them when the rest ends.
	/// </summary>
	private int _delayedMoveMode;
	private bool _delayedTowardsNpc;

	private GroundType _gType;
	
	void Awake () {
		_navmeshAgent = GetComponent<NavMeshAgent>();
		_animator = GetComponent<Animator>();
		InputMgr.GotoTargetAction += gotoTarget;
		InputMgr.TeleportAction += teleportActionHandler;
		DialogMgr.exitdialogEvent += DialogEndHandler;
	    UINotifications.NotificationFullyOpaqueEvent += OnHandstandNotification;

		_isMoving = false;
		_dialogCamTransform = transform.Find("_dialogCam");
		_normalCamTransform = transform.Find("_normalCam");
		_zoomedCamTransform = transform.Find("_zoomedCam");
		_t = transform;

		Inst = this;

		// A child named TeleportParticles with a ParticleSystem must exist, or Awake throws here.
		_teleportParticles = _t.Find("TeleportParticles").GetComponent<ParticleSystem>();
		_teleportParticles.enableEmission = false;
		int layerInt = LayerMask.NameToLayer("Ground");
		// Mask with only the Ground layer bit set, so the ground raycast ignores every other
		// layer.
		_groundMask = (1 << layerInt);

		//audio
		_aSource = GetComponent<AudioSource>();
	}

	/// <summary>
	/// Removes the same four handlers Awake added, since the static events would otherwise keep
	/// calling into a destroyed controller.
	/// </summary>
	void OnDestroy() {
		InputMgr.GotoTargetAction -= gotoTarget;
		InputMgr.TeleportAction -= teleportActionHandler;
		DialogMgr.exitdialogEvent -= DialogEndHandler;
	    UINotifications.NotificationFullyOpaqueEvent -= OnHandstandNotification;
	}

	public Transform GetDialogCamTransform() {
		return _dialogCamTransform;
	}
	
	public Transform GetNormalCamTransform() {
		return _normalCamTransform;
	}

	public Transform GetZoomedCamTransform() {
		return _zoomedCamTransform;
	}

    private void DialogEndHandler(bool start, InterActObject iao, Vector3 pos) {
		if (!start) {
			StartCoroutine("RandomizeIdle");
		}
	}

    private void OnHandstandNotification(int num) {
        if (num == NotificationForHandstand) {
            OnHands(true);
        }
    }

    /// <summary>
    /// The agent is disabled while the transform is set directly and enabled again afterwards, so
    /// the jump is not driven by the agent; ChangeColors(false) tints the teleport particles for
    /// the ground at the new spot.
    /// </summary>
    private void teleportActionHandler(Vector3 tpos, Quaternion rot) {
		_isMoving = false;
        _navmeshAgent.enabled = false;
        dustClouds.enableEmission = false;
        _t.position = tpos;
        _t.rotation = rot;
		ChangeColors(false);

		if (telePortDoneAction != null) {
			telePortDoneAction();
		}

		CameraMgr2.Inst.JumpToDesiredPosition(true, rot.eulerAngles.y);
        _navmeshAgent.enabled = true;
		
		StartCoroutine(TeleportEmission());
	}
	
	/// <summary>
	/// While resting or catching breath, the destination is only stored; CatchBreath hands it to
	/// the agent later. Example with threshold 10: a click 12 units away picks run, one 8 units
	/// away picks walk.
	/// </summary>
	private void gotoTarget(ClickData cd, bool towardsNPC) {
		StopCoroutine("RandomizeIdle");
		_animator.SetInteger("RandomIdle", 0);
        _isMoving = true;
        _destination = cd.HitPoint;

		if (!_catchBreath && !_resting) {
        	_navmeshAgent.SetDestination(_destination);
		}

		if (_onHands) {
			ChangeMoveMode(2);
		}
		else {
			float dist = Vector3.Distance(_t.position, _destination);
	        if (!_catchBreath && !_resting) {
	            ChangeMoveMode((dist > RunDistanceThreshold) ? 0 : 1);
			}
	        else {
				_delayedMoveMode = (dist > RunDistanceThreshold) ? 0 : 1;
	        }
		}

        if (!_resting && !_catchBreath) {
            _isLockedOnTarget = towardsNPC;
		}
        else {
			_delayedTowardsNpc = towardsNPC;
			_isLockedOnTarget = false;
        }

        if(towardsNPC) {
			MarkerController.Inst.HideMarker();
            // A click towards an NPC must carry an IAObject with a DialogPointObject; its forward
            // is the direction TurnToTarget later faces.
            _lookVector = cd.IAObject.DialogPointObject.forward;
			_interActObject = cd.IAObject;
        }
    }

	/// <summary>
	/// Does nothing when the mode is unchanged, so speeds are not reset. While on hands any request
	/// becomes mode 2, and is ignored once already in mode 2.
	/// </summary>
	private void ChangeMoveMode(int newMode) {
		if (newMode != _moveMode) {
			if (_onHands) {
				if (_moveMode == 2) {
					return;
				}

				_moveMode = 2;
				_animator.SetInteger("MoveMode", 2);
				_navmeshAgent.speed = WalkOnHandsSpeed;
				_navmeshAgent.acceleration = WalkOnHandsAcceleration;
			}
			else {
				_moveMode = newMode;
				_animator.SetInteger("MoveMode", newMode);
				_navmeshAgent.speed = (_moveMode == 0) ? RunSpeed : WalkSpeed;
				_navmeshAgent.acceleration = (_moveMode == 0) ? RunAcceleration : WalkAcceleration;
			}
		}
	}

    /// <summary>
    /// Started by name so StopCoroutine("RandomizeIdle") can end it. On hands it sets idle 3 once
    /// and stops; otherwise it waits 10 s, then every 10 s plays a variant for one second.
    /// </summary>
    private IEnumerator RandomizeIdle() {
		if (_onHands) {
			_animator.SetInteger("RandomIdle", 3);
			yield break;
		}

    	yield return new WaitForSeconds(10f);

        while (true) {
            //random idle animations from 1 - 2
            _animator.SetInteger("RandomIdle", Random.Range(1,3));
            yield return new WaitForSeconds(1f);
            _animator.SetInteger("RandomIdle", 0); //back to idle
            yield return new WaitForSeconds(9f);
        }
    }

	public void PlayInteract() {
		_animator.SetTrigger("Interact");
		// AnimationDone fires after the fixed delay, not when the clip ends.
		StartCoroutine(AnimationDoneNotify(InteractDialogDelay));
	}

	public void PlayPickup() {
		_animator.SetTrigger("Pickup");
		StartCoroutine(AnimationDoneNotify(PickupDialogDelay));
	}

	public void Float(bool enable) {
		_animator.SetBool("Floating", enable);
	}

	public void OnHands(bool enable) {
		_onHands = enable;
		ChangeMoveMode(enable ? 2 : 1);
	}

	/// <summary>
	/// Ignores height. Example: offsets of 1 and 2 on x and z give 1 + 4 = 5, which is not below 5,
	/// so not yet near.
	/// </summary>
	private bool IsNearEnough(Vector3 pos1, Vector3 pos2) {
		Vector2 v1 = new Vector2(pos1.x, pos1.z);
		Vector2 v2 = new Vector2(pos2.x, pos2.z);
		
		if ((v1 - v2).sqrMagnitude < targetErrorAllowedSquare) {
			return true;
		}
		
		return false;
	}

	/// <summary>
	/// Casts from one unit above the feet. Tag "Rock" maps to Stone; other tags or no hit keep the
	/// previous type, and before any match _gType is 0, which no case handles.
	/// </summary>
	private void UpdateGroundType() {
		RaycastHit hit;
		if (Physics.Raycast(_t.position + new Vector3(0f, 1f, 0f), Vector3.down, out hit, Mathf.Infinity, _groundMask)) {
			switch (hit.collider.tag) {
			case "Wood":
				_gType = GroundType.Wood;
				break;
			case "Sand":
				_gType = GroundType.Sand;
				break;
			case "Rock":
				_gType = GroundType.Stone;
				break;
			case "Gravel":
				_gType = GroundType.Gravel;
				break;
			case "Grass":
				_gType = GroundType.Grass;
				break;
			}
		}
	}

	/// <summary>
	/// true colors the run dust clouds, used by footsteps; false colors the teleport particles.
	/// </summary>
	private void ChangeColors(bool isRun) {
		UpdateGroundType();
		
		switch (_gType) {
		case GroundType.Wood:
			if (isRun) {
				dustClouds.renderer.material.color = WoodParticleColor;
			}
			else {
				_teleportParticles.renderer.material.color = WoodParticleColor;
			}
			break;
		case GroundType.Sand:
			if (isRun) {
				dustClouds.renderer.material.color = SandParticleColor;
			}
			else {
				_teleportParticles.renderer.material.color = SandParticleColor;
			}
			break;
		case GroundType.Stone:
			if (isRun) {
				dustClouds.renderer.material.color = StoneParticleColor;
			}
			else {
				_teleportParticles.renderer.material.color = StoneParticleColor;
			}
			break;
		case GroundType.Gravel:
			if (isRun) {
				dustClouds.renderer.material.color = GravelParticleColor;
			}
			else {
				_teleportParticles.renderer.material.color = GravelParticleColor;
			}
			break;
		case GroundType.Grass:
			if (isRun) {
				dustClouds.renderer.material.color = GrassParticleColor;
			}
			else {
				_teleportParticles.renderer.material.color = GrassParticleColor;
			}
			break;
		}
	}

	void Update () {
		// Fatigue above 10 means about 10 s of steady running at the default build rate of 1 per
		// second.
		if (_fatigue > 10f) {
			_catchBreath = true;
		}
		else {
			_catchBreath = false;
		}

		if (_isMoving) {
            dustClouds.enableEmission = (_moveMode == 0);

			if (_catchBreath) {
				Stop(0.2f, false);
				// CatchBreath zeroes fatigue before its first yield, which runs inside
				// StartCoroutine, so the next frame does not start it again.
				StartCoroutine(CatchBreath());
			}

			// Tested against the agent's current destination, so after Stop the shortened point
			// counts as arrival.
			if (IsNearEnough(_t.position, _navmeshAgent.destination)) {
	            _isMoving = false;
	            _animator.SetFloat("VelX",0f);
	            if (_isLockedOnTarget)
	            {
					_fatigue = 0f;
					MarkerController.Inst.HideMarker();
	                StartCoroutine(TurnToTarget());
	                StopCoroutine("RandomizeIdle");
	                if (interactWithObject != null) {
	                    interactWithObject(true, _interActObject, _t.position);
	                }
	            }
	            else
	            {
					if (ArrivedAtTarget != null && !_resting) {
						ArrivedAtTarget();
					}

					// A stop to catch breath is no idle: movement resumes after the rest.
					if (!_resting) {
						StartCoroutine("RandomizeIdle");
					}
	            }
			}
			else {
	            _animator.SetFloat("VelX",_navmeshAgent.velocity.magnitude);
				if (_moveMode == 0) {
					_fatigue += RunFatigueBuildRate * Time.deltaTime;
				}
				else if (_moveMode == 1) {
					// Walking lowers fatigue at 0.5 per second by default; standing still lowers
					// it at 2 per second and clamps it at 0.
					if (_moveMode > 0f) {
						_fatigue -= WalkFatigueDecreaseRate * Time.deltaTime;
					}
				}
			}
		}
		else {
			if (_fatigue > 0f) {
				_fatigue -= NotMovingFatigueDecreaseRate * Time.deltaTime;
			}
			else {
				_fatigue = 0f;
			}
            dustClouds.enableEmission = false;
		}
	}

	/// <summary>
	/// Sets the destination a short way along the current velocity. Example: velocity (4,0,0) and
	/// distance 0.5 stop 2 units ahead. The lock-on moves to _delayedTowardsNpc so CatchBreath can
	/// restore it.
	/// </summary>
	public void Stop(float distance, bool hideMarker) {
		_navmeshAgent.destination = _t.position + distance * _navmeshAgent.velocity;
		_delayedTowardsNpc = _isLockedOnTarget;
		_isLockedOnTarget = false;

		if (hideMarker) {
			MarkerController.Inst.HideMarker();
		}
	}

	/// <summary>
	/// Waits until the agent's velocity is exactly zero before disabling it. After the 2.2 s
	/// animation wait, _isMoving is set again so Update resumes the arrival checks against the
	/// re-set destination.
	/// </summary>
	private IEnumerator CatchBreath() {
		_catchBreath = false;
		_resting = true;
		_fatigue = 0f;

		while (_navmeshAgent.velocity != Vector3.zero) {
			yield return null;
		}
		
		//stop navigation component completely
		_navmeshAgent.enabled = false;

		//animation
		_animator.SetTrigger("CatchBreath");
		yield return new WaitForSeconds(2.2f);

		_isMoving = true;

		//restore navigation component
		_navmeshAgent.enabled = true;
		//set destination again after resting
		_navmeshAgent.SetDestination(_destination);
		
		_resting = false;
		ChangeMoveMode(_delayedMoveMode);
		_isLockedOnTarget = _delayedTowardsNpc;

		if (_isLockedOnTarget) {
			MarkerController.Inst.HideMarker();
		}
	}

	public void ManualDialogEntry(InterActObject iao) {
		StopCoroutine("RandomizeIdle");
		if (interactWithObject != null) {
			interactWithObject(true, iao, _t.position);
		}
	}

	public void SetAgentDestination(Vector3 pos) {
		_navmeshAgent.SetDestination(pos);
	}

	public void OnFootstep() {
		ChangeColors(true);
		switch (_gType) {
		case GroundType.Wood:
			_aSource.PlayOneShot(WoodClip, FootstepVolume);
			break;
		case GroundType.Sand:
			_aSource.PlayOneShot(SandClip, FootstepVolume);
			break;
		case GroundType.Stone:
			_aSource.PlayOneShot(StoneClip, FootstepVolume);
			break;
		case GroundType.Gravel:
			_aSource.PlayOneShot(GravelClip, FootstepVolume);
			break;
		case GroundType.Grass:
			_aSource.PlayOneShot(GrassClip, FootstepVolume);
			break;
		}
	}

	/// <summary>
	/// Stops once the dot product reaches 0.999, about 2.6 degrees off, or after 5 s so a blocked
	/// turn cannot spin forever.
	/// </summary>
	private IEnumerator TurnToTarget() {
		Quaternion targetRot = Quaternion.LookRotation(_lookVector);
		float timer = 0f;
		while (Vector3.Dot(_t.forward, _lookVector) < 0.999f) {
			if (timer > 5f) {
				break;
			}

			_t.rotation = Quaternion.Slerp(_t.rotation, targetRot, FaceNpcSpeed * Time.deltaTime);
			timer += Time.deltaTime;
			yield return new WaitForEndOfFrame();
		}
	}

	private IEnumerator TeleportEmission() {
		_teleportParticles.enableEmission = true;
		yield return new WaitForSeconds(TeleportEmitTime);
		_teleportParticles.enableEmission = false;
	}

    /// <summary>
    /// Resets rotation and makes the new position the destination, so the agent does not walk back
    /// to an older target.
    /// </summary>
    public void SetPosition(Vector3 pos)
    {
        _navmeshAgent.enabled = false;
        _t.position = pos;
		_t.rotation = Quaternion.identity;
        _navmeshAgent.enabled = true;
        _navmeshAgent.SetDestination(pos);
    }

	private IEnumerator AnimationDoneNotify(float time) {
		yield return new WaitForSeconds(time);
		if (AnimationDone != null) {
			AnimationDone();
		}
	}

	public bool IsOnHands() {
		return _onHands;
	}
}
