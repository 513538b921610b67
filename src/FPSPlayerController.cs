using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.XR;
using System;
using System.Linq;
using DG.Tweening;

public class FPSPlayerController : MonoBehaviour
{
    public ParticleSystem speedParticleDebris;
    private ParticleSystemRenderer debrisRenderer;
    public ParticleSystem idleDebris;
    private Transform tr;
    private List<Vector3> headingHistory;
    private Vector3 lastHeading;
    private Camera vrCam;
    private Vector3 velocity;
    private LevelManager levelMgr;
    private GameManager gameMgr;
    private PlayerManager playerMgr;
    private bool driftDetected;
    private float driftTime;
    private bool backToIdlePos;
    private bool wrongDirectionDetected;
    private float wrongDirectionTime;
    public GvrEditorEmulator editorEmulator;
    private int endCount;
    private float distFromFinish;
    private float speedWhenReachingFinalApproach;
    private float accelWhenReachingFinalApproach;
    private float acceleration;
    private float maxSpeed;
    private float distance;
    public float BoostFriction;
    private CurvePath trackPath;
    private bool finalApproach;
    private float speedBoost = 1f;

    public float Acceleration
    {
        get { return acceleration; }
        set { acceleration = value; }
    }

    public float MaxSpeed
    {
        get { return maxSpeed; }
        set
        {
            maxSpeed = value;
            if (maxSpeed > 2f)
                speedParticleDebris.Play();
            else
                speedParticleDebris.Stop();
        }
    }

    public float SpeedBoost
    {
        get { return speedBoost; }
        set { speedBoost = value; }
    }

    public float Distance
    {
        get { return distance; }
        set { distance = value; }
    }

    protected void Start()
    {
        tr = transform;
        vrCam = GetComponentInChildren<Camera>();
        debrisRenderer = speedParticleDebris.GetComponent<ParticleSystemRenderer>();
        gameMgr = GameManager.Instance;
        levelMgr = gameMgr.LevelManager;
        playerMgr = gameMgr.PlayerManager;
        velocity = Vector3.zero;
        trackPath = GameManager.Instance.LevelManager.TrackPath;
        headingHistory = new List<Vector3>(7);
        for (int i = 0; i < 7; i++)
        {
            headingHistory.Add(tr.forward);
        }
    }

    public void ResetVelocity()
    {
        velocity = Vector3.zero;
    }

    protected void Update()
    {
        if (gameMgr.CurrentState == GameState.GAME_OVER || gameMgr.CurrentState == GameState.BACK_TO_PITSTOP)
        {
            if (!idleDebris.gameObject.activeInHierarchy)
                idleDebris.gameObject.SetActive(true);
            return;
        }

        if (gameMgr.CurrentState == GameState.IN_RACE && idleDebris.gameObject.activeInHierarchy)
            idleDebris.gameObject.SetActive(false);

        var heading = Vector3.forward;
        if (gameMgr.CurrentState == GameState.GAME_OVER)
        {
            velocity *= 0.95f;
            MaxSpeed = 0.1f;
            SpeedBoost = 1f;
            return;
        }

        if (gameMgr.CurrentState == GameState.END_RACE)
        {
            heading = HandleEndRaceSeq();
        }
        else if (gameMgr.CurrentState == GameState.BACK_TO_PITSTOP)
        {
            ResetVelocity();
            MaxSpeed = 0f;
            Acceleration = 0f;
        }

        if (playerMgr.ControlType == PlayerControlAuthorisation.FULL_CONTROL)
        {
            var camForward = vrCam.transform.forward;
            headingHistory.Add(camForward);
            headingHistory.RemoveAt(0);
            heading = Vector3.zero;
            headingHistory.ForEach(delegate (Vector3 h)
            {
                heading += h;
            });
            heading /= 7f;
            lastHeading = camForward;
        }

        if (playerMgr.ControlType == PlayerControlAuthorisation.FULL_CONTROL ||
            playerMgr.ControlType == PlayerControlAuthorisation.LOOK_ONLY)
        {
            var currentMaxSpeed = MaxSpeed;
            if (SpeedBoost != 1f)
                currentMaxSpeed = MaxSpeed * SpeedBoost;

            velocity += heading * Acceleration * SpeedBoost;
            var speed = velocity.magnitude;
            if (speed > currentMaxSpeed)
            {
                var dir = velocity / speed;
                velocity = dir * currentMaxSpeed;
                speed = currentMaxSpeed;
            }
            var move = velocity * Time.deltaTime;
            tr.position += move;
            distance += speed * 4f * Time.deltaTime;
        }

        HandleSpeedBoost();

        if (gameMgr.CurrentState == GameState.IN_RACE)
            CheckForGameConstraints();
    }

    public void LookToDirection(Vector3 dir)
    {
        vrCam.transform.rotation = Quaternion.identity;
        vrCam.transform.forward = dir;
        InputTracking.Recenter();
    }

    private void HandleSpeedBoost()
    {
        if (SpeedBoost > 1f)
        {
            SpeedBoost *= BoostFriction;
            if (debrisRenderer.renderMode != ParticleSystemRenderMode.Stretch)
                debrisRenderer.renderMode = ParticleSystemRenderMode.Stretch;

            debrisRenderer.velocityScale = Mathf.Lerp(debrisRenderer.velocityScale,
                Mathf.Lerp(0f, 1.5f, (SpeedBoost - 1f) / 8f), Time.deltaTime * 0.75f);
            if (SpeedBoost < 1.01f)
                SpeedBoost = 1f;
        }
        else if (debrisRenderer.renderMode != ParticleSystemRenderMode.Billboard)
        {
            debrisRenderer.renderMode = ParticleSystemRenderMode.Billboard;
        }

        if (SpeedBoost < 1f)
        {
            SpeedBoost *= 1.1f;
            if (SpeedBoost > 0.99f)
                SpeedBoost = 1f;
        }
    }

    private Vector3 HandleEndRaceSeq()
    {
        var heading = Vector3.forward;
        var landingTarget = gameMgr.LevelManager.LandingTarget;
        if (endCount == 0)
            distFromFinish = Vector3.Distance(transform.position, landingTarget.transform.position);

        var dist = Vector3.Distance(transform.position, landingTarget.transform.position);
        var norm = dist / distFromFinish;
        if (norm < 0.5f)
        {
            if (!finalApproach)
            {
                finalApproach = true;
                speedWhenReachingFinalApproach = gameMgr.LevelManager.arrivalSpeed;
                accelWhenReachingFinalApproach = Acceleration;
                SpeedBoost = 1f;
            }
            var approachNorm = 1f - norm / 0.5f;
            if (norm < 0.2f)
            {
                SpeedBoost = 1f;
                MaxSpeed = 1f;
                gameMgr.CurrentState = GameState.BACK_TO_PITSTOP;
            }
            else
            {
                MaxSpeed = Mathf.Lerp(speedWhenReachingFinalApproach, 0.001f, approachNorm);
                Acceleration = Mathf.Lerp(accelWhenReachingFinalApproach, 0.1f, approachNorm);
            }
        }
        else
        {
            SpeedBoost = Mathf.Lerp(2f, 1f, Mathf.Pow(1f - norm, 1.2f));
            MaxSpeed = Mathf.Lerp(MaxSpeed, gameMgr.LevelManager.arrivalSpeed, Mathf.Pow(1f - norm, 1.2f));
        }

        var toTarget = (landingTarget.transform.position - transform.position) / dist;
        heading = Vector3.Lerp(lastHeading, toTarget, Time.deltaTime * 2.5f);
        lastHeading = heading;
        endCount++;
        return heading;
    }

    private void CheckForGameConstraints()
    {
        var nearest = trackPath.GetNearestPointOnCurve(tr.position, 0);
        var dot = Vector3.Dot(nearest.forward, vrCam.transform.forward);
        if (dot < 0f)
        {
            if (!wrongDirectionDetected)
            {
                playerMgr.ReportWrongDirection();
                wrongDirectionDetected = true;
                playerMgr.SetAccelerationAndMaxSpeed(0.01f, 2f);
                DOTween.To(() => SpeedBoost, x => SpeedBoost = x, 0.5f, 1.5f).SetEase(Ease.OutExpo);
                wrongDirectionTime = 0f;
            }
            else
            {
                wrongDirectionTime += Time.deltaTime;
                if (wrongDirectionTime > 4f)
                {
                    gameMgr.GameOverMessage = DradaFen.LabelManager.GetLabel("game_end_gameover_disqualified").ToUpper();
                    gameMgr.CurrentState = GameState.GAME_OVER;
                }
            }
        }
        else if (wrongDirectionDetected)
        {
            playerMgr.ReportWrongDirectionFixed();
            wrongDirectionTime = 0f;
            wrongDirectionDetected = false;
            playerMgr.SetAccelerationAndMaxSpeed(1f, 10f);
        }

        var distToTrack = Vector3.Distance(nearest.position, tr.position);
        if (gameMgr.CurrentState != GameState.END_RACE && distToTrack > gameMgr.LevelManager.driftDistance)
        {
            if (driftDetected)
            {
                driftTime += Time.deltaTime;
                if (driftTime > 2f)
                {
                    playerMgr.ReportDriftTimeElapsed();
                    gameMgr.GameOverMessage = DradaFen.LabelManager.GetLabel("game_end_gameover_lostinspace").ToUpper();
                    gameMgr.CurrentState = GameState.GAME_OVER;
                    MaxSpeed = 0f;
                    SpeedBoost = 1f;
                }
            }
            else
            {
                driftDetected = true;
                driftTime = 0f;
                playerMgr.ReportDrifting();
            }
        }
        else if (driftDetected)
        {
            driftDetected = false;
            driftTime = 0f;
            playerMgr.ReportEndOfDrifting();
        }
    }

    private void OnCollisionEnter(Collision collision)
    {
        Debug.Log("collision : " + collision.gameObject.name);
        if (collision.gameObject.layer == 9)
        {
            collision.rigidbody.AddForce(Vector3.right * 20f, ForceMode.Impulse);
            collision.gameObject.layer = 20;
            SoundPoolManager.GetInstance().PlaySound2D("asteroid_impact", 1f, 1f + UnityEngine.Random.Range(-0.02f, 0.02f));
            playerMgr.ReportAsteroidImpact();
            Handheld.Vibrate();
            DOTween.To(() => SpeedBoost, x => SpeedBoost = x, 0.5f, 1.5f).SetEase(Ease.OutExpo).SetId("speedboost");
            tr.DOShakeRotation(1f, 5f, 5, 90f, true);
        }
    }
}

[System.Serializable]
public class ArcLengthWaypoint
{
    public Vector3 position;
    public Vector3 forward;
    public float distFromOrigin;
    public float distFromOriginNormalized;
    public int id;
}

// Interpolation methods
public class CurveMath
{
    public static Vector3 hermiteInterpolationAtT(
        Vector3 p1, Vector3 p2, Vector3 t1, Vector3 t2, float t)
    {
        float mu = t;
        float mu2 = mu * mu;
        float mu3 = mu2 * mu;
        float h1 = 2 * mu3 - 3 * mu2 + 1;
        float h2 = -2 * mu3 + 3 * mu2;
        float h3 = mu3 - 2 * mu2 + mu;
        float h4 = mu3 - mu2;
        return h1 * p1 + h2 * p2 + h3 * t1 + h4 * t2;
    }

    public static ArcLengthWaypoint[] reparametrizeHermite(
        CurvePath path, float euclidianDistPerPoint, float precisionTStep)
    {
        var arr = new ArrayList();
        NavWaypoint[] waypointsOriginal = path.wpoints;

        float t_step = 1f / precisionTStep;
        float t = 0;
        float distFromWp = float.PositiveInfinity;
        int k = 0;
        bool closedCurve = path.closedCurve;
        int count = waypointsOriginal.Length;
        if (!closedCurve) count--;
        int arrIndex = 0;
        List<ArcLengthWaypoint> lastCurveParsedPoints = new List<ArcLengthWaypoint>();
        float trackLength = 0;
        for (; k < count; ++k)
        {
            lastCurveParsedPoints.Clear();
            int nextIndex = k + 1; if (nextIndex == waypointsOriginal.Length) nextIndex = 0;
            Vector3 p1 = waypointsOriginal[k].transform.position;
            Vector3 p2 = waypointsOriginal[nextIndex].transform.position;
            Vector3 t1 = waypointsOriginal[k].transform.forward * path.hermiteCurvaturePower;
            Vector3 t2 = waypointsOriginal[nextIndex].transform.forward * path.hermiteCurvaturePower;
            // HERMITE INTERPOLATION
            Vector3 thisPoint = p1;
            Vector3 lastPoint = p1;
            while (t < 1f)
            {
                thisPoint = CurveMath.hermiteInterpolationAtT(p1, p2, t1, t2, t);
                var dist = (thisPoint - lastPoint).magnitude;
                trackLength += dist;
                distFromWp += dist;
                if (distFromWp >= euclidianDistPerPoint)
                {
                    var alpw = new ArcLengthWaypoint();
                    alpw.id = arrIndex;
                    alpw.position = thisPoint;
                    alpw.forward = t == 0 ? t1.normalized : (thisPoint - lastPoint).normalized;
                    alpw.distFromOrigin = trackLength;
                    arr.Add(alpw);
                    distFromWp = 0;
                    lastCurveParsedPoints.Add(alpw);
                    arrIndex++;
                }
                lastPoint = thisPoint;
                t += t_step;
            }
            t = 0;
            waypointsOriginal[k].reparametrizedPoints = lastCurveParsedPoints.ToArray();
        }
        path.trackLength = trackLength;
        return (ArcLengthWaypoint[])arr.ToArray(typeof(ArcLengthWaypoint));
    }
}
