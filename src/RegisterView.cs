/*
 * Runs the registration scene by subscribing to the form's done and cancel events, both of which
 * lead to the main menu. When the saved suspended or deleted flag is set, it wipes all preferences
 * except game mode and language. A full-screen black image fades out on start and fades back in
 * before the scene switch. gotoSceneName carries the target scene from Goto to the fade-completion
 * callback.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.SceneManagement;
using DradaFen;

public class RegisterView : MonoBehaviour
{
    public RegistrationForm form;
    public Image blackScreen;

    private string gotoSceneName = string.Empty;

    private void Awake()
    {
        Application.targetFrameRate = 60;

        // The black image starts visible so the scene stays covered until Start fades its alpha to
        // zero over one second.
        blackScreen.gameObject.SetActive(true);
    }

    // Use this for initialization
    private void Start()
    {
        form.OnRegistrationCancelled += OnRegistrationCancel;
        form.OnRegistrationDone += OnRegistrationDone;

        //Se eliminò click su cancella
        if (PlayerPrefs.GetString("secretcode") == string.Empty)
        {
            form.loginPanel.cancelButton.gameObject.SetActive(true);
        }

        //Controllo sospeso o The End
        if (PlayerPrefs.GetInt("suspended") == 1 || PlayerPrefs.GetInt("deleted") == 1)
        {
            // Both values are read before DeleteAll so they survive the wipe; the language is
            // saved back under "systemlanguage".
            string gameMode = PlayerPrefs.GetString("gamemode");
            string systemLanguage = LabelManager.currentLanguage;

            PlayerPrefs.DeleteAll();
            PlayerPrefs.Save();

            PlayerPrefs.SetString("systemlanguage", systemLanguage);
            PlayerPrefs.SetString("gamemode", gameMode);
            PlayerPrefs.Save();
        }

        blackScreen.DOColor(new Color(0, 0, 0, 0), 1);
    }

    private void OnDisable()
    {
        form.OnRegistrationCancelled -= OnRegistrationCancel;
        form.OnRegistrationDone -= OnRegistrationDone;
    }

    private void OnRegistrationDone()
    {
        Goto("MainMenu");
    }

    private void OnRegistrationCancel()
    {
        Goto("MainMenu");
    }

    #region Transition

    private void Goto(string sceneName)
    {
        Alert.Hide();
        gotoSceneName = sceneName;

        // The scene loads only after the one-second fade to full black completes.
        blackScreen.DOColor(new Color(0, 0, 0, 1), 1).OnComplete(OnBlackScreenFadeIn);
    }

    private void OnBlackScreenFadeIn()
    {
        SceneManager.LoadScene(gotoSceneName);
    }

    #endregion
}
