using System;
using System.Collections;
using UnityEngine;
using DradaFen;

public enum GameState
{
    INTRO,
    PREPARE_FOR_RACE,
    START_RACE,
    IN_RACE,
    END_RACE,
    BACK_TO_PITSTOP,
    GAME_OVER
}

public class GameManager : MonoBehaviour
{
    private static GameManager instance;

    public static GameManager Instance
    {
        get
        {
            if (instance == null)
                instance = FindObjectOfType<GameManager>();
            return instance;
        }
    }

    public PlayerManager playerManager;
    public LevelManager levelManager;

    public string GameOverMessage;

    public event Action<GameState> GameStateChanged;

    private GameState currentState = GameState.INTRO;
    private GameTimer timer;

    public GameState CurrentState
    {
        get { return currentState; }
        set
        {
            if (value == currentState)
                return;
            currentState = value;
            OnStateChanged();
        }
    }

    public PlayerManager PlayerManager
    {
        get
        {
            if (playerManager == null)
                playerManager = FindObjectOfType<PlayerManager>();
            return playerManager;
        }
    }

    public LevelManager LevelManager
    {
        get
        {
            if (levelManager == null)
                levelManager = FindObjectOfType<LevelManager>();
            return levelManager;
        }
    }

    public float ElaspedTime
    {
        get { return Timer.CurrentTime; }
    }

    private GameTimer Timer
    {
        get
        {
            if (timer == null)
                timer = GetComponent<GameTimer>();
            if (timer == null)
                timer = gameObject.AddComponent<GameTimer>();
            return timer;
        }
    }

    protected void Awake()
    {
        instance = this;
    }

    // The UI controllers subscribe in their Start: the level enters INTRO one frame later.
    private IEnumerator Start()
    {
        yield return null;
        currentState = GameState.INTRO;
        OnStateChanged();
    }

    protected void OnDestroy()
    {
        if (instance == this)
            instance = null;
    }

    public void StartGame()
    {
        GameOverMessage = null;
        CurrentState = GameState.PREPARE_FOR_RACE;
    }

    private void OnStateChanged()
    {
        switch (currentState)
        {
            case GameState.START_RACE:
                Timer.StartTimer(float.MaxValue, null, null);
                RegisterKit.StartSession(LevelManager.LevelId,
                    r => Debug.Log("GameManager: StartSession ok, " + r["status"]),
                    r => Debug.Log("GameManager: StartSession failed, " + r["status"]));
                break;
            case GameState.END_RACE:
            case GameState.GAME_OVER:
                Timer.Started = false;
                break;
            case GameState.BACK_TO_PITSTOP:
                Timer.Started = false;
                RegisterKit.StopSession(LevelManager.LevelId, Mathf.FloorToInt(ElaspedTime * 1000),
                    r => Debug.Log("GameManager: StopSession ok, " + r["status"]),
                    r => Debug.Log("GameManager: StopSession failed, " + r["status"]));
                break;
        }

        if (GameStateChanged != null)
            GameStateChanged(currentState);
    }
}
