using System.Collections;
using UnityEngine;

public class FadeController : MonoBehaviour
{
    public CanvasGroup overlay;
    public float fadeTime = 0.5f;

    // Fades run in unscaled time, so that Quit works from the pause menu.
    public IEnumerator FadeOut()
    {
        return Fade(0, 1);
    }

    public IEnumerator FadeIn()
    {
        return Fade(1, 0);
    }

    IEnumerator Fade(float from, float to)
    {
        for (float t = 0; t < fadeTime; t += Time.unscaledDeltaTime)
        {
            overlay.alpha = Mathf.Lerp(from, to, t / fadeTime);
            yield return null;
        }
        overlay.alpha = to;
    }
}
