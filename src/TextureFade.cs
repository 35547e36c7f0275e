/*
 * Singleton full-screen fader that drives a GUITexture's alpha with coroutines. Every StartFade
 * overload ends in the three-argument one, which stops any running fade before starting the new
 * one, so only one fade runs at a time. Fading in clears the overlay: alpha starts at 1, falls to
 * 0, and then the texture is disabled. Fading out enables the texture, starts alpha at 0 and
 * raises it to 1. The optional callback runs after the loop ends.
 */
using UnityEngine;
using System.Collections;

public class TextureFade : MonoBehaviour {

    private GUITexture _gTexture;
    public float FadeDuration = 1f;

    /// <summary>
    /// Holds whichever instance ran Awake last.
    /// </summary>
    public static TextureFade Inst { get; private set; }
    void Awake() 
    {
        _gTexture = GetComponent<GUITexture>();
        Inst = this;
    }

    #region Public
    public void StartFade(bool fadeIn, System.Action onComplete)
    {
        StartFade(fadeIn, FadeDuration, onComplete);
    }

    public void StartFade(bool fadeIn)
    {
        StartFade(fadeIn, FadeDuration, null);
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
        // Resets alpha to fully opaque, so a fade in always runs its full length.
        SetAlpha(false);

        // Alpha change per second: a duration of 2 gives 0.5, so the change from 1 to 0 takes
        // about 2 seconds; a zero duration gives an infinite rate and ends the loop on the first
        // frame.
        float deltaColor = 1.0f / duration;

        while (_gTexture.color.a > 0.0f)
        {
            Color col = _gTexture.color;
            _gTexture.color = new Color(col.r, col.g, col.b, col.a - deltaColor * Time.deltaTime);
            yield return null;
        }
        _gTexture.enabled = false;

        if (onComplete != null)
            onComplete();
    }

    IEnumerator FadeOut(float duration, System.Action onComplete)
    {
        _gTexture.enabled = true;
        // The texture is enabled before alpha is set to 0, so the overlay is drawn from the first
        // frame on.
        SetAlpha(true);

        float deltaColor = 1.0f / duration;

        while (_gTexture.color.a < 1.0f)
        {
            Color col = _gTexture.color;
            _gTexture.color = new Color(col.r, col.g, col.b, col.a + deltaColor * Time.deltaTime);
            yield return new WaitForEndOfFrame();
        }

        if (onComplete != null)
            onComplete();

    }

    /// <summary>
    /// A clear value of true sets alpha to 0 and false sets it to 1; the RGB channels keep their
    /// values.
    /// </summary>
    void SetAlpha(bool clear)
    {
        Color col = _gTexture.color;
        _gTexture.color = new Color(col.r, col.g, col.b, clear ? 0.0f: 1.0f);
    }
    #endregion
}
