/*
 * Runs a portrait login and registration UI with three routes (Facebook login, email login and
 * email registration) plus a lost-password request. Awake sets which panels start visible, and
 * Start wires the buttons, builds one FormValidation per form and subscribes to RegisterKit's
 * user-data events; OnDestroy removes those subscriptions. Email login, registration and
 * lost-password submits first check their validator, then pass a Hashtable of fields to
 * RegisterKit. Success callbacks store the returned hash and account type in PlayerPrefs and lead
 * to RegisterKit.RefreshUserData, whose ready event raises OnRegistrationDone. Failure callbacks
 * show a message and schedule BackToLoginForm after three seconds.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.XR;
using DG.Tweening;


namespace DradaFen
{
    /// <summary>
    /// Holds the scene references for the login panel and the three forms. The handlers below are
    /// only attached in Start, so they do nothing if Start returns early.
    /// </summary>
    public class RegistrationForm : MonoBehaviour
    {
        /// <summary>
        /// Invoked, after a null check, by OnUserDataReady once RegisterKit reports user data.
        /// </summary>
        public RegistrationFormEvent OnRegistrationDone;
        /// <summary>
        /// Invoked only from the login panel's cancel button, which Awake deactivates.
        /// </summary>
        public RegistrationFormEvent OnRegistrationCancelled;

        public LoginPanel loginPanel;
        public LoginForm loginForm;
        public LostPasswordForm lostPasswordForm;
        public RegisterForm registerForm;

        /// <summary>
        /// Maps Facebook field names to database field names. RetrieveFBData joins the
        /// facebookField values into the /me query, and RegisterWithFB copies each reply value
        /// under its databaseField.
        /// </summary>
        public FBFormField[] facebookFields;

        /// <summary>
        /// Both colours are copied into each FormValidation by CreateFormValidation.
        /// </summary>
        public Color highlightFieldColor = Color.red;
        public Color validFieldColor = Color.white;

        // Use this for initialization
        void Awake()
        {
            // Disables XR rendering and forces portrait orientation before any form is shown.
            XRSettings.enabled = false;
            Screen.orientation = ScreenOrientation.Portrait;

            // Starting state: only the login panel is active, and every form stays inactive until
            // a button opens it.
            loginPanel.cancelButton.gameObject.SetActive(false);
            loginPanel.panel.SetActive(true);
            loginForm.form.SetActive(false);
            registerForm.form.SetActive(false);
            lostPasswordForm.form.SetActive(false);

            // A zero-duration fade makes both backgrounds transparent at once, so the first Show
            // call fades them from 0 up to 0.75.
            loginForm.bacground.DOFade(0.0f, 0.0f);
            lostPasswordForm.bacground.DOFade(0.0f, 0.0f);
        }

        // Use this for initialization
        void Start()
        {
            // Without RegisterKit the method returns before adding listeners or building
            // validators, so none of the handlers below are connected.
            if (RegisterKit.instance == null)
            {
                Debug.LogError("RegistrationForm: No ServiceManager found.");
                return;
            }
                
            loginPanel.fbButton.onClick.AddListener(OnLoginFBButtonDown);
            loginPanel.emailButton.onClick.AddListener(OnLoginEmailButtonDown);
            loginPanel.cancelButton.onClick.AddListener(OnLoginCancelButton);
            loginForm.registerButton.onClick.AddListener(OnRegisterButtonDown);
            loginForm.backButton.onClick.AddListener(OnLoginBackButtonDown);
            loginForm.submitButton.onClick.AddListener(OnEmailSubmitButtonDown);
            loginForm.lostPasswordButton.onClick.AddListener(OnLostPasswordOpen);
            lostPasswordForm.submitButton.onClick.AddListener(OnLostPasswordSubmit);
            lostPasswordForm.backButton.onClick.AddListener(OnLostPasswordBack);
            registerForm.backButton.onClick.AddListener(OnRegisterBackButtonDown);
            registerForm.submitButton.onClick.AddListener(OnRegisterSendButtonDown);

            // The picture buttons are optional, and null references are skipped.
            if (registerForm.takePictureButton != null)
                registerForm.takePictureButton.onClick.AddListener(OnPictureTakeButtonDown);

            if (registerForm.selectPictureButton != null)
                registerForm.selectPictureButton.onClick.AddListener(OnPictureSelectButtonDown);

            // The validators must exist before any submit handler calls Check on them.
            CreateFormValidation();

            // These are static events, so OnDestroy must unsubscribe. Otherwise the events would
            // keep calling handlers on a destroyed component.
            RegisterKit.OnUserDataReady += OnUserDataReady;
            RegisterKit.OnUserDataError += OnUserDataError;
        }

        void OnDestroy()
        {
            RegisterKit.OnUserDataReady -= OnUserDataReady;
            RegisterKit.OnUserDataError -= OnUserDataError;
        }

        /// <summary>
        /// Target of the delayed Invoke calls in the error and lost-password handlers. It hides the
        /// alert and reactivates the login panel but leaves the forms as they are.
        /// </summary>
        void BackToLoginForm() {
            Alert.Hide();
            loginPanel.panel.SetActive(true);
        }

        void ShowLoginForm()
        {
            // Starts the panel at x = -1000 and slides it to x = 0 over 0.5 s with an in-out quart
            // ease.
            loginForm.panel.SetPosition(-1000.0f, 0.0f);

            // DOKill(false) stops a running hide tween without completing it. Its OnComplete,
            // which deactivates the form, therefore never fires after the form has been reopened.
            loginForm.panel.DOKill(false);
            loginForm.panel.DOLocalMoveX(0.0f, 0.5f).SetEase(Ease.InOutQuart);
            loginForm.bacground.DOFade(0.75f, 0.5f);

            // The form is activated immediately, while the slide and fade are still running.
            loginForm.form.SetActive(true);
        }

        void HideLoginForm()
        {
            loginForm.panel.DOKill(false);
            // Slides the panel to x = 1000 and deactivates the form only when the 0.5 s tween
            // completes. A ShowLoginForm call before then kills the tween, so the form stays
            // active.
            loginForm.panel.DOLocalMoveX(1000.0f, 0.5f).SetEase(Ease.InOutQuart).OnComplete(() => loginForm.form.SetActive(false));
            loginForm.bacground.DOFade(0.0f, 0.5f);
        }

        /// <summary>
        /// Alert callback that ignores the status string and requests fresh user data.
        /// </summary>
        void OnNoMailingAlert(string status)
        {
            RefreshUserData();
        }

        /// <summary>
        /// Same as OnNoMailingAlert; both register-success alerts end in RefreshUserData.
        /// </summary>
        void OnRegisterDoneAlert(string status)
        {
            RefreshUserData();
        }

        void OnLoginCancelButton()
        {
            if (OnRegistrationCancelled != null)
                OnRegistrationCancelled.Invoke();
        }

        /// <summary>
        /// Alert callback for error messages. It restores the login panel and hides the login and
        /// register forms, but not the lost-password form.
        /// </summary>
        void OnServerErrorAlert(string status)
        {
            loginPanel.panel.SetActive(true);
            HideLoginForm();
            registerForm.form.SetActive(false);
        }

        /// <summary>
        /// Builds the three validators. All of them share registerForm.toolTip and the two
        /// inspector colours.
        /// </summary>
        void CreateFormValidation()
        {
            loginForm.validation = new FormValidation();
            loginForm.validation.tooltip = registerForm.toolTip;
            loginForm.validation.errorColor = highlightFieldColor;
            loginForm.validation.validColor = validFieldColor;
            loginForm.validation.AddInputField(loginForm.emailField, LabelManager.GetLabel("label_fieldrequired"), FormValidation.Condition.Email);
            // The login password must be at least 6 characters long.
            loginForm.validation.AddInputField(loginForm.passwordField, LabelManager.GetLabel("label_fieldrequired"), FormValidation.Condition.MinChar, 6);

            lostPasswordForm.validation = new FormValidation();
            lostPasswordForm.validation.tooltip = registerForm.toolTip;
            lostPasswordForm.validation.errorColor = highlightFieldColor;
            lostPasswordForm.validation.validColor = validFieldColor;
            lostPasswordForm.validation.AddInputField(lostPasswordForm.emailField, LabelManager.GetLabel("label_fieldrequired"), FormValidation.Condition.Email);

            registerForm.validation = new FormValidation();
            registerForm.validation.tooltip = registerForm.toolTip;
            registerForm.validation.errorColor = highlightFieldColor;
            registerForm.validation.validColor = validFieldColor;

            // Register fields come from the inspector, and entries without a field object are
            // skipped. A RawImage picture field has neither component and so is never validated.
            foreach (FormField item in registerForm.fields)
            {
                if (item.field == null)
                    continue;

                InputField input = item.field.GetComponent<InputField>();
                Dropdown dropdown = item.field.GetComponent<Dropdown>();

                if (input != null)
                {
                    string tip = LabelManager.GetLabel(item.tooltip);

                    // For MinChar fields, "%" in the label is replaced by the limit. For example,
                    // a label "at least % characters" with minChars 8 becomes "at least 8
                    // characters".
                    if (item.condition == FormValidation.Condition.MinChar)
                        tip = tip.Replace("%", item.minChars + "");

                    registerForm.validation.AddInputField(input, tip, item.condition, item.minChars);
                }
                // An object carrying both an InputField and a Dropdown is registered twice, once
                // for each component.
                if (dropdown != null)
                    registerForm.validation.AddDropdown(dropdown, LabelManager.GetLabel(item.tooltip));
            }
        }

        void RefreshUserData()
        {
            RegisterKit.RefreshUserData();
        }

        void OnUserDataReady(Hashtable res)
        {
            // Final step of every successful route: clears the alert, then notifies listeners of
            // OnRegistrationDone.
            Alert.Hide();

            if (OnRegistrationDone != null)
                OnRegistrationDone.Invoke();
        }

        void OnUserDataError(Hashtable res)
        {
            // Any user-data failure sends the user back to the login panel through
            // OnServerErrorAlert.
            Alert.Show(LabelManager.GetLabel("error_service"), OnServerErrorAlert, "OK");
        }

        void OnLoginFBButtonDown()
        {
            // The login panel is hidden for the duration of the Facebook login. Error paths
            // restore it.
            loginPanel.panel.SetActive(false);
            Alert.Signal(LabelManager.GetLabel("registration_fb_login"));
            // The coroutine waits 0.5 s of real time, unaffected by Time.timeScale, before calling
            // FBConnect.Login.
            StartCoroutine(StartFBLogin());
        }

        IEnumerator StartFBLogin()
        {
            yield return new WaitForSecondsRealtime(0.5f);
            FBConnect.Login(OnFBLoginSuccess, OnFBLoginError);
        }

        void OnFBLoginError(Hashtable result)
        {
            Alert.Show(LabelManager.GetLabel("fb_error"), OnServerErrorAlert, "OK");
        }

        void OnFBLoginSuccess(Hashtable result)
        {
            // On a successful login, the profile is requested next; registration follows in
            // HandleAPIResult.
            RetrieveFBData();
        }

        void RetrieveFBData()
        {
            // Builds a comma list and then drops the trailing comma. For example, entries name and
            // email give "name,email," and the query becomes /me?fields=name,email.
            string fields = string.Empty;

            for (int t = 0; t < facebookFields.Length; t++)
                fields += facebookFields[t].facebookField + ",";

            fields = fields.Substring(0, fields.Length - 1);

            FBConnect.API("/me?fields=" + fields, HandleAPIResult, HandleAPIError);
        }

        void HandleAPIError(Hashtable result)
        {
            Alert.Show(LabelManager.GetLabel("fb_error"), OnServerErrorAlert, "OK");
        }

        void HandleAPIResult(Hashtable result)
        {
            // The profile sits under the reply's data key and must be a Hashtable for the cast.
            Hashtable data = (Hashtable)result["data"];
            RegisterWithFB(data);
        }

        void RegisterWithFB(Hashtable fbdata)
        {
            // Shared payload: the stored secretcode, the current language, account type
            // "facebook", the platform name and the three stored scores.
            Hashtable fields = new Hashtable();
            fields["code"] = PlayerPrefs.GetString("secretcode");
            fields["lg"] = LabelManager.currentLanguage;
            fields["accounttype"] = "facebook";
            fields["devicetype"] = Application.platform.ToString();
            fields["scoreL0"] = PlayerPrefs.GetInt("scoreL0");
            fields["scoreL1"] = PlayerPrefs.GetInt("scoreL1");
            fields["scoreL2"] = PlayerPrefs.GetInt("scoreL2");
            // Sent empty unless a facebookFields entry maps to databaseField "fb_link", because
            // the loop below would overwrite it.
            fields["fb_link"] = string.Empty;

            foreach (FBFormField item in facebookFields)
            {
                string val = string.Empty;

                // A Facebook value that is missing is sent as an empty string.
                if (fbdata[item.facebookField] != null)
                {
                    val = fbdata[item.facebookField].ToString();

                    // age_range and picture are nested objects. age_range keeps only its min
                    // value, and picture keeps data.url; every other field is sent as the value's
                    // ToString.
                    if (item.facebookField == "age_range")
                        val = ((Hashtable)fbdata["age_range"])["min"].ToString();

                    if (item.facebookField == "picture")
                        val = ((Hashtable)((Hashtable)fbdata["picture"])["data"])["url"].ToString();
                }

                // If two entries share a databaseField, the later one wins.
                fields[item.databaseField] = val;
            }

            RegisterKit.RegisterWithFB(fields, OnRegisterFBSuccess, OnRegisterFBError);
        }

        void OnRegisterFBSuccess(Hashtable res)
        {
            // The hash is stored for every reply that reaches this callback, before the status is
            // examined.
            PlayerPrefs.SetString("hash", res["hash"].ToString());
            PlayerPrefs.SetString("accounttype", "facebook");
            PlayerPrefs.Save();

            // newuser and exists lead to the success alert and newuser-nomailing to the no-mail
            // alert. Both alerts end in RefreshUserData; other statuses show no alert here.
            if (res["status"].ToString() == "newuser" || res["status"].ToString() == "exists")
                Alert.Show(LabelManager.GetLabel("registration_fb_success"), OnRegisterDoneAlert, "OK");

            if (res["status"].ToString() == "newuser-nomailing")
                Alert.Show(LabelManager.GetLabel("registration_success_nomail"), OnNoMailingAlert, "OK");
        }

        void OnRegisterFBError(Hashtable res)
        {
            // Statuses not listed here show no message, but the return to the login panel is still
            // scheduled.
            if (res["status"].ToString() == "servererror")
                Alert.Signal(LabelManager.GetLabel("error_service"));

            if (res["status"].ToString() == "suspended")
                Alert.Signal(LabelManager.GetLabel("error_suspended"));

            if (res["status"].ToString() == "deleted")
                Alert.Signal(LabelManager.GetLabel("error_deleted"));

            // Cancelling first keeps only one BackToLoginForm pending. Repeated errors restart the
            // 3 s delay instead of stacking calls.
            CancelInvoke("BackToLoginForm");
            Invoke("BackToLoginForm", 3.0f);
        }

        void OnLoginBackButtonDown()
        {
            HideLoginForm();
        }

        void OnLoginEmailButtonDown()
        {
            ShowLoginForm();
        }

        void OnEmailSubmitButtonDown()
        {
            // Check returns the number of failing fields. Any non-zero count leaves the form open
            // and sends nothing.
            int errors = loginForm.validation.Check();

            if (errors == 0)
            {
                Alert.Signal(LabelManager.GetLabel("registration_email_login"));

                string email = loginForm.emailField.text;
                string pass = loginForm.passwordField.text;

                RegisterKit.LoginWithEmail(email, pass, OnLoginEmailSuccess, OnLoginEmailError);
            }
        }

        void OnLoginEmailSuccess(Hashtable res)
        {
            PlayerPrefs.SetString("hash", res["hash"].ToString());
            PlayerPrefs.SetString("accounttype", "email");
            PlayerPrefs.Save();

            Alert.Signal(LabelManager.GetLabel("registration_email_login_success"));
            HideLoginForm();
            // User data is refreshed 2 s later, after the 0.5 s hide tween has finished and while
            // the success message is showing.
            Invoke("RefreshUserData", 2.0f);
        }

        void OnLoginEmailError(Hashtable res)
        {
            // wrongpassword and nouser share one message. Any status not matched shows nothing,
            // yet still returns to the login panel after 3 s.
            if (res["status"].ToString() == "wrongpassword" || res["status"].ToString() == "nouser")
                Alert.Signal(LabelManager.GetLabel("registration_email_login_failed"));

            if (res["status"].ToString() == "suspended")
                Alert.Signal(LabelManager.GetLabel("error_suspended"));

            if (res["status"].ToString() == "deleted")
                Alert.Signal(LabelManager.GetLabel("error_deleted"));
            

            CancelInvoke("BackToLoginForm");
            Invoke("BackToLoginForm", 3.0f);
        }

        void OnRegisterSendButtonDown()
        {
            int errors = registerForm.validation.Check();

            if (errors == 0)
            {
                // The register form is hidden at once. Only the failure path brings back the login
                // panel, not this form.
                registerForm.form.gameObject.SetActive(false);

                Hashtable fields = new Hashtable();
                // Same base payload as RegisterWithFB, with account type "email".
                fields["code"] = PlayerPrefs.GetString("secretcode");
                fields["lg"] = LabelManager.currentLanguage;
                fields["accounttype"] = "email";
                fields["devicetype"] = Application.platform.ToString();
                fields["scoreL0"] = PlayerPrefs.GetInt("scoreL0");
                fields["scoreL1"] = PlayerPrefs.GetInt("scoreL1");
                fields["scoreL2"] = PlayerPrefs.GetInt("scoreL2");
                List<BinaryParam> binaryfields = new List<BinaryParam>();

                foreach (FormField item in registerForm.fields)
                {
                    if (item.field == null)
                        continue;

                    InputField input = item.field.GetComponent<InputField>();
                    Dropdown dropdown = item.field.GetComponent<Dropdown>();
                    RawImage texture = item.field.GetComponent<RawImage>();

                    // A RawImage field becomes a JPEG upload under file_data, and only when it
                    // holds a texture. Its texture must be a Texture2D for the cast.
                    if (texture != null)
                    {
                        if (texture.texture != null)
                        {
                            byte[] bytes = ((Texture2D)texture.texture).EncodeToJPG();
                            binaryfields.Add(new BinaryParam("file_data", bytes, "Picture.jpg", "image/jpeg"));
                        }
                    }
                    else
                    {
                        string s_value = string.Empty;

                        if (input != null)
                            s_value = input.text;

                        // When both components exist, the dropdown's visible caption wins because
                        // it is assigned second. A field with neither component sends an empty
                        // string.
                        if (dropdown != null)
                            s_value = dropdown.captionText.text;

                        // Values are keyed by DBField, so two fields with the same DBField keep
                        // only the last value.
                        fields[item.DBField] = s_value;
                    }
                }

                Alert.Signal(LabelManager.GetLabel("registration_email_register"));

                RegisterKit.RegisterWithEmail(fields, binaryfields, OnRegisterEmailSuccess, OnRegisterEmailError);
            }
        }

        void OnRegisterEmailSuccess(Hashtable res)
        {
            // As in the Facebook flow, the hash is saved before the status check.
            PlayerPrefs.SetString("hash", res["hash"].ToString());
            PlayerPrefs.SetString("accounttype", "email");
            PlayerPrefs.Save();

            // success and success-nomailing choose different alerts; both lead to RefreshUserData.
            if (res["status"].ToString() == "success")
                Alert.Show(LabelManager.GetLabel("registration_email_success"), OnRegisterDoneAlert, "OK");

            if (res["status"].ToString() == "success-nomailing")
                Alert.Show(LabelManager.GetLabel("registration_success_nomail"), OnNoMailingAlert, "OK");
        }

        void OnRegisterEmailError(Hashtable res)
        {
            // Only "already" gets its own message, and every other status shows the generic
            // service error.
            if (res["status"].ToString() == "already")
                Alert.Signal(LabelManager.GetLabel("error_alreadyused"));
            else
                Alert.Signal(LabelManager.GetLabel("error_service"));

            CancelInvoke("BackToLoginForm");
            Invoke("BackToLoginForm", 3.0f);
        }

        void OnRegisterButtonDown()
        {
            // The login form slides out while the register form appears immediately, without a
            // tween.
            HideLoginForm();
            registerForm.form.SetActive(true);
        }

        void OnRegisterBackButtonDown()
        {
            // Reverses OnRegisterButtonDown: the login form slides back in and the register form
            // is switched off.
            ShowLoginForm();
            registerForm.form.SetActive(false);
        }

        void OnPictureTakeButtonDown()
        {
            // Camera and gallery share OnImagePicked, with a cropped image format.
            MobileKit.OpenImagePicker(MobileKitAction.Camera, MobileKitImageFormat.Cropped, OnImagePicked);
        }

        void OnPictureSelectButtonDown()
        {
            MobileKit.OpenImagePicker(MobileKitAction.Gallery, MobileKitImageFormat.Cropped, OnImagePicked);
        }

        void OnImagePicked(string result)
        {
            try
            {
                if (result.Contains("http://") || result.Contains("https://"))
                {
                    StartCoroutine(LoadFromWWW(result));
                }
                else
                {
                    // 200x200 is only an initial size, because LoadImage resizes the texture to
                    // the decoded image.
                    Texture2D texture = new Texture2D(200, 200);

                    byte[] bytes = File.ReadAllBytes(result);
                    texture.LoadImage(bytes);

                    registerForm.pictureField.texture = texture;
                }
            }
            catch (System.Exception e)
            {
                Debug.LogError(e.Message);
            }
        }

        IEnumerator LoadFromWWW(string url)
        {
            using WWW imgreq = new WWW(url);

            yield return imgreq;

            // On a download error the coroutine stops, and the picture is left unchanged.
            if (!string.IsNullOrEmpty(imgreq.error))
                yield break;

            Texture2D tex = new Texture2D(200, 200);
            imgreq.LoadImageIntoTexture(tex);

            registerForm.pictureField.texture = tex;
        }

        /// <summary>
        /// Both tweens run together: the lost-password form slides in from the left while the login
        /// form slides out to the right.
        /// </summary>
        void OnLostPasswordOpen()
        {
            ShowLostPasswordForm();
            HideLoginForm();
        }

        void OnLostPasswordBack()
        {
            // Mirror of OnLostPasswordOpen. Each Show call kills the matching hide tween, so quick
            // toggling leaves the shown form active.
            HideLostPasswordForm();
            ShowLoginForm();
        }

        void ShowLostPasswordForm()
        {
            // Same slide-in pattern as ShowLoginForm, applied to the lost-password panel.
            lostPasswordForm.panel.SetPosition(-1000.0f, 0.0f);

            lostPasswordForm.panel.DOKill(false);
            lostPasswordForm.panel.DOLocalMoveX(0.0f, 0.5f).SetEase(Ease.InOutQuart);
            lostPasswordForm.bacground.DOFade(0.75f, 0.5f);

            lostPasswordForm.form.SetActive(true);
        }

        void HideLostPasswordForm()
        {
            lostPasswordForm.panel.DOKill(false);
            lostPasswordForm.panel.DOLocalMoveX(1000.0f, 0.5f).SetEase(Ease.InOutQuart).OnComplete(() => lostPasswordForm.form.SetActive(false));
            lostPasswordForm.bacground.DOFade(0.0f, 0.5f);
        }

        void OnLostPasswordSubmit()
        {
            int errors = lostPasswordForm.validation.Check();

            if (errors == 0)
            {
                // The form is hidden before the request, so every reply path only has to restore
                // the login panel.
                HideLostPasswordForm();

                Alert.Signal(LabelManager.GetLabel("registration_lostpassword"));

                string mail = lostPasswordForm.emailField.text;
                // The address is read and then cleared, so the form opens empty next time.
                lostPasswordForm.emailField.text = string.Empty;

                RegisterKit.SendLostPassword(mail, OnLostPasswordSuccess, OnLostPasswordError);
            }
        }

        void OnLostPasswordSuccess(Hashtable res)
        {
            // A status other than success or nouser shows no message, but the 3 s return still
            // runs.
            if (res["status"].ToString() == "success")
                Alert.Signal(LabelManager.GetLabel("registration_lostpassword_success"));

            if (res["status"].ToString() == "nouser")
                Alert.Signal(LabelManager.GetLabel("registration_lostpassword_nouser"));

            CancelInvoke("BackToLoginForm");
            Invoke("BackToLoginForm", 3.0f);
        }

        void OnLostPasswordError(Hashtable res)
        {
            // Checked in order: deleted, then nouser, then a generic failure message for anything
            // else.
            if (res["status"].ToString() == "deleted")
                Alert.Signal(LabelManager.GetLabel("error_deleted"));
            else if (res["status"].ToString() == "nouser")
                Alert.Signal(LabelManager.GetLabel("error_lostpassword_nouser"));
            else
                Alert.Signal(LabelManager.GetLabel("registration_lostpassword_failed"));

            CancelInvoke("BackToLoginForm");
            Invoke("BackToLoginForm", 3.0f);
        }
    }

    /// <summary>
    /// Inspector groups of scene references, one per panel or form. The validation fields are
    /// replaced in CreateFormValidation.
    /// </summary>
    [System.Serializable]
    public class LoginPanel
    {
        public GameObject panel;
        public Button fbButton;
        public Button emailButton;
        public Button cancelButton;
    }

    [System.Serializable]
    public class LoginForm
    {
        public GameObject form;
        public RectTransform panel;
        public Image bacground;

        public InputField emailField;
        public InputField passwordField;
        public Button submitButton;
        public Button registerButton;
        public Button lostPasswordButton;
        public Button backButton;

        public FormValidation validation;
    }

    [System.Serializable]
    public class LostPasswordForm
    {
        public GameObject form;
        public RectTransform panel;
        public Image bacground;

        public InputField emailField;
        public Button submitButton;
        public Button backButton;
        public FormValidation validation;
    }

    [System.Serializable]
    public class RegisterForm
    {
        public FormField[] fields;
        public GameObject form;
        public RawImage pictureField;
        public Button takePictureButton;
        public Button selectPictureButton;
        public Button submitButton;
        public Button backButton;
        public GameObject toolTip;

        public FormValidation validation;
    }

    /// <summary>
    /// One registration field. condition and minChars feed FormValidation, tooltip is a label key,
    /// and DBField names the request key that receives the value.
    /// </summary>
    [System.Serializable]
    public class FormField
    {
        public GameObject field;
        public FormValidation.Condition condition = FormValidation.Condition.Empty;
        public FormValidation.Encoding encoding;
        public string tooltip = string.Empty;

        [Header("Database Parameters")]
        public string DBField = string.Empty;
        public int minChars = 0;
    }

    /// <summary>
    /// One Facebook profile field and the database key that receives its value in RegisterWithFB.
    /// </summary>
    [System.Serializable]
    public class FBFormField
    {
        public FormValidation.Encoding encoding;

        [Header("Facebook Param")]
        public string facebookField = string.Empty;

        [Header("Database Parameters")]
        public string databaseField = string.Empty;
    }
}
