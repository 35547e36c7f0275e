/*
 * NGUI version of the fader: a singleton drives a UITexture's alpha through coroutines, and each
 * StartFade overload ends in the three-argument one, which stops any running fade first. Fading in
 * lowers alpha to 0 and then disables the texture. Fading out enables the texture and raises alpha
 * to 1.
 */
using UnityEngine;
using System.Collections;

public class TextureFadeNGUI : MonoBehaviour {

    private TweenAlpha _tween;
    private UITexture _texture;
    /// <summary>
    /// The default duration for the overloads that take none; it is set only here.
    /// </summary>
    private float _fadeDuration = 1f;

    public static TextureFadeNGUI Inst { get; private set; }
    void Awake() 
    {
        _texture = GetComponent<UITexture>();
        Inst = this;
    }

    #region Public
    public void StartFade(bool fadeIn, System.Action onComplete)
    {
        StartFade(fadeIn, _fadeDuration, onComplete);
    }

    public void StartFade(bool fadeIn)
    {
        StartFade(fadeIn, _fadeDuration, null);
    }

    public void StartFade(bool fadeIn, float duration)
    {
        StartFade(fadeIn, duration, null);
    }

    public void StartFade(bool fadeIn, float duration, System.Action onComplete)
    {
        StopAllCoroutines();

        if (fadeIn) 
            StartCoroutine(FadeIn(duration, onComplete));
        else
            StartCoroutine(FadeOut(duration, onComplete));
    }  
    #endregion

    #region Local

    IEnumerator FadeIn(float duration, System.Action onComplete)
    {
        // Alpha is not reset, so the fade starts from its current value: alpha 0.5 with duration 2
        // falls by 0.5 per second and reaches 0 in about 1 second.
        float colorDelta = 1.0f / duration;


        while (_texture.alpha > 0.0f)
        {
            _texture.alpha -= colorDelta * Time.deltaTime;
            yield return new WaitForEndOfFrame();
        }
        _texture.enabled = false;

        if (onComplete != null)
            onComplete();
    }

    IEnumerator FadeOut(float duration, System.Action onComplete)
    {
        // The texture is enabled before alpha rises, so the fade is drawn from its first step.
        _texture.enabled = true;

        float colorDelta = 1.0f / duration;

        while (_texture.alpha < 1.0f)
        {
            _texture.alpha += colorDelta * Time.deltaTime;
            yield return new WaitForEndOfFrame();
        }


        if (onComplete != null)
            onComplete();

    }
    #endregion
}
