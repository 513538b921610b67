/*
 * Fades a full-screen black image to transparent over one second, then three seconds after start
 * fades it back to black and loads the "HowTo" scene once that fade completes.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class IntroView : MonoBehaviour {
    public Image blackScreen;

    private void Awake() {
        Application.targetFrameRate = 60;
        blackScreen.gameObject.SetActive(true);
    }

    private void Start() {
        blackScreen.DOColor(new Color(0f, 0f, 0f, 0f), 1f);
        // Clears any pending call first, so only one scene change is scheduled.
        CancelInvoke("GotoHowTo");
        Invoke("GotoHowTo", 3f);
    }

    private void GotoHowTo() {
        blackScreen.DOColor(Color.black, 1f).OnComplete(OnBlackScreenFadeIn);
    }

    private void OnBlackScreenFadeIn() {
        SceneManager.LoadScene("HowTo");
    }

    private void Update() {
    }
}
