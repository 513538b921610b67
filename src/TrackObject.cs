/*
 * Holds track-placement settings that run in edit mode. The component itself does nothing when
 * enabled.
 */
using UnityEngine;

[ExecuteInEditMode]
public class TrackObject : MonoBehaviour
{
    public bool KeepCurrentPositionRelativeToTrack;
    public int curveStepIdPosition;
    public bool AlignToNearestPointOnTrack = true;
    public float scale = 1f;

    protected void OnEnable()
    {
        
    }
}
