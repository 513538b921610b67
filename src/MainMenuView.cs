/*
 * Drives the main menu scene. It turns XR off, sets portrait orientation and refreshes user data;
 * either data callback shows the selected planet's info and fades the black cover out. Swipes or
 * arrow buttons move through the planets in a PlanetNav. Each move wraps selectedLevel, saves it
 * as "lastLevel" and redisplays, while transiting blocks input until PlanetNav reports through
 * OnNavChanged that the move finished. Play checks the planet's mode, registration flags and
 * stored scores, then loads a level scene, offers registration or a secret code, or says which
 * levels must be completed first. The gyro tilts the background every frame.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine.SceneManagement;
using UnityEngine.XR;
using DradaFen;
public class MainMenuView:MonoBehaviour
{
	public Image blackScreen;
	public GameObject backgroundContainer;
	public PlanetNav planetNav;
	public Light mainLight;
	public LeaderBoard leaderBoard;
	public GameObject menuNav;
	public LockIcon lockIcon;
	public SecretCodePanel secretCodePanel;
	public SettingsPanel settingsPanel;
	public Button settingsButton;
	public PlayerInfoPanel playerInfoPanel;
	public Button playButton;
	public Button leaderboardButton;
	public Text levelScoreField;
	public Button nextPlanetButton;
	public Button prevPlanetButton;

	/// <summary>
	/// Index into planetNav.planets. It is restored from "lastLevel" and kept within 0..Length-1 by
	/// the arrow handlers.
	/// </summary>
	private int selectedLevel;
	/// <summary>
	/// True from an arrow press until OnNavChanged. While set, swipes, further arrow presses and
	/// the leaderboard button are ignored.
	/// </summary>
	private bool transiting;
	/// <summary>
	/// Direction handed to selectPlanetByLevel: -1 for next, 1 for previous.
	/// </summary>
	private int navDir = 1;
	/// <summary>
	/// Changes by one on each arrow press and never wraps, unlike selectedLevel.
	/// </summary>
	private int navIndex;

	private Vector3 bgAngle=new Vector3();

	/// <summary>
	/// Reference swipe width. Update takes 15% of it, 108 pixels, as the threshold for changing
	/// planet.
	/// </summary>
	private float swipeSpacing = 720f;
	private Vector3 startPos = new Vector3 ();
	private Vector3 swipeDelta = new Vector3 ();
	private bool isSwipping;

	private Vector3 swipePos = new Vector3 ();
	private Vector3 swipeStartPos=new Vector3();
	/// <summary>
	/// Position the planet row eases towards each frame. Dragging sets it, a short swipe resets it,
	/// and OnNavChanged resyncs it after a move.
	/// </summary>
	private Vector3 planetNavTarget = new Vector3 ();
	// Use this for initialization
	void Awake()
	{
		Application.targetFrameRate = 60;
		Input.gyro.enabled = false;
		blackScreen.gameObject.SetActive (true);
		// Called with an empty device name and false, so XR stays disabled and the screen goes to
		// portrait.
		StartCoroutine (LoadDevice (string.Empty, false));
	}
	IEnumerator LoadDevice(string newDevice, bool vrActivated)
	{
		XRSettings.LoadDeviceByName (newDevice);
		// Waits a frame so the device change applies before setting the XR flag and resetting the
		// camera aspect for the new orientation.
		yield return null;
		XRSettings.enabled = vrActivated;
		Screen.orientation = ScreenOrientation.Portrait;
		Camera.main.ResetAspect ();
	}
	void Start ()
	{
		menuNav.SetActive (true);
		leaderBoard.OnBack += OnLeaderBoardBackButton;
		// A missing key reads as 0, the first planet.
		selectedLevel=PlayerPrefs.GetInt("lastLevel");
		playerInfoPanel.gameObject.SetActive (false);
		playButton.onClick.AddListener (OnPlayButtonClick);
		nextPlanetButton.onClick.AddListener (OnNextPlanetButtonClick);
		prevPlanetButton.onClick.AddListener (OnPrevPlanetButtonClick);
		leaderboardButton.gameObject.SetActive (false);
		leaderboardButton.onClick.AddListener (OnLeaderBoardButtonDown);
		levelScoreField.gameObject.SetActive (false);
		secretCodePanel.OnSecretCodeValid += OnSecretCodeValid;
		secretCodePanel.OnCancel += OnSecretCodeCancel;
		settingsButton.onClick.AddListener (OnSettingsButton);
		settingsPanel.OnSignIn += OnSettingsPanelSignIn;
		settingsPanel.OnHowTo += OnSettingsPanelHowto;
		// Subscribes before requesting the refresh so the reply reaches the handlers.
		RegisterKit.OnUserDataReady += OnUserDataReady;
		RegisterKit.OnUserDataError += OnUserDataError;
		RegisterKit.RefreshUserData ();
		Input.gyro.enabled = true;
		// An interval of 0.0167 s is about 60 updates per second, matching the target frame rate.
		Input.gyro.updateInterval = 0.0167f;
		planetNavTarget = planetNav.transform.position;
		bgAngle = new Vector3 ();
	}
	void OnApplicationFocus(bool hasFocus)
	{
		// Regaining focus refetches user data, which redisplays the level through the callbacks,
		// and re-levels the background.
		if (hasFocus) {
			RegisterKit.RefreshUserData ();
			bgAngle = new Vector3 ();
		}

	}
	void Update()
	{

		// The press is recorded even while transiting or while a panel is open, so a later drag
		// measures from this point.
		if (Input.GetMouseButtonDown (0)) {
			startPos = Input.mousePosition;
			swipeStartPos = planetNav.transform.position;
			swipeDelta = Input.mousePosition - startPos;
			isSwipping = true;
		}
		if (!transiting) {
			// Dragging and easing happen only while the nav is visible and no settings panel,
			// secret code panel or alert is open.
			if (menuNav.activeSelf && !settingsPanel.component.activeSelf && !secretCodePanel.component.activeSelf && Alert.hidden) {
				if (Input.GetMouseButton (0)) {
					swipeDelta = Input.mousePosition - startPos;
					// The row follows the pointer at 7.5% of its travel, so a 200-pixel drag moves
					// it 15 units.
					planetNavTarget.x = swipeStartPos.x + (swipeDelta.x * 0.075f);
				}
				if (Input.GetMouseButtonUp (0)) {
					float threshold = swipeSpacing * 0.15f;
					// A rightward drag past 108 pixels goes to the previous planet and a leftward
					// one to the next. A shorter drag springs back.
					if (swipeDelta.x > threshold) {
						OnPrevPlanetButtonClick ();
					} else if (swipeDelta.x < -threshold) {
						OnNextPlanetButtonClick ();
					} else {
						planetNavTarget.x = swipeStartPos.x;
					}
					isSwipping = false;

				}
				// A factor of deltaTime*5 closes about 8% of the remaining gap per frame at 60
				// fps.
				planetNav.transform.position = Vector3.Lerp (planetNav.transform.position, planetNavTarget, Time.deltaTime * 5);
			}
		}
		if (Input.gyro.enabled) {
			// Gyro attitude components are offset by 0.5 and scaled by -10 into small tilt angles;
			// a y of 0.6 gives an x angle of -1°.
			bgAngle.x = (Input.gyro.attitude.y - 0.5f) * -10;
			bgAngle.y = (Input.gyro.attitude.x - 0.5f) * -10;
			backgroundContainer.transform.rotation = Quaternion.Euler (bgAngle);
		}
	}
	/// <summary>
	/// Removes the subscriptions Start made on leaderBoard, secretCodePanel, settingsPanel and
	/// RegisterKit.
	/// </summary>
	void OnDisable()
	{
		leaderBoard.OnBack -= OnLeaderBoardBackButton;
		secretCodePanel.OnSecretCodeValid -= OnSecretCodeValid;
		secretCodePanel.OnCancel -= OnSecretCodeCancel;
		settingsPanel.OnSignIn -= OnSettingsPanelSignIn;
		settingsPanel.OnHowTo -= OnSettingsPanelHowto;
		RegisterKit.OnUserDataReady -= OnUserDataReady;
		RegisterKit.OnUserDataError -= OnUserDataError;
	}
	void OnSettingsPanelHowto()
	{
		Goto ("HowTo");
	}
	void OnUserDataReady(Hashtable res)
	{
		DisplayLevelInfo ();
		blackScreen.DOColor (new Color (0, 0, 0, 0), 1f);
	}
	void OnUserDataError(Hashtable res)
	{
		// A suspended registered user is sent to the Register scene through an alert, and the
		// planet info and fade-in are skipped. Other errors continue to display.
		if (RegisterKit.HasRegisteredUser ()) {
			if (RegisterKit.IsUserSuspended ()) {
				Alert.Show (LabelManager.GetLabel ("error_suspended"), (status) => {
					Goto("Register");
				}, "OK");
				return;
			} else {
				Alert.Show (LabelManager.GetLabel ("error_service"), null, "OK");
			}
		}
		DisplayLevelInfo ();
		blackScreen.DOColor (new Color (0, 0, 0, 0), 1f);
	}
	void OnSettingsButton()
	{
		settingsPanel.Show ();
	}
	void OnSettingsPanelSignIn()
	{
		Goto ("Register");
	}
	void OnSecretCodeCancel()
	{
		
	}
	/// <summary>
	/// Refetching user data after a valid code makes DisplayLevelInfo run again and re-check the
	/// lock state.
	/// </summary>
	void OnSecretCodeValid()
	{
		planetNav.UpdateAmbient ();
		RegisterKit.RefreshUserData ();
	}
	void DisplayLevelInfo()
	{
		// The leaderboard button is shown only outside "free" game mode for validated users.
		// Nothing here hides it again.
		if (PlayerPrefs.GetString ("gamemode") != "free") {
			if (PlayerPrefs.GetInt ("validated") == 1) {
				leaderboardButton.gameObject.SetActive (true);
			}
		}
		// PlanetNav is passed OnNavChanged as its callback, which clears transiting when the move
		// ends.
		planetNav.selectPlanetByLevel (navIndex, navDir, selectedLevel, OnNavChanged);
		planetNav.UpdateAmbient ();
		UpdateScoreField ();
		playerInfoPanel.Show (selectedLevel);
		CheckPlanetMode ();
	}
	public void UpdateScoreField()
	{
		Debug.Log ("update score for planet : " + selectedLevel.ToString());
		Debug.Log ("score stored : " + PlayerPrefs.GetInt ("scoreL" + selectedLevel.ToString()));
		// Stored milliseconds are converted to seconds, as in LevelView.
		float best = PlayerPrefs.GetInt ("scoreL" + selectedLevel.ToString()) / 1000f;
		levelScoreField.text = LabelManager.GetLabel("label_yourscore")+" : "+ TimeUtils.ConvertTime (best);
	}

	void OnNavChanged()
	{
		planetNavTarget = planetNav.transform.position;
		transiting = false;
	}
	void Goto(string sceneName)
	{
		Alert.Hide ();
		blackScreen.DOColor (new Color (0, 0, 0, 1f), 1f).OnComplete(()=>{
			SceneManager.LoadScene (sceneName);
		});
	}
	void OnNextPlanetButtonClick()
	{
		if (transiting) {
			return;
		}
		transiting = true;
		lockIcon.Hide ();
		levelScoreField.gameObject.SetActive (false);
		navDir = -1;
		navIndex++;
		selectedLevel++;
		// Wraps past the end: with 6 planets, next from index 5 returns to 0.
		if (selectedLevel > planetNav.planets.Length-1) {
			selectedLevel = 0;
		}
		PlayerPrefs.SetInt ("lastLevel", selectedLevel);
		PlayerPrefs.Save ();
		DisplayLevelInfo ();

	}
	void OnPrevPlanetButtonClick()
	{
		if (transiting) {
			return;
		}
		transiting = true;
		lockIcon.Hide ();
		levelScoreField.gameObject.SetActive (false);
		navDir = 1;
		navIndex--;
		selectedLevel--;
		if (selectedLevel < 0) {
			// Wraps before the start: previous from 0 goes to the last index.
			selectedLevel = planetNav.planets.Length-1;
		}
		PlayerPrefs.SetInt ("lastLevel", selectedLevel);
		PlayerPrefs.Save ();
		DisplayLevelInfo ();
	}

	/// <summary>
	/// Sets the lock icon, play label and score visibility. NeedRegister planets read as playable
	/// once the user is validated and levels 0–2 have non-zero scores. Locked planets need the
	/// "unlocked" flag and non-zero scores on levels 3–5.
	/// </summary>
	void CheckPlanetMode()
	{
		switch (planetNav.GetPlanetMode (selectedLevel)) {
		case PlanetNavItemMode.Free:
			levelScoreField.gameObject.SetActive (true);
			playButton.GetComponentInChildren<LabelComponent> ().ChangeLabel ("label_play");
			break;
		case PlanetNavItemMode.NeedRegister:
			if (PlayerPrefs.GetInt ("validated")==0) {
				lockIcon.Show ();
				playButton.GetComponentInChildren<LabelComponent> ().ChangeLabel ("label_unlock");
			}else if(PlayerPrefs.GetInt("scoreL0")!=0&&PlayerPrefs.GetInt("scoreL1")!=0&&PlayerPrefs.GetInt("scoreL2")!=0){
				lockIcon.Hide ();
				playButton.GetComponentInChildren<LabelComponent> ().ChangeLabel ("label_play");
				levelScoreField.gameObject.SetActive (true);
			}else {
				lockIcon.Show ();
				playButton.GetComponentInChildren<LabelComponent> ().ChangeLabel ("label_unlock");
			}
			break;
		case PlanetNavItemMode.Locked:
			if (PlayerPrefs.GetInt ("unlocked")==0) {
				lockIcon.Show ();
				playButton.GetComponentInChildren<LabelComponent> ().ChangeLabel ("label_unlock");
			}else if(PlayerPrefs.GetInt("scoreL3")!=0&&PlayerPrefs.GetInt("scoreL4")!=0&&PlayerPrefs.GetInt("scoreL5")!=0){
				lockIcon.Hide ();
				playButton.GetComponentInChildren<LabelComponent> ().ChangeLabel ("label_play");
				levelScoreField.gameObject.SetActive (true);
			}else {
				lockIcon.Show ();
				playButton.GetComponentInChildren<LabelComponent> ().ChangeLabel ("label_unlock");
			}
			break;
		}
	}
	void OnPlayButtonClick()
	{
		// Scores are checked before the flag, so the player is told to finish the earlier levels
		// before being offered registration or a secret code.
		switch (planetNav.GetPlanetMode (selectedLevel)) {
		case PlanetNavItemMode.Free:
			GotoLevelSelectedLevel ();
			break;
		case PlanetNavItemMode.NeedRegister:
			if (PlayerPrefs.GetInt ("scoreL0") != 0 && PlayerPrefs.GetInt ("scoreL1") != 0 && PlayerPrefs.GetInt ("scoreL2") != 0) {
				if (PlayerPrefs.GetInt ("validated") == 1) {
					GotoLevelSelectedLevel ();
				} else {
					Alert.Perform (LabelManager.GetLabel ("level_needregister"), OnNeedRegistrationAlert, LabelManager.GetLabel ("label_yes"), LabelManager.GetLabel ("label_no"));
				}
			} else {
				Alert.Show (LabelManager.GetLabel ("level_mustcomplete"), null, "OK");
			}
			break;
		case PlanetNavItemMode.Locked:
			if (PlayerPrefs.GetInt ("scoreL3") != 0 && PlayerPrefs.GetInt ("scoreL4") != 0 && PlayerPrefs.GetInt ("scoreL5") != 0) {
				if (PlayerPrefs.GetInt ("unlocked") == 1) {
					GotoLevelSelectedLevel ();
				} else {
					Alert.Perform (LabelManager.GetLabel ("level_needsecretcode"), OnSecretCodeRequestAlert, LabelManager.GetLabel ("label_yes"), LabelManager.GetLabel ("label_no"));
				}
			} else {
				Alert.Show (LabelManager.GetLabel ("level_mustcomplete"), null, "OK");
			}
			break;
		}

	}
	void OnSecretCodeRequestAlert(string status)
	{
		// The alert's answer is compared with the localized yes label.
		if (status == LabelManager.GetLabel ("label_yes")) {
			Alert.Hide ();
			secretCodePanel.Show ();
		}
	}
	void OnNeedRegistrationAlert(string status)
	{
		if (status == LabelManager.GetLabel ("label_yes")) {
			// Saves the planet so Start restores it when the menu is loaded again.
			PlayerPrefs.SetInt("lastLevel", selectedLevel);
			PlayerPrefs.Save ();
			Goto ("Register");
		}
	}
	void GotoLevelSelectedLevel()
	{
		// Builds the name from "Level-0" plus the index, so level 3 gives "Level-03" and level 10
		// gives "Level-010".
		string sceneName = "Level-0" + selectedLevel;
		if (!planetNav.IsPlanetAvailable (selectedLevel)) {
			Alert.Show (LabelManager.GetLabel ("level_notavailable"), null, "OK");
			return;
		}
		Goto (sceneName);
	}
	void OnLeaderBoardButtonDown()
	{
		if (transiting) {
			return;
		}
		// Hides the nav and moves the planets out. The leaderboard opens only when MoveOut calls
		// back.
		menuNav.SetActive (false);
		lockIcon.Hide ();
		planetNav.MoveOut (OnMoveOutCallback);
	}
	void OnMoveOutCallback()
	{
		leaderBoard.Show (selectedLevel);
	}
	void OnLeaderBoardBackButton()
	{
		
		leaderBoard.Hide ();
		// Reverses the leaderboard opening: the view is centred, then OnCenterViewCallback
		// re-applies the lock state and shows the nav.
		planetNav.CenterView (OnCenterViewCallback);
	}
	void OnCenterViewCallback()
	{

		CheckPlanetMode ();
		menuNav.SetActive (true);
	}
}
