/*
 * Lays out a ring of planets around the viewer. When a planet gains gaze focus it shows a
 * world-space panel with that planet's name, best time and lock state, animated in and out with
 * DOTween. Start records the rest positions of the panel elements so every transition can offset
 * from them and return to them. While a planet is selected, Update raycasts from the main camera
 * to drive gaze in and out on the panel buttons. The start and back buttons fade a full-screen
 * mask to opaque and then load a scene, and haveChoosenPath lets only the first of them act.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.SceneManagement;
using System;
using System.Linq;

public class VRLevelSelectorViewController : MonoBehaviour {
	public RawImage appMask;

	public GameObject planets;

	/// <summary>
	/// Filled in Start from the children of planets. LayoutPlanets subscribes to each entry and
	/// OnDestroy unsubscribes from the same list.
	/// </summary>
	private List<UINavPlanet> planetHolders;

	[Range(10,100)]
	public float planetDistance = 50;
	[Range(-80,80)]
	public float planetYOffset = 10;
	[Range(-850,850)]
	public float uiTransitionDisplacement = 100;

	public Canvas worldUI;

	public Text planetTitleTx;
	public Text bestTimeTitle;
	public Text bestTimeTx;
	public Image lockIcon;
	public GazeButton startLevelBtn;
	public GazeButton backToRBtn;

	public LayerMask gazeSubComponentMask;
	private GazeController gazeCtrl;

	/// <summary>
	/// Holds the rest positions captured in InitSnapshots. Transitions compute their targets from
	/// these rather than from current positions, so an interrupted tween cannot shift the layout.
	/// </summary>
	private RectTransformSnapshotCache uiTrSnapshots;

	/// <summary>
	/// Set by OnPlanetFocus and cleared by OnPlanetLostFocus. Update only raycasts while it is
	/// non-null, and OnPlanetSelected reads its levelId.
	/// </summary>
	private UINavPlanet currentSelectedPlanet = null;
	private GazeButton focusedButton;
	/// <summary>
	/// Set by whichever button fires first and never cleared in this class. It blocks the other
	/// button, Update and OnPlanetLostFocus.
	/// </summary>
	private bool haveChoosenPath = false;

	new protected void Start () {
		planetHolders = planets.GetComponentsInChildren<UINavPlanet>().ToList();

		appMask.gameObject.SetActive(true);

		// Waits 1s, fades the mask out over 2s, then deactivates it so it no longer covers the
		// view.
		appMask.DOFade(0.0f, 2.0f).SetDelay(1.0f).OnComplete(()=>
		{
			appMask.gameObject.SetActive(false);
		});

		gazeCtrl = Camera.main.GetComponent<GazeController>();
		gazeCtrl.Activated = true;

		startLevelBtn.OnClick += OnPlanetSelected;
		backToRBtn.OnClick += OnBackToRealityClick;

		// LayoutPlanets needs planetHolders filled first. InitSnapshots captures positions before
		// it hides worldUI.
		LayoutPlanets();
		InitSnapshots();
	}

	private void LayoutPlanets()
	{
		// With 4 planets the step is 90, giving angles 90, 0, -90 and -180. Angle 90 gives dir
		// (0,0,1), so with the defaults 50 and 10 the first planet sits at (0,10,50).
		float stepAngle = 360.0f/planetHolders.Count;
		float angle = 90;

		// default planet on front
		planetHolders.ForEach((p)=>{
			float radAngle = angle.ToRadian();
			Vector3 dir = new Vector3(Mathf.Cos(radAngle),0, Mathf.Sin (radAngle));
			Vector3 pos = dir*planetDistance + Vector3.up * planetYOffset;

			p.transform.position = pos;

			// the planet head toward us
			p.transform.forward = -dir;
			// The angle decreases, so planets follow one another from +z toward +x around the
			// ring.
			angle -= stepAngle;

			p.OnPlanetLostFocus += OnPlanetLostFocus;
			p.OnPlanetFocused += OnPlanetFocus;
		});
	}

	private void InitSnapshots()
	{
		uiTrSnapshots = new RectTransformSnapshotCache();
		uiTrSnapshots.Add(planetTitleTx.rectTransform);
		uiTrSnapshots.Add(bestTimeTx.rectTransform);
		uiTrSnapshots.Add(bestTimeTitle.rectTransform);
		uiTrSnapshots.Add(startLevelBtn.rectTransform);
		uiTrSnapshots.Add(lockIcon.rectTransform);
		uiTrSnapshots.Add(backToRBtn.rectTransform);

		// The panel stays hidden until ResetPlanetUI activates it for a focused planet.
		worldUI.gameObject.SetActive(false);
	}

	void OnPlanetSelected()
	{
		if(haveChoosenPath == true)
			return;

		haveChoosenPath = true;

		if(currentSelectedPlanet != null)
		{
			appMask.gameObject.SetActive(true);
			appMask.SetAlpha(0);
			appMask.DOFade(1.0f,1).OnComplete(()=>
			{
				// A levelId of 3 loads "Level-03". The load runs only once the mask is fully
				// opaque.
				SceneManager.LoadScene("Level-0"+currentSelectedPlanet.levelId,LoadSceneMode.Single);
			});
		}
	}

	void OnBackToRealityClick()
	{
		if(haveChoosenPath == true)
			return;

		haveChoosenPath = true;

		string sceneToLoad = "MainMenu";

		appMask.gameObject.SetActive(true);
		appMask.SetAlpha(0);
		appMask.DOFade(1.0f,0.5f).OnComplete(()=>
		{
			SceneManager.LoadScene(sceneToLoad,LoadSceneMode.Single);
		});
	}

	// Update is called once per frame
	public void Update () {
		if(haveChoosenPath == true)
			return;

		if(currentSelectedPlanet != null)
		{
			Camera cam = Camera.main;

			RaycastHit hit;
			// Casts 2000 units along the camera's view, hitting only layers in
			// gazeSubComponentMask.
			if(Physics.Raycast(cam.transform.position, cam.transform.forward,out hit, 2000, gazeSubComponentMask.value))
			{
				GazeButton gazeBtn = hit.collider.GetComponent<GazeButton>();
				// Gaze events fire only on change: the old button gets OnGazeOut and the new one
				// OnGazeIn. If the hit collider has no GazeButton, focusedButton becomes null.
				if(focusedButton != gazeBtn)
				{
					if(focusedButton != null)
						focusedButton.OnGazeOut();
					focusedButton = gazeBtn;
					if(gazeBtn != null)
					{
						focusedButton.OnGazeIn(hit);
					}
				}
			}
			else 
			{
				if(focusedButton != null)
				{
					focusedButton.OnGazeOut();
					focusedButton = null;
				}
			}
		}
	}

	void TransitionInPlanetUI()
	{
		Debug.Log("transitionin");
		// Kills running tweens and places elements at their displaced, transparent start before
		// the new tweens are created.
		ResetPlanetUI();

		RectTransformSnapshot snapshot = uiTrSnapshots.GetSnapshotFor(planetTitleTx.rectTransform);
		// Each element returns to its snapshot with an OutBack overshoot. Delays from 0 to 0.5s
		// stagger the elements.
		planetTitleTx.rectTransform.DOAnchorPos3D(snapshot.localPosition,0.5f,false).SetEase(Ease.OutBack);
		planetTitleTx.DOFade(1.0f,0.45f);

		snapshot = uiTrSnapshots.GetSnapshotFor(bestTimeTx.rectTransform);
		bestTimeTx.rectTransform.DOAnchorPos3D(snapshot.localPosition,0.5f,false).SetEase(Ease.OutBack).SetDelay(0.2f);
		bestTimeTx.DOFade(1.0f,0.45f).SetDelay(0.2f);

		snapshot = uiTrSnapshots.GetSnapshotFor(bestTimeTitle.rectTransform);
		bestTimeTitle.rectTransform.DOAnchorPos3D(snapshot.localPosition,0.5f,false).SetEase(Ease.OutBack).SetDelay(0.15f);
		bestTimeTitle.DOFade(1.0f,0.45f).SetDelay(0.2f);

		snapshot = uiTrSnapshots.GetSnapshotFor(startLevelBtn.rectTransform);
		startLevelBtn.rectTransform.DOAnchorPos3D(snapshot.localPosition,0.5f,false).SetDelay(0.4f).SetEase(Ease.OutBack);

		snapshot = uiTrSnapshots.GetSnapshotFor(backToRBtn.rectTransform);
		backToRBtn.rectTransform.DOAnchorPos3D(snapshot.localPosition,0.5f,false).SetDelay(0.5f).SetEase(Ease.OutBack);
		backToRBtn.canvasGrp.DOFade(1.0f,0.45f).SetDelay(0.5f);

		// ResetPlanetUI has just set the lock icon's visibility. A locked level's start button
		// fades only to 0.25 alpha.
		if(lockIcon.gameObject.activeInHierarchy == true)
		{
			snapshot = uiTrSnapshots.GetSnapshotFor(lockIcon.rectTransform);
			lockIcon.rectTransform.DOAnchorPos3D(snapshot.localPosition,0.5f,false).SetDelay(0.4f).SetEase(Ease.OutBack);
			lockIcon.DOFade(1.0f,0.45f).SetDelay(0.5f);
			startLevelBtn.canvasGrp.DOFade(0.25f,0.45f).SetDelay(0.4f);
		}else {
			startLevelBtn.canvasGrp.DOFade(1.0f,0.45f).SetDelay(0.4f);
		}

	}

	void TransitionOutPlanetUI()
	{
		Debug.Log("transition out");
		// Elements leave toward +z, the same side they enter from in ResetPlanetUI. The lock icon
		// moves the opposite way.
		Vector3 transitionDir = Vector3.forward;

		RectTransformSnapshot snapshot = uiTrSnapshots.GetSnapshotFor(planetTitleTx.rectTransform);
		planetTitleTx.rectTransform.DOAnchorPos3D(snapshot.localPosition + transitionDir * uiTransitionDisplacement,0.5f,false).SetEase(Ease.InBack);
		planetTitleTx.DOFade(0.0f,0.25f);

		snapshot = uiTrSnapshots.GetSnapshotFor(bestTimeTx.rectTransform);
		bestTimeTx.rectTransform.DOAnchorPos3D(snapshot.localPosition + transitionDir * uiTransitionDisplacement,0.5f,false).SetEase(Ease.InBack).SetDelay(0.1f);
		// The whole panel is deactivated when this fade ends, 0.35s after the call.
		bestTimeTx.DOFade(0.0f,0.25f).SetDelay(0.1f).OnComplete(()=>{
			worldUI.gameObject.SetActive(false);
		});

		snapshot = uiTrSnapshots.GetSnapshotFor(bestTimeTitle.rectTransform);
		bestTimeTitle.rectTransform.DOAnchorPos3D(snapshot.localPosition + transitionDir * uiTransitionDisplacement,0.5f,false).SetEase(Ease.InBack).SetDelay(0.1f);
		bestTimeTitle.DOFade(0.0f,0.25f).SetDelay(0.1f);

		snapshot = uiTrSnapshots.GetSnapshotFor(startLevelBtn.rectTransform);
		startLevelBtn.rectTransform.DOAnchorPos3D(snapshot.localPosition + transitionDir * uiTransitionDisplacement,0.5f,false).SetEase(Ease.InBack).SetDelay(0.1f);
		startLevelBtn.canvasGrp.DOFade(0.0f,0.25f).SetDelay(0.1f);

		snapshot = uiTrSnapshots.GetSnapshotFor(backToRBtn.rectTransform);
		backToRBtn.rectTransform.DOAnchorPos3D(snapshot.localPosition + transitionDir * uiTransitionDisplacement,0.5f,false).SetEase(Ease.InBack).SetDelay(0.2f);
		backToRBtn.canvasGrp.DOFade(0.0f,0.25f).SetDelay(0.2f);

		if(lockIcon.gameObject.activeInHierarchy == true)
		{
			snapshot = uiTrSnapshots.GetSnapshotFor(lockIcon.rectTransform);
			lockIcon.rectTransform.DOAnchorPos3D(snapshot.localPosition - transitionDir * uiTransitionDisplacement,0.5f,false).SetEase(Ease.InBack).SetDelay(0.4f);
			lockIcon.DOFade(0.0f,0.45f).SetDelay(0.5f);
		}
	}

	void ResetPlanetUI()
	{
		// unlockedLevel is 2 when "validated" is 0 or unset, 5 when it is set, and 8 if "unlocked"
		// is also 1. For example, levelId 3 with "validated" 0 gives 3 > 2, so the level is
		// locked.
		int unlockedLevel = 8;
		if(PlayerPrefs.GetInt("validated") == 0)
		{
			unlockedLevel = 2;
		}
		else
		{
			unlockedLevel = 5;
			if(PlayerPrefs.GetInt("unlocked") == 1)
				unlockedLevel = 8;
		}

		if(currentSelectedPlanet.levelId > unlockedLevel)
		{
			lockIcon.gameObject.SetActive(true);
			startLevelBtn.Active = false;
		}
		else
		{
			lockIcon.gameObject.SetActive(false);
			startLevelBtn.Active = true;
		}

		worldUI.gameObject.SetActive(true);
		// Turns the panel to face along the line from the camera to the planet.
		Vector3 toFacing = (currentSelectedPlanet.transform.position - Camera.main.transform.position).normalized;
		worldUI.transform.forward = toFacing;

		RectTransformSnapshot snapshot = uiTrSnapshots.GetSnapshotFor(planetTitleTx.rectTransform);
		planetTitleTx.rectTransform.localPosition = snapshot.localPosition + Vector3.forward * uiTransitionDisplacement ;
		planetTitleTx.SetAlpha(0);

		snapshot = uiTrSnapshots.GetSnapshotFor(bestTimeTx.rectTransform);
		bestTimeTx.rectTransform.localPosition = snapshot.localPosition + Vector3.forward * uiTransitionDisplacement;
		bestTimeTx.SetAlpha(0);

		snapshot = uiTrSnapshots.GetSnapshotFor(bestTimeTitle.rectTransform);
		bestTimeTitle.rectTransform.localPosition = snapshot.localPosition + Vector3.forward * uiTransitionDisplacement;
		bestTimeTitle.SetAlpha(0);

		snapshot = uiTrSnapshots.GetSnapshotFor(startLevelBtn.rectTransform);
		startLevelBtn.rectTransform.localPosition = snapshot.localPosition + Vector3.forward * uiTransitionDisplacement;
		startLevelBtn.canvasGrp.alpha = 0;

		snapshot = uiTrSnapshots.GetSnapshotFor(backToRBtn.rectTransform);
		backToRBtn.rectTransform.localPosition = snapshot.localPosition + Vector3.forward * uiTransitionDisplacement;
		backToRBtn.canvasGrp.alpha = 0;

		snapshot = uiTrSnapshots.GetSnapshotFor(lockIcon.rectTransform);
		// The lock icon starts on the opposite side, matching its exit direction.
		lockIcon.rectTransform.localPosition = snapshot.localPosition - Vector3.forward * uiTransitionDisplacement;
		lockIcon.color = new Color(1,1,1,0);


		// Killing by target stops tweens left from the previous transition, so they cannot
		// overwrite the values just set. Killing bestTimeTx also drops the pending OnComplete that
		// would hide the panel again.
		DOTween.Kill(planetTitleTx.rectTransform);
		DOTween.Kill(planetTitleTx);
		DOTween.Kill(bestTimeTx.rectTransform);
		DOTween.Kill(bestTimeTx);
		DOTween.Kill(bestTimeTitle.rectTransform);
		DOTween.Kill(bestTimeTitle);
		DOTween.Kill(startLevelBtn.rectTransform);
		DOTween.Kill(startLevelBtn.canvasGrp);
		DOTween.Kill(backToRBtn.rectTransform);
		DOTween.Kill(backToRBtn.canvasGrp);
		DOTween.Kill(lockIcon);
	}

	void OnPlanetFocus(UINavPlanet p, RaycastHit hit)
	{
		// Refocusing the planet that is already selected does nothing.
		if(currentSelectedPlanet != p)
		{
			Debug.Log("planet sel : "+p.name);

			currentSelectedPlanet = p;

			// Ends gaze on any button of the previous panel before it is rebuilt.
			if(focusedButton != null)
			{
				focusedButton.OnGazeOut();
				focusedButton = null;
			}

			planetTitleTx.text = p.planetName.ToUpper();
			// Scores are stored in milliseconds. For example, 83450 becomes 83.45s and shows as
			// "01:23:45", where the last field is hundredths. A 0, which is also what an unset key
			// returns, shows the placeholder.
			int scoreMs =  PlayerPrefs.GetInt("scoreL"+p.levelId);
			float score = scoreMs/1000f;
			if(scoreMs != 0)
			{
				TimeSpan ts = TimeSpan.FromSeconds(score);
				bestTimeTx.text = ts.ToString(@"mm\:ss\:ff");
			}else {
				bestTimeTx.text = "-- : -- : --";
			}
			TransitionInPlanetUI();
		}
	}

	void OnPlanetLostFocus(UINavPlanet p)
	{
		// Once a scene load has started, the panel is left as it is.
		if(haveChoosenPath == true)
			return;
		TransitionOutPlanetUI();
		currentSelectedPlanet = null;

		if(focusedButton != null)
		{
			focusedButton.OnGazeOut();
			focusedButton = null;
		}
	}

	new protected void OnDestroy()
	{
		// Removes the handlers added in Start and LayoutPlanets, so the planets and buttons keep
		// no references to this destroyed controller.
		uiTrSnapshots = null;

		planetHolders.ForEach((p)=>{
			p.OnPlanetLostFocus -= OnPlanetLostFocus;
			p.OnPlanetFocused -= OnPlanetFocus;
		});

		startLevelBtn.OnClick -= OnPlanetSelected;
		backToRBtn.OnClick -= OnBackToRealityClick;

	}


}
