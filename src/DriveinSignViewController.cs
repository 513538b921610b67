/*
 * Runs a race countdown on a UI text label in response to game state changes. Start subscribes to
 * the GameManager's state event and OnDestroy unsubscribes. INTRO clears the label.
 * PREPARE_FOR_RACE starts a chain of DOTween fades: the get-ready message, then 3, 2 and 1, then
 * the go message, each with sounds. When the go message is fully visible the chain sets the state
 * to START_RACE, and after it fades out the object is hidden.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using DradaFen;
using DG.Tweening;

public class DriveinSignViewController : UIBehaviour {
	public Text label;
	private GameManager gameMgr;

	// Use this for initialization
	protected override void Start () {
		gameMgr = GameManager.Instance;
		gameMgr.GameStateChanged += OnGameStateChange;
	}

	/// <summary>
	/// Removes the handler added in Start, so the manager no longer calls into this destroyed view.
	/// </summary>
	protected override void OnDestroy () {
		gameMgr.GameStateChanged -= OnGameStateChange;
		gameMgr = null;
	}

	/// <summary>
	/// Only INTRO and PREPARE_FOR_RACE are handled; every other state leaves the label as it is.
	/// </summary>
	private void OnGameStateChange (GameState newState) {
		switch(newState) {
		case GameState.INTRO:
			HandleIntroState();
			break;
		case GameState.PREPARE_FOR_RACE:
			HandlePrepareForRaceState();
			break;
		}
	}

	private void HandleIntroState () {
		label.text = string.Empty;
	}

	private void HandlePrepareForRaceState () {
		// Starting fully transparent makes the first fade-in reveal the message from nothing.
		label.SetAlpha(0);
		label.text = LabelManager.GetLabel("game_start_msg_getready");
		SoundPoolManager.GetInstance().playSoundDelayed(
			"countdown_getready", 0.5f, 0.25f, 1, false, 0, null, false, true);

		// Each step starts in the previous tween's OnComplete, so they run strictly in order. The
		// message fades in over 0.25s, holds 3s and fades out. Each digit then waits 1s, fades in,
		// plays its sounds, waits 0.5s and fades out.
		label.DOFade(1, 0.25f).OnComplete(
			()=>{label.DOFade(0, 0.25f).SetDelay(3).OnComplete(

				()=>{label.fontSize = 200; label.text = "3";
					// The font size set above is never reset, so it stays at 200 for the digits
					// and the go message.
					label.DOFade(1, 0.25f).SetDelay(1).OnComplete(
						()=>{

							SoundPoolManager.GetInstance().PlaySound2D(
								"countdown", 0.5f, 1.1f, false, 0, null, false, true);
							SoundPoolManager.GetInstance().PlaySound2D(
								"countdown_3", 0.75f, 1, false, 0, null, false, true);

							label.DOFade(0, 0.25f).SetDelay(0.5f).OnComplete(
								()=>{label.text = "2";
									label.DOFade(1, 0.25f).SetDelay(1).OnComplete(
										()=>{

											SoundPoolManager.GetInstance().PlaySound2D(
												"countdown", 0.5f, 1.1f, false, 0, null, false, true);
											SoundPoolManager.GetInstance().PlaySound2D(
												"countdown_2", 0.75f, 1, false, 0, null, false, true);

											label.DOFade(0, 0.25f).SetDelay(0.5f).OnComplete(
												()=>{label.text = "1";
													label.DOFade(1, 0.25f).SetDelay(1).OnComplete(
														()=>{

															SoundPoolManager.GetInstance().PlaySound2D(
																"countdown", 0.5f, 1.1f, false, 0, null, false, true);
															SoundPoolManager.GetInstance().PlaySound2D(
																"countdown_1", 0.75f, 1, false, 0, null, false, true);

															label.DOFade(0, 0.25f).SetDelay(0.5f).OnComplete(
																()=>{label.text = LabelManager.GetLabel("game_start_msg_go");
																	label.DOFade(1, 0.25f).SetDelay(0.5f).OnComplete(
																		()=>{
																			// The state changes while the go message is visible,
																			// before its final fade-out.
																			gameMgr.CurrentState = GameState.START_RACE;

																			SoundPoolManager.GetInstance().PlaySound2D(
																				"boom_go", 1, 1.1f, false, 0, null, false, true);
																			SoundPoolManager.GetInstance().PlaySound2D(
																				"countdown_go", 0.75f, 1, false, 0, null, false, true);
																			

																			label.DOFade(0, 0.25f).SetDelay(0.5f).OnComplete(()=>{
																				// Deactivating does not call OnDestroy, so the state
																				// subscription stays in place.
																				gameObject.SetActive(false);
																			});
																		});
																});
														});
												});
										});
								});
						});
				});
			}
		);
	}

	/// <summary>
	/// Yields in one-second steps, setting the label to "1" after two seconds and to "0" after
	/// three.
	/// </summary>
	IEnumerator StartCountdown () {
		yield return new WaitForSeconds(1);

		yield return new WaitForSeconds(1);

        label.text = "1";

		yield return new WaitForSeconds(1);

		label.text = "0";
	}
}
