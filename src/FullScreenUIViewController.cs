/*
 * Drives a full-screen RawImage mask from GameManager state changes. On INTRO it waits 2 s, fades
 * out over 3 s and deactivates. On GAME_OVER or BACK_TO_PITSTOP it fades to opaque in 0.25 s,
 * repositions the player while the view is covered, then fades out after 1 s.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;
using DG.Tweening;

public class FullScreenUIViewController : UIBehaviour
{
	public RawImage mask;

	private GameManager gameMgr;

	protected override void Awake()
	{
		// Starting active keeps the view covered until the INTRO fade reveals it.
		mask.gameObject.SetActive(true);
	}

	protected override void OnEnable()
	{
		gameMgr = GameManager.Instance;
		gameMgr.GameStateChanged += OnGameStateChange;
	}

	protected override void OnDisable()
	{
		gameMgr.GameStateChanged -= OnGameStateChange;
		gameMgr = null;
	}

	void OnGameStateChange(GameState newState)
	{
		switch (newState)
		{
			case GameState.INTRO:
			{
				mask.gameObject.SetActive(true);

				mask.DOFade(0f, 3f).SetDelay(2f).OnComplete(() => 
				{
					mask.gameObject.SetActive(false);
				});

				break;
			}

			case GameState.GAME_OVER:
			case GameState.BACK_TO_PITSTOP:
			{
				mask.SetAlpha(0f);
				mask.gameObject.SetActive(true);

				mask.DOFade(1f, 0.25f).OnComplete(() =>
				{
					 // These run only once the mask is fully opaque, so the player's jump to the
					 // new position happens out of sight.
					 gameMgr.PlayerManager.SetPlayertoPredefinedPosition(PlayerPredefinedPosition.ORBITING_DRIVEIN);
                     gameMgr.PlayerManager.LookAt(PlayerPredefinedPosition.STARTING_BLOCKS);

                     mask.DOFade(0f, 1f).SetDelay(1f).OnComplete(() =>
                     {
                         mask.gameObject.SetActive(false);
                     });
				});

				break;
			}
		}
	}
}
