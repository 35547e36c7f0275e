/*
 * Shows a splash screen: after a short wait it starts loading the Qtest3Arena scene in the
 * background with activation held back, then runs one fade. It then waits DisplaySplashDelay
 * seconds or until a click or Escape, and runs the opposite fade, whose callback finally lets the
 * loaded scene activate.
 */
using System.Collections;
using UnityEngine;

public class GameStart : MonoBehaviour {
    public float WaitAtStartBeforeFadeIn = 2f;
    public float SplashFadeDuration = 3f;
    public float DisplaySplashDelay = 5f;

    AsyncOperation _async;

    IEnumerator Start () {
        yield return new WaitForSeconds (WaitAtStartBeforeFadeIn);

        _async = Application.LoadLevelAsync ("Qtest3Arena");
        _async.allowSceneActivation = false;

        TextureFade.Inst.StartFade (false, SplashFadeDuration, () => { StartCoroutine (Waiting ()); });
        yield return _async;
    }

    IEnumerator Waiting () {
        float timer = 0f;

        while (timer < DisplaySplashDelay) {
            if (Input.GetMouseButtonDown (0) || Input.GetKeyDown (KeyCode.Escape)) {
                break;
            }

            timer += Time.deltaTime;
            yield return null;
        }

        TextureFade.Inst.StartFade (true, SplashFadeDuration, () => { _async.allowSceneActivation = true; });
    }
}
