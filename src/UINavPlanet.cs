using UnityEngine;

public class UINavPlanet : BasePlanet, IGazeActor
{
    public string planetName;

    public event System.Action<UINavPlanet, RaycastHit> OnPlanetFocused;

    public event System.Action<UINavPlanet> OnPlanetLostFocus;

    public int levelId;

    public void OnGazeIn(RaycastHit hit)
    {
        if (OnPlanetFocused == null)
            return;
        OnPlanetFocused(this, hit);
    }

    public void OnGazeOut()
    {
        if (OnPlanetLostFocus == null)
            return;
        OnPlanetLostFocus(this);
    }

    public void OnSelect()
    {
    }
}
