/*
 * When any collider leaves this trigger, it sets the game state to IN_RACE and deactivates its own
 * GameObject.
 */
using UnityEngine;

public class SpaceDriveInTrigger : MonoBehaviour
{
    private GameManager gameMgr;

    protected void Start ()
    {
        gameMgr = GameManager.Instance;
	}

    private void OnTriggerExit(Collider other)
    {
        Debug.Log("Leave Station");
        gameMgr.CurrentState = GameState.IN_RACE;
        gameObject.SetActive(false);
    }
}
