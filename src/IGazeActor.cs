using UnityEngine;

public interface IGazeActor
{
    void OnGazeIn(RaycastHit hit);
    void OnGazeOut();
    void OnSelect();
}
