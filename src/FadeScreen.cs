/*
 * Draws tex over the whole screen with one shared alpha and eases that alpha toward 1 or 0 through
 * named TeaTime queues. Awake publishes the component as Instance so other scripts can start
 * fades.
 */
using UnityEngine;
using matnesis.TeaTime;

public class FadeScreen : MonoBehaviour {
    public static FadeScreen Instance;
    public float alpha, fadeDuration = 2f;
    public Texture tex;

    private void Awake() {
        Instance = this;
    }

    public void FadeIn() {
        this.tt("@FadeIn").Loop(fadeDuration, t =>
        {
            // Each step closes the fraction t.deltaTime of the gap. Starting from 0 with a
            // fraction of 0.02, the first step gives 0.02.
            alpha = Mathf.Lerp(alpha, 1f, t.deltaTime);
        }).Immutable();
    }

    public void FadeOut() {
        this.tt("@FadeOut").Loop(fadeDuration, t =>
        {
            alpha = Mathf.Lerp(alpha, 0f, t.deltaTime);
        }).Immutable();
    }

    public void FadeOutFromStart() {
        alpha = 1f;
        this.tt("@FadeOutFromStart").Loop(fadeDuration, t =>
        {
            alpha = Mathf.Lerp(alpha, 0f, t.deltaTime);
        }).Immutable();
    }

    private void OnGUI() {
        GUI.color = new Color(GUI.color.r, GUI.color.g, GUI.color.b, alpha);
        GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), tex);
    }
}
