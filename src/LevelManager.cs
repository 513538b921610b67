using UnityEngine;

public enum RingType
{
    Standard,
    Boost
}

public class LevelManager : MonoBehaviour
{
    public string levelName;
    public int levelId;
    public CurvePath trackPath;
    public LandingTarget landingTarget;
    public float arrivalSpeed = 5f;
    public float driftDistance = 20f;

    public int LevelId
    {
        get { return levelId; }
    }

    public CurvePath TrackPath
    {
        get
        {
            if (trackPath == null)
                trackPath = FindObjectOfType<CurvePath>();
            return trackPath;
        }
    }

    public LandingTarget LandingTarget
    {
        get
        {
            if (landingTarget == null)
                landingTarget = FindObjectOfType<LandingTarget>();
            return landingTarget;
        }
    }
}
