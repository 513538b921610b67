/*
 * NavWaypoint subtype with no added members, so it draws identical gizmos.
 */
using UnityEngine;

public class TrackControlPoint : NavWaypoint
{

}
