/*
 * Waits until player 0 presses any button, starts FadeScreen's fade to opaque, then loads
 * sceneName two seconds later. Two seconds is the same length as FadeScreen's default
 * fadeDuration.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Rewired;
using matnesis.TeaTime;

public class InitScene : MonoBehaviour {
    public string sceneName;

    // Use this for initialization
    void Start () {
        this.tt("@StartScene")
            .Wait(() =>
            {
                return ReInput.players.GetPlayer(0).GetAnyButtonDown();
            }, 0f)
            .Add(() =>
            {
                FadeScreen.Instance.FadeIn();
            })
            .Add(2f, () =>
            {
                SceneManager.LoadScene(sceneName);
            });
    }
}
