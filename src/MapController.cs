/*
 * Shows a map overlay when InputMgr enters the Overview state and hides it on any other state,
 * playing show and hide clips. It gives InputMgr the clip lengths as cooldowns, places a marker
 * for the character's position, and draws that marker after the map. IsShowing is static, shared
 * by every instance.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(Animation))]
public class MapController : HideShow {
    private string _showanimationName;
    private string _hideanimationName;
    private Animation _animation;
    public static bool IsShowing;
    private Transform _posMarker;
    
    private void Start()
    {
        renderer.material.renderQueue = 3999;
        _posMarker = transform.Find("kyaramarker");
        // Queue 4001 is after the map's 3999, so the marker draws on top.
        _posMarker.GetComponent<Renderer>().material.renderQueue = 4001;
        _animation = GetComponent<Animation>();
        _showanimationName = "mapanimation";
        _hideanimationName = "mapoutanimation";
        InputMgr.SetStateAction += cameraStyleChangedEventHandler;
        InputMgr.Inst.HideMapCooldown = _animation.GetClip(_hideanimationName).length;
        InputMgr.Inst.ShowMapCooldown = _animation.GetClip(_showanimationName).length;
        // The map starts hidden.
        StartCoroutine(HideMap());
    }

    private void OnDestroy() {
        InputMgr.SetStateAction -= cameraStyleChangedEventHandler;
    }
    
    private void cameraStyleChangedEventHandler(InputMgr.InputState iState)
    {
        if (iState == InputMgr.InputState.Overview)
        {
            ShowMap();
        }
        else
        {
            if (IsShowing)
            {
                // Stops a running hide before starting a fresh one.
                StopAllCoroutines();
                StartCoroutine(HideMap());
            }
        }
    }

    private void ShowMap()
    {
        PositionMarker();
        // Halts the character a short way ahead and hides its click marker while the map is open.
        KyaraController.Inst.Stop(0.5f, true);
        IsShowing = true;
        Show();
        _animation.Rewind(_showanimationName);
        _animation.Play(_showanimationName);
    }

    private IEnumerator HideMap()
    {
        _animation.Rewind(_hideanimationName);
        _animation.Play(_hideanimationName);
        while (animation.isPlaying)
        {
            yield return new WaitForEndOfFrame();
        }
        Hide(false);
        IsShowing = false;
    }

    private void PositionMarker()
    {
        Vector3 kpos = KyaraController.Inst.transform.position;
        
        // World z drives marker x and world x drives marker y. Example: z = 30 gives 1 and x 1.35,
        // z = -895 gives 0 and x -1.55; x = 400 gives y 1.1, x = -400 gives y -1.3.
        float Xperc = (925f + kpos.z - 30) / 925f;
        float newx = -1.55f + (2.9f)*Xperc;

        float Yperc = (800f + kpos.x - 400) / 800f;
        float newy = -1.3f + (2.4f) * Yperc;
        
        _posMarker.localPosition = new Vector3(newx, newy, 0f);
    }
}
