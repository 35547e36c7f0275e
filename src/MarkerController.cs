/*
 * Animates one marker at a chosen ground point. ShowMarker drops the mesh from Height above the
 * point onto it, and on landing EmitAndHover starts an endless hover, a short dust burst and an
 * impact sound that depends on the ground. Update spins the marker every frame. While the marker
 * is active, Update hides it once KyaraController.Inst's transform comes within the squared
 * distance HidesqDist of the point. Start must run before the other methods, because it publishes
 * Inst and caches the mesh, particle system, audio source and Ground layer mask.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MarkerController : MonoBehaviour {

    public GoEaseType EaseTypeIn;
    public GoEaseType EaseTypeOut;
    public GoEaseType EaseTypeHover;

    public enum GroundType {
        Stone=1,
        Grass=2,
        Gravel=3,
        Sand=4,
        Wood=5
    }

    /// <summary>
    /// Fractions of a full turn per second on each axis; Update multiplies by 360 to get degrees.
    /// </summary>
    public Vector3 rotationsPerSecond=new Vector3(0,0.1f,0);
    /// <summary>
    /// Compared with a squared distance, so the default 4 means a radius of 2 units.
    /// </summary>
    public float HidesqDist=4f;
    public float AnimationTimeIn=1f, AnimationTimeOut=1f;
    public float HoverHeight=1f;
    public float HoverTime=0.5f;
    public float EmitTime=0.5f;
    public float Height=1f;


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




    public static MarkerController Inst { get; private set; }

    bool _isActive;

    Transform _targetTrans, _t;

    /// <summary>
    /// Ground point the marker was last shown at; the in, hover and out tweens all take their
    /// targets from it.
    /// </summary>
    Vector3 _tpos;

    GoTween _inTween, _outTween, _hoverTween;

    GameObject _mesh;
    ParticleSystem _dustClouds;

    int _groundMask;

    AudioSource _aSource;
    GroundType _gType;
    

	void Start () {
        Inst=this;

        _t=transform;
        _targetTrans=KyaraController.Inst.transform;

        _mesh=_t.Find("newmarker").gameObject;

        _dustClouds=GetComponent<ParticleSystem>();

        int groundLayer=LayerMask.NameToLayer("Ground");
        _groundMask=1<<groundLayer;

        _aSource=GetComponent<AudioSource>();


        _dustClouds.enableEmission=false;
        _mesh.SetActive(false);
	}

    public void ShowMarker(Vector3 pos) {
        _dustClouds.enableEmission=false;
        
        // Removes every running tween so a call made mid-animation restarts the sequence instead
        // of competing with the old tweens.
        Go.removeTween(_inTween);
        Go.removeTween(_hoverTween);
        Go.removeTween(_outTween);

        _mesh.SetActive(true);

        _t.position=pos+new Vector3(0,Height,0);

        _tpos=pos;

        _isActive=true;

        _inTween=new GoTween(_t,AnimationTimeIn,
            new GoTweenConfig()
            .setEaseType(EaseTypeIn)
            .position(pos,false)
            .onComplete(delegate(AbstractGoTween originalTween) {
                StartCoroutine(EmitAndHover());
            })
            );

        Go.addTween(_inTween);

        // Runs in the same call that starts the in tween, so the dust colour and ground type are
        // already set when EmitAndHover plays the impact sound.
        UpdateGroundType();
    }

    public IEnumerator EmitAndHover() {
        Go.removeTween(_hoverTween);

        // Iterations of -1 with PingPong loop the marker between the point and HoverHeight above
        // it until HideMarker or ShowMarker removes the tween.
        _hoverTween=new GoTween(_t,HoverTime,
            new GoTweenConfig()
            .setEaseType(EaseTypeHover)
            .position(_tpos+new Vector3(0,HoverHeight,0),false)
            .setIterations(-1,GoLoopType.PingPong)
            );

        Go.addTween(_hoverTween);

        _dustClouds.enableEmission=true;

        PlayImpactAudio();

        yield return new WaitForSeconds(EmitTime);
        _dustClouds.enableEmission=false;
    }

    /// <summary>
    /// Raises the marker back to Height above the point and deactivates the mesh only when that
    /// tween completes; _isActive drops at once, so Update stops checking distance.
    /// </summary>
    public void HideMarker() {
        _outTween=new GoTween(_t,AnimationTimeOut,
        new GoTweenConfig()
        .setEaseType(EaseTypeOut)
        .position(_tpos+new Vector3(0,Height,0),false)
        .onComplete(delegate (AbstractGoTween originalTween) { 
            _mesh.SetActive(false);
        })
        );

        Go.removeTween(_hoverTween);
        Go.removeTween(_inTween);

        Go.addTween(_outTween);

        _isActive=false;
    }

    void UpdateGroundType() {
        RaycastHit hit;

        // Casts straight down from 1 unit above the point against the Ground layer only; on a miss
        // the previous dust colour and ground type stay in place.
        if(!Physics.Raycast(_tpos+new Vector3(0,1,0), Vector3.down,out hit,Mathf.Infinity,_groundMask)) {
            return;
        }
        // The Rock tag maps to Stone; any tag outside these five cases leaves the previous colour
        // and ground type unchanged.
        switch(hit.collider.tag) {
            case "Wood":
                _dustClouds.renderer.material.color=WoodParticleColor;
                _gType=GroundType.Wood;
                break;
            case "Sand":
                _dustClouds.renderer.material.color=SandParticleColor;
                _gType=GroundType.Sand;
                break;
            case "Rock":
                _dustClouds.renderer.material.color=StoneParticleColor;
                _gType=GroundType.Stone;
                break;
            case "Gravel":
                _dustClouds.renderer.material.color=GravelParticleColor;
                _gType=GroundType.Gravel;
                break;
            case "Grass":
                _dustClouds.renderer.material.color=GrassParticleColor;
                _gType=GroundType.Grass;
                break;
        }
    }

    void PlayImpactAudio() {
        switch(_gType) {
            case GroundType.Wood:
                _aSource.PlayOneShot(WoodClip);
                break;
            case GroundType.Sand:
                _aSource.PlayOneShot(SandClip);
                break;
            case GroundType.Stone:
                _aSource.PlayOneShot(StoneClip);
                break;
            case GroundType.Gravel:
                _aSource.PlayOneShot(GravelClip);
                break;
            case GroundType.Grass:
                _aSource.PlayOneShot(GrassClip);
                break;
        }
    }
	
	void Update () {

        float t=Time.deltaTime;
        // Example: at 60 fps deltaTime is about 0.0167, and times 360 that is 6, so
        // rotationsPerSecond (0,0.1,0) turns 0.6 degrees per frame, or 36 degrees per second.
        t*=360;

        Quaternion q=Quaternion.Euler(rotationsPerSecond*t);
        _t.rotation=_t.rotation*q;

        if(!_isActive) {
            return;
        }

        if(Vector3.SqrMagnitude(_tpos-_targetTrans.position)<HidesqDist) {
            HideMarker();
        }
	}
}
