/*
 * Drives an in-race heads-up display from game manager and player manager events, plus a per-frame
 * poll. Start caches references and layout positions, hides the alert texts, then subscribes the
 * handlers, and OnDisable removes them. Game state changes slide and fade the holographic panel
 * along depth. Update flickers visible alerts and, during a race, writes the clock and distance.
 * Drift and wrong-direction messages share one text element.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using UnityEngine.Assertions;
using DG.Tweening;

public class PlayerHudViewController : MonoBehaviour
{
	private GameManager gameMgr;

	public RectTransform ringAlert;
	public CanvasGroup holoHudCanvasGrp;
	private RectTransform holoRectTr;
	public Text timeDisplay;
	public Text distanceDisplay;
	public Text alertDisplay;

	private Vector3 alertDisplayOPos;

	public Text driftDisplay;

	private CanvasGroup ringCanvasGrp;

	private Vector3 ringAlertOriginPos;

	void Start()
	{
		gameMgr = GameManager.Instance;

		// Captured before any tween runs, so the ring alert always returns to its layout position.
		ringAlertOriginPos = ringAlert.anchoredPosition;
		ringCanvasGrp = ringAlert.GetComponent<CanvasGroup>();
		ringAlert.gameObject.SetActive(false);

		holoRectTr = holoHudCanvasGrp.GetComponent<RectTransform>();

		alertDisplayOPos = alertDisplay.rectTransform.anchoredPosition3D;
		
		alertDisplay.gameObject.SetActive(false);
		driftDisplay.gameObject.SetActive(false);

		gameMgr.PlayerManager.RingTraversed += () =>
		{
				 ringAlert.gameObject.SetActive(true);
				 // The ring alert rises 100 units after 0.5 s, holds for 1 s, drops back, then
				 // hides, for about 2 s in total.
				 ringAlert.DOAnchorPos(ringAlertOriginPos + Vector3.up*100f, 0.25f).SetDelay(0.5f).SetEase(Ease.OutBack).OnComplete(() =>
				 {
				     ringAlert.DOAnchorPos(ringAlertOriginPos, 0.25f).SetDelay(1f).SetEase(Ease.InBack).OnComplete(() =>
				     {
				         ringAlert.gameObject.SetActive(false);
				     });
				 });

		};

		gameMgr.PlayerManager.AsteroidCollided += PlayerManager_AsteroidCollided;
		gameMgr.GameStateChanged += GameMgr_GameStateChanged;

		gameMgr.PlayerManager.OnDriftDetected += PlayerManager_OnDriftDetected;
		gameMgr.PlayerManager.OnDriftResolved += PlayerManager_OnDriftResolved;
		gameMgr.PlayerManager.OnDriftTimeElapsed += PlayerManager_OnDriftTimeElapsed;

		gameMgr.PlayerManager.OnWrongDirection += PlayerManager_OnWrongDirection;
		gameMgr.PlayerManager.OnWrongDirectionFixed += PlayerManager_OnWrongDirectionFixed;
	}

	protected void OnDisable()
	{
		gameMgr.GameStateChanged -= GameMgr_GameStateChanged;
		gameMgr.PlayerManager.AsteroidCollided -= PlayerManager_AsteroidCollided;

		gameMgr.PlayerManager.OnDriftDetected -= PlayerManager_OnDriftDetected;
		gameMgr.PlayerManager.OnDriftResolved -= PlayerManager_OnDriftResolved;
		gameMgr.PlayerManager.OnDriftTimeElapsed -= PlayerManager_OnDriftTimeElapsed;

		gameMgr.PlayerManager.OnWrongDirection -= PlayerManager_OnWrongDirection;
		gameMgr.PlayerManager.OnWrongDirectionFixed -= PlayerManager_OnWrongDirectionFixed;
	}

	void GameMgr_GameStateChanged(GameState newState)
	{
		switch (newState)
		{
			case GameState.INTRO:
			{
				// INTRO pushes the panel 2000 units back and makes it invisible; the IN_RACE tween
				// relies on this offset and moves by -2000 to land on the layout position.
				holoRectTr.anchoredPosition3D += Vector3.forward * 2000f;
				holoHudCanvasGrp.alpha = 0f;
				break;
			}
			case GameState.IN_RACE:
			{
				holoHudCanvasGrp.DOFade(1f, 1f);
				holoRectTr.DOAnchorPos3D(holoRectTr.anchoredPosition3D - Vector3.forward * 2000f, 1f).SetEase(Ease.OutBack);
				break;
			}
			case GameState.BACK_TO_PITSTOP:
			case GameState.GAME_OVER:
			{
				holoHudCanvasGrp.DOFade(0f, 1f);
				// Moves relative to the current position, mirroring the IN_RACE tween back out to
				// the INTRO depth.
				holoRectTr.DOAnchorPos3D(holoRectTr.anchoredPosition3D + Vector3.forward * 2000f, 1f).SetEase(Ease.InBack);
				break;
			}
		}
	}

	void Update()
	{
		if (ringAlert.gameObject.activeInHierarchy)
		{
			// A new random alpha between 0.25 and 0.5 each frame makes the alert flicker while it
			// is active.
			ringCanvasGrp.alpha = UnityEngine.Random.Range(0.25f, 0.5f);
		}

		if (alertDisplay.gameObject.activeInHierarchy)
		{
			alertDisplay.SetAlpha(UnityEngine.Random.Range(0.25f, 0.5f));
		}

		if (gameMgr.CurrentState == GameState.IN_RACE)
		{
			TimeSpan t = TimeSpan.FromSeconds(gameMgr.ElaspedTime);
			// Shows minutes, seconds and hundredths, with hours dropped: 75.5 s gives "01:15:50",
			// and 3725 s gives "02:05:00".
			timeDisplay.text = t.ToString(@"mm\:ss\:ff");
			// For example, 3.4 is shown as "3.40 KM".
			distanceDisplay.text = gameMgr.PlayerManager.TraveledDistance.ToString("0.00") + " KM";
		}
	}

	void PlayerManager_AsteroidCollided()
	{

	}

	void PlayerManager_OnDriftDetected()
	{
		driftDisplay.gameObject.SetActive(true);
		// Stops any fade still running on this text, so the new message always restarts from alpha
		// 0.
		DOTween.Kill(driftDisplay);
            driftDisplay.SetAlpha(0f);
            driftDisplay.text = "DRIFTING DETECTED !";
            driftDisplay.DOFade(0.65f, 0.25f);
	}

	void PlayerManager_OnDriftResolved()
	{
		// Hides the shared text whichever message it currently shows.
		driftDisplay.gameObject.SetActive(false);
	}

	void PlayerManager_OnDriftTimeElapsed()
	{
		driftDisplay.gameObject.SetActive(false);
	}

	void PlayerManager_OnWrongDirection()
	{
		// Uses the same text element and fade as drift detection, so this message replaces any
		// drift message.
		driftDisplay.gameObject.SetActive(true);
		DOTween.Kill(driftDisplay);
            driftDisplay.SetAlpha(0f);
            driftDisplay.text = "WRONG DIRECTION !";
            driftDisplay.DOFade(0.65f, 0.25f);
	}

	void PlayerManager_OnWrongDirectionFixed()
	{
		driftDisplay.gameObject.SetActive(false);
	}
}
