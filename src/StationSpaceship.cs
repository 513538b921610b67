using UnityEngine;

public class StationSpaceship : MonoBehaviour
{
    public float speed = 20;
    public float startRange = 0;
    private int nextIdx = 1;
    private GameManager gameMgr;
    private CurvePath levelPath;
    private float calcSpeed;
    private bool active = false;
    private int wpIdx;
    private float nextDistance;
    private float currentDist;
    private Vector3 fw;
    private Vector3 nextfw;
    private ArcLengthWaypoint wp;
    private ArcLengthWaypoint nextWp;
    private ArcLengthWaypoint[] points;

    // Use this for initialization
    private void Start()
    {
        gameMgr = GameManager.Instance;
        levelPath = gameMgr.LevelManager.TrackPath;
        points = levelPath.wpointsReparametrized; //always use reparametrized track during gameplay
        StartShip(startRange);
        active = true;
        gameMgr.GameStateChanged += this.GameMgr_GameStateChanged;
    }

    protected void OnDestroy()
    {
        gameMgr.GameStateChanged -= this.GameMgr_GameStateChanged;
        gameMgr = null;
    }

    private void GameMgr_GameStateChanged(GameState state)
    {
        switch (state)
        {
            case GameState.PREPARE_FOR_RACE:
                this.active = false;
                this.gameObject.SetActive(false);
                break;
            case GameState.END_RACE:
                this.active = true;
                this.gameObject.SetActive(true);
                this.StartShip(startRange);
                break;
        }
    }

    private void StartShip(float startNorm)
    {
        wpIdx = Mathf.FloorToInt(this.points.Length * startNorm);
        SetupNextTarget();
    }

    private void SetupNextTarget()
    {
        nextIdx = (wpIdx + 1) % points.Length;

        var RUN_DECEL_WPS_COUNT = 20;
        var MIN_SPEED = 5f;

        if (nextIdx >= points.Length - RUN_DECEL_WPS_COUNT ||
            nextIdx <= RUN_DECEL_WPS_COUNT)
        {
            if (nextIdx >= points.Length - RUN_DECEL_WPS_COUNT)
            {
                var norm = Mathf.Pow((nextIdx - (points.Length - RUN_DECEL_WPS_COUNT)) / (float)RUN_DECEL_WPS_COUNT, 2);

                calcSpeed = Mathf.Lerp(this.speed, MIN_SPEED, norm);
            }
            else if (nextIdx >= 0)
            {
                var norm = (float)nextIdx / RUN_DECEL_WPS_COUNT;
                calcSpeed = Mathf.Pow(Mathf.Lerp(MIN_SPEED, this.speed, norm), 1.1f);
            }
        }
        else
        {
            calcSpeed = this.speed;
        }

        wp = points[wpIdx];
        nextWp = points[nextIdx];
        var nnextWp = points[(nextIdx + 1) % points.Length];
        transform.position = points[wpIdx].position;
        fw = (nextWp.position - wp.position).normalized;
        nextfw = (nnextWp.position - nextWp.position).normalized;
        transform.forward = fw;

        nextDistance = Vector3.Distance(wp.position, nextWp.position);
        currentDist = 0;
    }

    // Update is called once per frame
    private void Update()
    {
        if (!active)
            return;

        var dir = this.fw * this.calcSpeed * Time.deltaTime;
        this.transform.position += dir;

        this.currentDist += dir.magnitude;

        var frac = Mathf.Min(1f, currentDist / nextDistance);
        transform.forward = Vector3.Lerp(fw, nextfw, frac);
        if (currentDist >= this.nextDistance)
        {
            wpIdx++;
            wpIdx %= this.points.Length;
            SetupNextTarget();
        }
    }
}
