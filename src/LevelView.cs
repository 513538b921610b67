/*
 * Runs one timed level scene. On load it shows a black cover, loads the named XR device and asks
 * RegisterKit to refresh user data; either reply shows the stored best time, reveals the start
 * button and fades the cover out. Pressing start asks RegisterKit to open a session, and only its
 * success callback starts the clock that Update advances while spinning the cube. Stopping, by
 * button or by reaching the time limit, sends the elapsed milliseconds to RegisterKit, whose reply
 * either schedules a return to the main menu or shows an alert. Every scene change goes through
 * Goto, which fades the cover to opaque before loading.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using DG.Tweening;
using DradaFen;
using UnityEngine.XR;
public class LevelView:MonoBehaviour
{
	/// <summary>
	/// Full-screen cover. Awake activates it, DisplayInfo tweens its alpha to 0 and Goto tweens it
	/// back to 1 before loading a scene.
	/// </summary>
	public Image blackScreen;
	/// <summary>
	/// Builds the PlayerPrefs key "scoreL" plus this number and is sent with every RegisterKit
	/// session call.
	/// </summary>
	public int level;
	/// <summary>
	/// In seconds. Update clamps the elapsed time to this value and stops the session when it is
	/// reached, so 300 allows five minutes.
	/// </summary>
	public float timeLimit=300;
	public Transform cube;
	public Button startSessionButton;
	public Button stopSessionButton;
	public Text currentTimeField;
	public Text bestTimeField;
	public Text messageLabel;


	/// <summary>
	/// Holds the target scene between Goto and the fade's completion callback.
	/// </summary>
	private string gotoSceneName=string.Empty;
	private float startTime;
	/// <summary>
	/// Elapsed seconds since startTime, updated only while started. StopSession converts it to
	/// whole milliseconds.
	/// </summary>
	private float time;
	/// <summary>
	/// Set only after the server confirms the session and cleared in StopSession, so Update stops
	/// counting and cannot stop the session twice.
	/// </summary>
	private bool started;

	// Use this for initialization
	void Awake()
	{
		Application.targetFrameRate = 60;
		blackScreen.gameObject.SetActive (true);
		Screen.orientation = ScreenOrientation.LandscapeLeft;
		// Both buttons stay hidden until a user-data reply makes DisplayInfo show the start
		// button.
		startSessionButton.gameObject.SetActive (false);
		stopSessionButton.gameObject.SetActive (false);
		messageLabel.gameObject.SetActive (false);
	}
	void Start ()
	{
		startSessionButton.onClick.AddListener (OnStartButtonClick);
		stopSessionButton.onClick.AddListener (OnStopButtonClick);
		StartCoroutine (LoadVRDevice ());

	}
	/// <summary>
	/// Waits one frame after requesting the device because the load is applied at the end of the
	/// frame, and only then enables XR. Init runs whether or not a load was needed.
	/// </summary>
	private IEnumerator LoadVRDevice()
	{
		if (XRSettings.loadedDeviceName != "cardboard") {
			XRSettings.LoadDeviceByName("cardboard");
			yield return null;
			XRSettings.enabled = true;
		}
		Init ();
	}
	void Init()
	{
		// Subscribes before requesting the refresh so the reply cannot arrive unheard. OnDisable
		// removes both handlers.
		RegisterKit.OnUserDataReady += OnUserDataReady;
		RegisterKit.OnUserDataError += OnUserDataError;
		RegisterKit.RefreshUserData ();
	}
	void OnDisable()
	{
		RegisterKit.OnUserDataReady -= OnUserDataReady;
		RegisterKit.OnUserDataError -= OnUserDataError;
	}
	void Goto(string sceneName)
	{
		Alert.Hide ();
		gotoSceneName = sceneName;
		// The scene loads only when the one-second fade to opaque black completes.
		blackScreen.DOColor (new Color (0, 0, 0, 1f), 1f).OnComplete(OnBlackScreenFadeIn);
	}
	void OnBlackScreenFadeIn()
	{
		SceneManager.LoadScene (gotoSceneName);
	}
	void OnUserDataReady(Hashtable res)
	{
		DisplayInfo ();
	}
	void OnUserDataError(Hashtable res)
	{
		// A suspended registered user gets an alert leading to the Register scene and returns
		// early, so the start button stays hidden. Any other error still shows the level info.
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
		DisplayInfo ();
	}
	private void DisplayInfo()
	{
		// Scores are stored as integer milliseconds, so 83450 becomes 83.45 s. A missing key reads
		// as 0.
		float best = PlayerPrefs.GetInt ("scoreL" + level.ToString ()) / 1000f;
		bestTimeField.text = TimeUtils.ConvertTime (best);
		startSessionButton.gameObject.SetActive (true);
		blackScreen.DOColor (new Color (0, 0, 0, 0), 1f);
	}
	void OnStopButtonClick()
	{
		messageLabel.text = "NICE RIDE!";
		messageLabel.gameObject.SetActive (true);
		stopSessionButton.gameObject.SetActive (false);
		StopSession ();
	}
	void OnStartButtonClick()
	{ 
		// The buttons are swapped before the server replies. OnStartSessionError swaps them back.
		startSessionButton.gameObject.SetActive (false);
		stopSessionButton.gameObject.SetActive (true);
		StartSession ();
	}
	void StartSession()
	{
		RegisterKit.StartSession (level, OnStartSessionSuccess, OnStartSessionError);
	}
	void OnStartSessionSuccess(Hashtable res)
	{
		StartRace ();
	}
	void OnStartSessionError(Hashtable res)
	{ 
		startSessionButton.gameObject.SetActive (true);
		stopSessionButton.gameObject.SetActive (false);
		// Any status not listed below resets the buttons and shows no alert.
		switch (res ["status"].ToString ())
		{
		case "suspended":
			Alert.Show(LabelManager.GetLabel("error_suspended"),(status)=>{
				Goto("Register");
			},"OK");
			break;
		case "nouser":

			Alert.Show(LabelManager.GetLabel("error_session_nouser"),null,"OK");
			break;
		case "spam":
			Alert.Show(LabelManager.GetLabel("error_session_spam"),null,"OK");
			break;	
		case "error":
		case "servererror":
			Alert.Show(LabelManager.GetLabel("error_service"),null,"OK");
			break;
		}
	}
	void StartRace()
	{
		// The clock starts at the server's success reply, not at the click.
		startTime = Time.time;
		started = true;
	}
	void StopSession()
	{
		started = false;
		// For example, 83.4567 s becomes 83456 ms, because FloorToInt drops the fraction.
		int r = Mathf.FloorToInt (time*1000);
		RegisterKit.StopSession (level, r, OnStopSessionSuccess, OnStopSessionError);
	}
	void OnStopSessionSuccess(Hashtable res)
	{
		// Cancelling first leaves at most one pending call if success is reported more than once.
		CancelInvoke ("GotoEndScene");
		Invoke ("GotoEndScene", 5f);
	}
	void OnStopSessionError(Hashtable res)
	{
		switch (res ["status"].ToString ())
		{
		case "suspended":
			Alert.Show (LabelManager.GetLabel ("error_suspended"), (status) => {
				Goto("Register");
			}, "OK");
			break;
		case "nomatch":
			Alert.Signal (LabelManager.GetLabel ("error_session_hacked"));
			CancelInvoke ("GotoMainMenu");
			Invoke ("GotoMainMenu", 5f);
			break;	
		case "error":
		case "servererror":
			Alert.Show (LabelManager.GetLabel ("error_session_stop"),(status)=>{
				Goto("MainMenu");
			},"OK");
			break;
		case "nouser":
		case "notactive":
		case "nosession":
			Alert.Signal (LabelManager.GetLabel ("error_session_notfound"));
			CancelInvoke ("GotoMainMenu");
			Invoke ("GotoMainMenu", 5f);
			break;
		}
	}
	void GotoEndScene()
	{
		Goto ("MainMenu");
	}
	void GotoMainMenu()
	{
		Goto ("MainMenu");
	}
	void Update()
	{
		if (started) {
			time = Time.time - startTime;
			// Clamping makes the shown and submitted time equal timeLimit. StopSession clears
			// started, so this branch runs once.
			if (time >= timeLimit) {
				time = timeLimit;
				messageLabel.text = "TIME'S UP";
				messageLabel.gameObject.SetActive (true);
				stopSessionButton.gameObject.SetActive (false);
				StopSession ();
			}
			currentTimeField.text = TimeUtils.ConvertTime (time);
			// Rotates one degree around X per frame, about 60° per second at the 60 fps target.
			cube.Rotate (1, 0, 0);
		}

	}

}
