/*
 * Ends the race when a layer-10 collider enters, but only once IN_RACE has been reached. GAME_OVER
 * stops monitoring.
 */
using UnityEngine;

public class StationTriggerArrivalSlowDown : MonoBehaviour
{
    private GameManager gameMgr;
    private bool monitorArrival;

    protected void Start ()
    {
        gameMgr = GameManager.Instance;
        // State changes raised before this subscription are missed, so arrival stays unmonitored
        // until the next IN_RACE.
        gameMgr.GameStateChanged += GameMgr_GameStateChanged;
    }

    private void OnTriggerEnter(Collider other)
    {
        if (!monitorArrival) return;

        if (other.gameObject.layer != 10) return;

        gameMgr.CurrentState = GameState.END_RACE;

        gameObject.SetActive(false);
    }

    private void GameMgr_GameStateChanged(GameState newState)
    {
        switch (newState)
        {
            case GameState.IN_RACE:
                monitorArrival = true;
                break;
            case GameState.GAME_OVER:
                monitorArrival = false;
                break;
        }
    }
}
