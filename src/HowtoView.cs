/*
 * Runs the how-to screen. A black overlay hides the scene until user data loads or fails. A
 * horizontally dragged panel snaps between pages and shows a matching indicator sprite. The start
 * button leads to the main menu only once the conditions are accepted. Devices without a gyroscope
 * get an alert whose button quits the app, and user data is never requested.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.SceneManagement;
using DradaFen;
public class HowtoView:MonoBehaviour
{
	public Image blackScreen;
	public Image indicator;
	public Button startButton;

	public RectTransform swipePanel;
	public float spacing=720;
	public Sprite[] indicatorSteps;

	private int swipeIndex;
	public float threshold = 50f;
	private Vector3 startPos = new Vector3 ();
	private Vector3 swipePos = new Vector3 ();
	private Vector3 swipeStartPos=new Vector3();
	private Vector3 swipeDelta = new Vector3 ();

	private float swipePosTarget;
	// Use this for initialization
	void Awake()
	{
		Application.targetFrameRate = 60;
		blackScreen.gameObject.SetActive (true);
		blackScreen.DOColor (new Color (0, 0, 0, 1f), 1f);
		Screen.orientation = ScreenOrientation.Portrait;
	}
	void Start ()
	{
		startButton.onClick.AddListener (OnStartButtonClick);
		if (!SystemInfo.supportsGyroscope) {
			Alert.Show ("Sorry, You cannot play this game. It seems your device does not have a gyroscope.", OnNoGyroAlert, "OK");
			// Returning here skips the subscriptions, so the overlay faded in by Awake stays
			// opaque behind the alert.
			return;
		}
		RegisterKit.OnUserDataReady += OnUserDataReady;
		RegisterKit.OnUserDataError += OnUserDataError;
		RegisterKit.RefreshUserData ();

	}
	void OnNoGyroAlert(string status)
	{
		Application.Quit ();
	}
	void OnDisable()
	{
		// Removing the handlers stops the static events from reaching this view once it is
		// disabled.
		RegisterKit.OnUserDataReady -= OnUserDataReady;
		RegisterKit.OnUserDataError -= OnUserDataError;
	}
	void OnUserDataReady (System.Collections.Hashtable res)
	{
		blackScreen.DOColor (new Color (0, 0, 0, 0), 1f);
	}
	void OnUserDataError (System.Collections.Hashtable res)
	{
		blackScreen.DOColor (new Color (0, 0, 0, 0), 1f);
	}
	void OnStartButtonClick()
	{
		// The first time gdrpUpdate is missing, acceptance is reset to 0 and the flag is stored,
		// so the terms show again even if they were accepted before.
		if (!PlayerPrefs.HasKey ("gdrpUpdate")) {
			PlayerPrefs.SetInt ("accept_conditions", 0);
			PlayerPrefs.SetInt ("gdrpUpdate", 1);
			PlayerPrefs.Save ();
		}
		if (PlayerPrefs.GetInt ("accept_conditions") == 0) {
			Alert.ShowTerms (
				LabelManager.GetLabel ("label_readconditions"),
				LabelManager.GetLabel ("label_accept"),
				OnGeneralConditionAlert, 
				LabelManager.GetLabel ("label_next"));
		} 
		else 
		{
			blackScreen.DOColor (Color.black, 1f).OnComplete (OnBlackScreenFadeIn);
		}
	}
	void OnGeneralConditionToggle(bool active)
	{

	}
	void OnGeneralConditionAlert(string status)
	{
		// Only the label_next status records acceptance; any other status leaves the flag at 0 and
		// keeps the user here.
		if (status == LabelManager.GetLabel ("label_next")) {
			PlayerPrefs.SetInt ("accept_conditions", 1);
			PlayerPrefs.Save ();
			Debug.Log ("Save Prefs");
			blackScreen.DOColor (Color.black, 1f).OnComplete (OnBlackScreenFadeIn);
		} 

	}
	void OnBlackScreenFadeIn()
	{
		SceneManager.LoadScene ("MainMenu");
	}
	void Update()
	{
		if (Input.GetMouseButtonDown (0)) {
			startPos = Input.mousePosition;
			swipeStartPos = swipePanel.anchoredPosition;
		}
		if (Input.GetMouseButton (0)) {
			swipeDelta = Input.mousePosition - startPos;
			swipePosTarget = swipeDelta.x + swipeStartPos.x;
		}
		// A drag beyond threshold moves one page. Rightward lowers the index (clamped at 0);
		// leftward raises it up to the last indicator step. Example: with spacing 720, index 2
		// targets -1440.
		if (Input.GetMouseButtonUp (0)) {
			if (swipeDelta.x > -threshold && swipeDelta.x < threshold) {
				
			} else {
				if (swipeDelta.x > threshold) {
					swipeIndex--;
				} else if (swipeDelta.x < -threshold) {
					if (swipeIndex < indicatorSteps.Length-1) {
						swipeIndex++;
					}
				}
			}	
			if (swipeIndex < 0) {
				swipeIndex = 0;
			}
			swipePosTarget = swipeIndex * -spacing;
			indicator.sprite = indicatorSteps [swipeIndex];
		}
		// Each frame covers Time.deltaTime*10 of the remaining distance, about a sixth at 60 fps.
		// While the button is held, the target tracks the finger directly.
		swipePos.x = Mathf.Lerp (swipePos.x, swipePosTarget, Time.deltaTime * 10); 
		swipePanel.SetPosition (swipePos.x, 59f);
	}
}
