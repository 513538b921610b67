using System;
using UnityEngine;

public enum PlayerControlAuthorisation
{
    FULL_CONTROL,
    LOOK_ONLY,
    NO_CONTROL
}

public enum PlayerPredefinedPosition
{
    ORBITING_DRIVEIN,
    STARTING_BLOCKS
}

public class PlayerManager : MonoBehaviour
{
    public FPSPlayerController player;
    public Transform orbitingDriveinPosition;
    public Transform startingBlocksPosition;
    public float raceAcceleration = 1f;
    public float raceMaxSpeed = 10f;

    public event Action RingTraversed;
    public event Action AsteroidCollided;
    public event Action OnDriftDetected;
    public event Action OnDriftResolved;
    public event Action OnDriftTimeElapsed;
    public event Action OnWrongDirection;
    public event Action OnWrongDirectionFixed;

    private GameManager gameMgr;

    public PlayerControlAuthorisation ControlType
    {
        get
        {
            switch (GameManager.Instance.CurrentState)
            {
                case GameState.START_RACE:
                case GameState.IN_RACE:
                    return PlayerControlAuthorisation.FULL_CONTROL;
                case GameState.END_RACE:
                    return PlayerControlAuthorisation.LOOK_ONLY;
                default:
                    return PlayerControlAuthorisation.NO_CONTROL;
            }
        }
    }

    public float TraveledDistance
    {
        get { return player.Distance / 1000f; }
    }

    protected void Awake()
    {
        if (player == null)
            player = FindObjectOfType<FPSPlayerController>();
    }

    protected void Start()
    {
        gameMgr = GameManager.Instance;
        gameMgr.GameStateChanged += GameMgr_GameStateChanged;
    }

    protected void OnDestroy()
    {
        if (gameMgr != null)
            gameMgr.GameStateChanged -= GameMgr_GameStateChanged;
    }

    private void GameMgr_GameStateChanged(GameState state)
    {
        if (state == GameState.START_RACE)
            SetAccelerationAndMaxSpeed(raceAcceleration, raceMaxSpeed);
    }

    public void ReportRingPassed(BaseRing ring)
    {
        Raise(RingTraversed);
    }

    public void ReportAsteroidImpact()
    {
        Raise(AsteroidCollided);
    }

    public void ReportDrifting()
    {
        Raise(OnDriftDetected);
    }

    public void ReportEndOfDrifting()
    {
        Raise(OnDriftResolved);
    }

    public void ReportDriftTimeElapsed()
    {
        Raise(OnDriftTimeElapsed);
    }

    public void ReportWrongDirection()
    {
        Raise(OnWrongDirection);
    }

    public void ReportWrongDirectionFixed()
    {
        Raise(OnWrongDirectionFixed);
    }

    private static void Raise(Action evt)
    {
        if (evt != null)
            evt();
    }

    public void DoSpeedBoost(float boost, float friction)
    {
        player.SpeedBoost = boost;
        player.BoostFriction = friction;
    }

    public void SetAccelerationAndMaxSpeed(float acceleration, float maxSpeed)
    {
        player.Acceleration = acceleration;
        player.MaxSpeed = maxSpeed;
    }

    public void SetPlayertoPredefinedPosition(PlayerPredefinedPosition pos)
    {
        var target = GetPosition(pos);
        player.transform.position = target.position;
        player.transform.rotation = target.rotation;
        player.ResetVelocity();
    }

    public void LookAt(PlayerPredefinedPosition pos)
    {
        var target = GetPosition(pos);
        player.LookToDirection((target.position - player.transform.position).normalized);
    }

    private Transform GetPosition(PlayerPredefinedPosition pos)
    {
        return pos == PlayerPredefinedPosition.ORBITING_DRIVEIN ? orbitingDriveinPosition : startingBlocksPosition;
    }
}
